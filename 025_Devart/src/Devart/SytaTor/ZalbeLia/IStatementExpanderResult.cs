/*
 * Declares a result that applies itself to a window host over a text span.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public interface IStatementExpanderResult
    {
        void Apply(IZalbeLiaWindowHost host, TextSpan span);
    }

}
