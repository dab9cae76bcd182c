/*
 * Declares an abstract measure that returns an int, with and without an int argument.
 */
namespace Acoustics.Charting
{
    abstract class SizeProvider
    {
        public abstract int Measure();

        public abstract int Measure(int value);
    }
}
