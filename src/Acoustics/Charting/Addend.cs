/*
 * Holds a list of Monomial terms and adds their values in list order through Sum, so an empty list
 * gives zero.
 */
using System.Collections.Generic;

namespace Acoustics.Charting
{
    internal class Addend {
        private List<Monomial> products = new List<Monomial>();

        public List<Monomial> Products {
            get { return products; }
            set { products = value; }
        }

        /**
         * Returns the value of the evaluated sum
         * */
        public double Sum() {
            double value = 0;
            foreach (Monomial term in Products) {
                value += term.Value();
            }

            return value;
        }
    }
}
