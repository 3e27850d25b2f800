using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>Questions about a declaration that its kind, place, owner and properties answer.</summary>
    public static class DeclarationExtensions
    {
        /// <summary>The outermost owner of the declaration (itself when it has none).</summary>
        public static IDeclaration GetRoot(this IDeclaration declaration)
        {
            while (declaration != null && declaration.Parent != null)
                declaration = declaration.Parent;
            return declaration;
        }

        /// <summary>A file-level item: a declaration of a script that no owner holds, where a chain of owners ends.</summary>
        public static bool IsFLI(this IDeclaration declaration)
        {
            return declaration.Parent == null && declaration.Location != null && declaration.Location.Type == LocationType.File;
        }

        /// <summary>An owner without a name of its own, which stands for the current default owner of its kind.</summary>
        public static bool IsUnreal(this IDeclaration declaration)
        {
            return declaration != null && declaration.Name != null && declaration.Name.Length == 0;
        }

        /// <summary>Declared in a script (not read from a server).</summary>
        public static bool IsScriptObject(this IDeclaration declaration)
        {
            return declaration.Location is IScriptLocation;
        }

        public static bool IsBuiltInReference(this IDeclaration declaration)
        {
            return declaration.GetProperty<bool>("BuiltInReference");
        }

        public static bool IsSystemColumn(this IDeclaration declaration)
        {
            return declaration.Type == DeclarationType.Column && declaration.GetProperty<bool>("IsSystem");
        }

        public static bool NeedLoadMembers(this IDeclaration declaration)
        {
            ICompositeDeclaration composite = declaration as ICompositeDeclaration;
            return composite != null && composite.Members.NeedLoadMembers;
        }

        /// <summary>Asks the loader for the members of the kinds in the mask that the declaration has not loaded yet.</summary>
        public static void LoadMembers(this IDeclaration declaration, BitSet mask, IIncompletesStorage loader)
        {
            ICompositeDeclaration composite = declaration as ICompositeDeclaration;
            if (composite == null || loader == null || !composite.Members.NeedLoadMembers)
                return;
            BitSet missing = composite.Members.LoadUpMask & mask;
            if (!missing.IsEmpty)
                loader.AddUpdateInfo(new DeclarationUpdateInfo(declaration, DeclarationUpdateReason.MembersNeeded, DeclarationUpdateType.Members, missing));
        }

        /// <summary>
        /// The members of the kinds in the filter that a typed declaration has through its type (a table
        /// variable's columns): its type is resolved first; the type's members not loaded yet are asked for.
        /// </summary>
        public static IList<IDeclaration> GetTypedDeclarationMembers(this IDeclaration declaration, BitSet typeFilter, IIncompletesStorage loader, IDeclarationResolver resolver, IDefaultNameMap defaultOwners)
        {
            ITypedDeclaration typed = declaration as ITypedDeclaration;
            if (typed == null)
                return new List<IDeclaration>();
            if (!typed.IsResolved && resolver != null)
                resolver.Resolve(declaration, defaultOwners, false, loader);
            ICompositeDeclaration type = typed.TypeDeclaration as ICompositeDeclaration;
            if (type == null)
                return new List<IDeclaration>();
            type.LoadMembers(typeFilter, loader);
            return type.Members.GetMembersByMask(typeFilter);
        }
        /// <summary>
        /// The members of the kinds in the mask: the declaration's own; else, for a reference (an alias), those of
        /// the declaration it refers to (resolved first); else those it has through its type. Members not loaded
        /// yet are asked for from the loader.
        /// </summary>
        public static IList<IDeclaration> GetMembers(this IDeclaration declaration, BitSet mask, IIncompletesStorage loader, IDeclarationResolver resolver = null, IDefaultNameMap defaultOwners = null)
        {
            ICompositeDeclaration composite = declaration as ICompositeDeclaration;
            if (composite != null)
            {
                composite.LoadMembers(mask, loader);
                IList<IDeclaration> own = composite.Members.GetMembersByMask(mask);
                if (own.Count > 0)
                    return own;
            }
            IDeclarationReference reference = declaration as IDeclarationReference;
            if (reference != null)
            {
                if (reference.State != ReferenceState.Resolved && resolver != null)
                    resolver.Resolve(declaration, defaultOwners, false, loader);
                IDeclaration referenced = reference.ReferencedDeclaration;
                if (referenced != null && !ReferenceEquals(referenced, declaration))
                    return referenced.GetMembers(mask, loader, resolver, defaultOwners);
            }
            return declaration.GetTypedDeclarationMembers(mask, loader, resolver, defaultOwners);
        }

        /// <summary>The database that owns the declaration, or null.</summary>
        public static IDeclaration GetDatabase(this IDeclaration declaration)
        {
            return declaration.GetOwner(DeclarationType.Database);
        }

        /// <summary>The server or linked server that owns the declaration, or null.</summary>
        public static IDeclaration TryGetServer(this IDeclaration declaration)
        {
            return declaration.GetOwner(DeclarationType.Server | DeclarationType.LinkedServer);
        }

        private static IDeclaration GetOwner(this IDeclaration declaration, BitSet kinds)
        {
            IDeclaration owner = declaration?.Parent;
            while (owner != null && !kinds.Contains(owner.Type))
                owner = owner.Parent;
            return owner;
        }

        /// <summary>
        /// Rows can be read from it: a table source kind, or a variable or parameter typed as a table type or
        /// holding members (a table variable).
        /// </summary>
        public static bool IsTableSource(this IDeclaration declaration)
        {
            if (declaration.Type == DeclarationType.Variable || declaration.Type == DeclarationType.Parameter)
            {
                ITypedDeclaration typed = declaration as ITypedDeclaration;
                ICompositeDeclaration composite = declaration as ICompositeDeclaration;
                return typed != null && typed.TypeDeclaration != null && typed.TypeDeclaration.Type == DeclarationType.UserTableType
                    || composite != null && !composite.Members.IsEmpty;
            }
            return (declaration.Type & DeclarationType.TablesSourceTypes) != DeclarationType.None;
        }

        /// <summary>
        /// Where the declaration stands against a position: below zero before it, zero at it, above zero after it
        /// (rows first, then columns), as the completion's join strategies measure it.
        /// </summary>
        public static int GetRelativePos(this IDeclaration declaration, System.Drawing.Point position)
        {
            var span = declaration.Properties.GetProperty<Devart.Shell.TextSpan>("TextSpan");
            int res = span.Start.Y - position.Y;
            return res != 0 ? res : span.Start.X - position.X;
        }
    }
}
