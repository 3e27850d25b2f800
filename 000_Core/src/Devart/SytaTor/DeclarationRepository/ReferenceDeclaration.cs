using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A declaration that stands for another one named in the script (an alias of a table, a table source):
    /// the names it refers by, and what it resolved to, in which state and at which repository version.
    /// </summary>
    public class ReferenceDeclaration : BaseReferenceDeclaration, IDeclarationReference
    {
        private string[] referenceNames;
        private string referenceText;

        public ReferenceDeclaration(int repositoryVersion, string name, BitSet type, ImageResource image, ILocation location, string[] referenceNames, BitSet referencedType)
            : base(name, type, image, location)
        {
            RepositoryVersion = repositoryVersion;
            this.referenceNames = referenceNames;
            ReferencedType = referencedType;
            State = ReferenceState.Unresolved;
        }

        /// <summary>A reference to a declaration found already (an alias given to it), made a member of the parent when asked.</summary>
        public ReferenceDeclaration(IDeclaration referenced, string name, BitSet type, ImageResource image, ILocation location, bool addToParent)
            : base(name, type, image, location)
        {
            ReferencedDeclaration = referenced;
            ReferencedType = referenced != null ? referenced.Type : DeclarationType.None;
            State = referenced != null ? ReferenceState.Resolved : ReferenceState.Unresolved;
            Parent = referenced != null ? referenced.Parent : null;
            ICompositeDeclaration owner = Parent as ICompositeDeclaration;
            if (addToParent && owner != null)
                owner.Members.Add(this);
        }

        public string[] ReferenceNames
        {
            get { return referenceNames; }
        }

        /// <summary>The text the reference was written with; the names joined by '.' when no text was kept.</summary>
        public string ReferenceText
        {
            get { return referenceText ?? (referenceNames != null ? string.Join(".", referenceNames) : null); }
        }

        public IDeclaration ReferencedDeclaration { get; private set; }

        public BitSet ReferencedType { get; set; }

        public ReferenceState State { get; private set; }

        public int RepositoryVersion { get; private set; }

        public ReferenceKind Kind { get; set; }

        public string CurrentDatabase { get; set; }

        public void SetReference(IDeclaration declaration, ReferenceState state, int repositoryVersion)
        {
            ReferencedDeclaration = declaration;
            State = state;
            RepositoryVersion = repositoryVersion;
        }

        public void SetReferenceNames(IEnumerable<string> names)
        {
            referenceNames = names != null ? names.ToArray() : null;
        }

        public void SetReferenceText(string text)
        {
            referenceText = text;
        }
    }
}
