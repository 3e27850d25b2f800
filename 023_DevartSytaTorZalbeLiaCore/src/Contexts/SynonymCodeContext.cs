/*
 * Context for synonym names, with Database as the second mask and reference analysis turned off.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Contexts
{
    public class SynonymCodeContext : CodeContext
    {
        public SynonymCodeContext(CodeContexts id)
           : base(id, DeclarationType.Synonym, DeclarationType.Database)
        {
            SetProperty("AnalyzeReference", false);
        }
    }
}
