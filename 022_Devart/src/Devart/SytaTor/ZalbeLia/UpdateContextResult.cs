/*
 * Immutable result holding one flag, fixed at construction, that tells whether the context
 * changed.
 */
namespace Devart.SytaTor.ZalbeLia
{
    public class UpdateContextResult
    {
        public UpdateContextResult(bool contextChanged)
        {
            this.ContextChanged = contextChanged;
        }

        public bool ContextChanged { get; }
    }
}
