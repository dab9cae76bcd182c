using System.Linq;

namespace Acoustics.Charting
{
    internal class ExpressionWrapper {
        private CalculatorForm inner;

        /**
         * Returns the wrapped calculator
         * */
        public CalculatorForm Inner {
            get { return inner; }
        }

        /**
         * Creates the calculator from string
         * */
        public ExpressionWrapper(string expression) {
            inner = new CalculatorForm(expression);
        }

        /**
         * Shows the calculator window
         * */
        public void Parse() {
            inner.ShowWindow();
        }
    }
}
