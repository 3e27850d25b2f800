using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common;
using Devart.Windows.Forms.Drawing;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A declaration with members (a table and its columns, a routine and its parameters).</summary>
    public class CompositeDeclaration : Declaration, ICompositeDeclaration
    {
        private DeclarationCollection members = new DeclarationCollection();

        public CompositeDeclaration(string name, BitSet type, ImageResource image = default(ImageResource), ILocation location = null)
            : base(name, type, image, location)
        {
        }

        public DeclarationCollection Members
        {
            get { return members; }
        }

        public bool ContainsColumns(out IList<IDeclaration> aliases)
        {
            aliases = members.GetMembersOfType(DeclarationType.ColumnAlias);
            return members.GetMembersByMask(DeclarationType.Column | DeclarationType.MultiColumn | DeclarationType.ColumnAlias).Count > 0;
        }

        public IList<IDeclaration> GetParameters()
        {
            return members.GetMembersByMask(DeclarationType.Parameters);
        }

        /// <summary>Takes copies of the source's members, owned by this declaration.</summary>
        public override void CopyMembers(IDeclaration source)
        {
            ICompositeDeclaration composite = source as ICompositeDeclaration;
            if (composite == null || ReferenceEquals(composite.Members, members))
                return;
            lock (members.SyncRoot)
            {
                members.Clear();
                foreach (IDeclaration member in composite.Members.GetAllMembers())
                {
                    Declaration copy = member.Clone() as Declaration;
                    if (copy != null)
                        copy.Parent = this;
                    members.Add((IDeclaration)copy ?? member);
                }
                members.LoadUpMask = composite.Members.LoadUpMask;
            }
        }

        protected override void CloneFrom(Declaration source)
        {
            base.CloneFrom(source);
            DeclarationCollection from = ((CompositeDeclaration)source).members;
            DeclarationCollection copy = new DeclarationCollection();
            foreach (IDeclaration member in from.GetAllMembers())
                copy.Add(member);
            copy.LoadUpMask = from.LoadUpMask;
            members = copy;
        }
    }
}
