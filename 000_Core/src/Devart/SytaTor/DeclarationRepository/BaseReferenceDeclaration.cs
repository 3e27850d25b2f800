using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The base of declarations that refer to others: unnamed ones (a select list's expression) and computed ones.</summary>
    public abstract class BaseReferenceDeclaration : CompositeDeclaration
    {
        protected BaseReferenceDeclaration(string name, BitSet type, ImageResource image, ILocation location)
            : base(name, type, image, location)
        {
        }

        public bool IsUnnamed
        {
            get { return string.IsNullOrEmpty(Name); }
        }

        /// <summary>Stands for an expression (a select list's computed column), not for a name.</summary>
        public bool IsComputedExpression { get; set; }
    }
}
