/*
 * Declares an empty class with no members and no behaviour.
 */
namespace Acoustics.Charting
{
    class Placeholder
    {
    }
}
