namespace Devart.SytaTor.ZalbeLia
{
    using Devart.Common;
    using Devart.SytaTor.DeclarationRepository;

    /// <summary>
    /// Class UpdateDeclarationSearchStrategy is a search algorithm for search declaration of update operator.
    /// </summary>
    public class UpdateDeclarationSearchStrategy : OriginalDeclarationSearchStrategy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDeclarationSearchStrategy"/> class.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <param name="defaultOwners">The default owners.</param>
        public UpdateDeclarationSearchStrategy(IDeclaration declaration, IDefaultNameMap defaultOwners)
            : base(declaration, defaultOwners)
        {
        }

        /// <summary>
        /// Gets a value indicating whether should load properties after search declaration.
        /// </summary>
        /// <value>
        ///   <c>true</c> if load properties; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// If <c>true</c>, every property is loaded separately. 
        /// If <c>false</c>, all properties will be loaded after <see cref="OriginalDeclarationSearchStrategy.LoadMembers(IIncompletesStorage, ICompositeDeclaration)"/>.
        /// </remarks>
        protected override bool LoadProperties
        {
            get
            {
                // False skips the separate SourceText request in Search, so only the member load
                // queued by LoadMembers can withhold the result.
                return false;
            }
        }

        /// <summary>
        /// Loads the members.
        /// </summary>
        /// <param name="loader">The loader.</param>
        /// <param name="composite">The composite.</param>
        protected override void LoadMembers(IIncompletesStorage loader, ICompositeDeclaration composite)
        {
            // Unlike the base version, the request is built directly with reason ObjectChanged and
            // update type LoadUpMask, with no content type, keeping the composite's current
            // LoadUpMask.
            var info = new DeclarationUpdateInfo(composite, DeclarationUpdateReason.ObjectChanged,
                                                 DeclarationUpdateType.LoadUpMask, DeclarationContentType.None,
                                                 composite.Members.LoadUpMask);
            loader.AddUpdateInfo(info);
        }
    }
}
