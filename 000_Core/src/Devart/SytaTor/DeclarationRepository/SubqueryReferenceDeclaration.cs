using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A table source that is a subquery or a common table expression: the scope of its query gives its columns.</summary>
    public class SubqueryReferenceDeclaration : ReferenceDeclaration
    {
        public SubqueryReferenceDeclaration(string name, BitSet type, ImageResource image, ILocation location, IScriptScope referencedScope)
            : base(0, name, type, image, location, null, type)
        {
            ReferencedScope = referencedScope;
        }

        public IScriptScope ReferencedScope { get; private set; }
    }
}
