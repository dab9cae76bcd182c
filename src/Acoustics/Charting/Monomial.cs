using System.Collections.Generic;

namespace Acoustics.Charting
{
    internal class Monomial {
        private List<Factor> productOfChildTerms = new List<Factor>();
        private Scientific.Operator opr;

        /**
         * The list of factors of the product
         * */
        public List<Factor> Factors {
            get { return productOfChildTerms; }
            set { productOfChildTerms = value; }
        }

        /**
         * The sign operator
         * */
        public Scientific.Operator Sign {
            get { return opr; }
            set { opr = value; }
        }

        /**
         * Returns the operation value, 1 for positive and -1 for negative
         * */
        public int SignValue() {
            // Any sign other than Plus counts as negative.
            if (Sign != Scientific.Operator.Plus) {
                return -1;
            }

            return 1;
        }

        /**
         * Multiplies the product list and returns the value
         * */
        public double Value() {
            // Starts from the sign, so an empty factor list gives +1 or -1. For example, minus
            // with 2 and divide-by-4 gives -0.5.
            double value = SignValue();

            foreach (Factor child in Factors) {
                value *= child.Resolve();
            }

            return value;
        }
    }
}
