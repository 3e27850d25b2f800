/*
 * Error whose message is formatted from a resource string with the given file path and a design
 * glossary term.
 */
namespace Devart.SytaTor.QueryBuilder
{
    using Devart.Shell;

    internal class SomethingUnloadedException : MessageException
    {
        public SomethingUnloadedException(string filePath) : 
            base(string.Format(Devart.SytaTor.QueryBuilderSR.CannotFindObject, filePath, GlossaryRes.Design))
        {

        }
    }
}
