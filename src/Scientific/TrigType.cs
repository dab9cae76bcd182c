/*
 * Names the twelve circular and hyperbolic functions and their inverses, in groups of three.
 */
namespace Scientific
{
    /// <summary>   三角(反三角)函数类型.   </summary>
    public enum TrigType
    {
        Sin,
        Cos,
        Tan,
        ASin,
        ACos,
        ATan,
        Sinh,
        Cosh,
        Tanh,
        ASinh,
        ACosh,
        ATanh
    }
}
