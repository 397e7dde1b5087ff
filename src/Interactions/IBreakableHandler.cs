/*
 * Contract with one parameterless call that tells an implementer to break.
 */
namespace Interactions
{
    public interface IBreakableHandler
    {
        void BreakObject();
    }
}
