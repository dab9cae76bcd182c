/*
 * Stores the single Scientific.TrigType value that this part of TrigFunction keeps.
 */
namespace Experiments
{
    partial class TrigFunction
    {
        private Scientific.TrigType trigType;
    }
}
