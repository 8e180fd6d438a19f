/*
 * Declares a single parse call that returns a string.
 */
namespace gs.eval.parser
{
    public interface Parser
    {
        string parse();
    }
}
