/*
 * Context for aliases in data-modification statements, with table sources as local owners and
 * reference analysis turned off.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using SyntaxTree;

namespace Devart.SytaTor.ZalbeLia
{
    public class DmlAliasContext : CodeContext
    {
        public DmlAliasContext(string name) : base(name, DeclarationType.Alias, null, DeclarationType.TableSource)
        {
            this.SetProperty("AnalyzeReference", false);
        }
    }
}
