/*
 * Abstract base for evaluable expressions. Subclasses implement Evaluate and may set the protected
 * order, which Order exposes read-only.
 */
using System.Collections.Generic;

namespace Acoustics.Charting
{
internal abstract class ExpressionNode {
    private List<Addend> terms = new List<Addend>();
    protected int order;

    /**
     * Evaluates the expression and returns the value
     * */
    public abstract double Evaluate();

    public int Order {
        get { return order; }
    }

    public List<Addend> Terms {
        get { return terms; }
        set { terms = value; }
    }
}
}
