/*
 * Runs the same search as the base strategy, but a match is withheld only for a pending member
 * load: SourceText is never checked, and members are requested as an incremental update of changed
 * members.
 */
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Preloads the children declarations of the <see cref="ICompositeDeclaration"/>.
    /// </summary>
    public class UpdateDeclarationSearchStrategy : OriginalDeclarationSearchStrategy
    {
        public UpdateDeclarationSearchStrategy(IDeclaration declaration, IDefaultNameMap defaultOwners)
            : base(declaration, defaultOwners)
        {
        }

        protected override bool LoadProperties { get { return false; } }

        protected override void LoadMembers(IIncompletesStorage loader, ICompositeDeclaration composite)
        {
            // A resolved-update request for changed members under the LoadUpMask replaces the base
            // class's forced reload.
            DeclarationUpdateInfo info = new DeclarationUpdateInfo(
                composite,
                DeclarationUpdateReason.ResolvedUpdate,
                DeclarationUpdateType.Incremental,
                DeclarationContentType.ChangedMembers,
                composite.Members.LoadUpMask
                );
            loader.AddUpdateInfo(info);
        }
    }
}
