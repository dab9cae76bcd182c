/*
 * Maps a Scientific.ConstantType to a numeric value through GetValue.
 */
using System;

namespace Acoustics.Charting
{
    internal class ConstantNode {
        private Scientific.ConstantType type;

        /**
         * Sets a constant expression
         * */
        public ConstantNode(Scientific.ConstantType type) {
            Kind = type;
        }

        public Scientific.ConstantType Kind {
            get { return type; }
            set { type = value; }
        }

        /**
         * Returns the evaluated value
         * */
        public double GetValue() {
            // PI and Euler map to the Math constants. Every other kind falls through to 1, which
            // leaves a product unchanged when the result is used as a factor.
            switch (Kind) {
                case Scientific.ConstantType.PI: return Math.PI;
                case Scientific.ConstantType.Euler: return Math.E;
                default: return 1;
            }
        }
    }
}
