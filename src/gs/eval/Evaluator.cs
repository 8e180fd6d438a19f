/*
 * Declares a single call that evaluates to a bool.
 */
namespace gs.eval
{
    public interface Evaluator
    {
        bool evaluateBoolean();
    }
}
