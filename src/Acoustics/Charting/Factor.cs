using System;
using System.Linq;

namespace Acoustics.Charting
{
    internal class Factor {
        private Scientific.Operator operation = Scientific.Operator.Times;
        private object value;
        private Scientific.TermItemType type;

        /**
         * The operator
         * */
        public Scientific.Operator Operator {
            get { return operation; }
            set { operation = value; }
        }

        /**
         * The actual value
         * */
        public object Value {
            get { return this.value; }
            set { this.value = value; }
        }

        /**
         * The type
         * */
        public Scientific.TermItemType Kind {
            get { return type; }
            set { type = value; }
        }

        /**
         * Checks of it is a number
         * */
        public bool IsNumber {
            get { return Kind == Scientific.TermItemType.Number; }
        }

        /**
         * Checks of it is a function
         * */
        public bool IsFunction {
            get { return Kind == Scientific.TermItemType.Function; }
        }

        /**
         * Checks of it is a expression
         * */
        public bool IsExpression {
            get { return Kind == Scientific.TermItemType.Expression; }
        }

        /**
         * Checks of it is a constant
         * */
        public bool IsConstant {
            get { return Kind == Scientific.TermItemType.Constant; }
        }

        /**
         * Checks if the number is zero
         * */
        public bool IsZero() {
            // Value must be a boxed double, because unboxing a boxed int with this cast throws.
            return IsNumber && (double)Value == 0;
        }

        /**
         * Checks if the number is an integer
         * */
        public bool IsInteger() {
            if (!IsNumber) {
                return false;
            }

            int i;
            // Tests the text form: 3.0 prints as "3" and counts, 2.5 does not, and values beyond
            // int range fail.
            return int.TryParse(Value.ToString(), out i);
        }

        /**
         * Returns the evaluated value of child expression
         * */
        public double Resolve() {
            double val = 1;

            if (IsNumber) {
                val = (double)Value;
            } else if (IsExpression) {
                val = ((Addend)Value).Sum();
            } else if (IsConstant) {
                val = ((ConstantNode)Value).GetValue();
            } else {
                // Any kind not matched above, Function included, is cast to ExpressionNode.
                val = ((ExpressionNode)Value).Evaluate();
            }

            // A Divide factor contributes its reciprocal, e.g. 4 gives 0.25. A zero value yields
            // infinity instead of throwing.
            if (Operator.Equals(Scientific.Operator.Divide)) {
                val = (1.0 / val);
            }

            return val;
        }
    }
}
