/*
 * Starts from schemas with databases as the second set, then adds the caller's declaration types,
 * stores AllowedSmartTag and suppresses automatic parentheses.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class CreateAlterTableElementContext : CodeContext
    {
        public CreateAlterTableElementContext(CodeContexts id, int allowedSmartTag, BitSet declTypes)
            : base(id, DeclarationType.Schema, DeclarationType.Database)
        {
            this.AddType(declTypes);
            this.SetProperty("AllowedSmartTag", allowedSmartTag);
            this.SetProperty("AutoParenthesesSuppressed", true);
        }

        /// <summary>
        /// Convenience overload that stores AllowedSmartTag as 0.
        /// </summary>
        public CreateAlterTableElementContext(CodeContexts id, BitSet declTypes)
            : this(id, 0, declTypes)
        {
        }

        public override object Clone()
        {
            // Rebuilds from Id and the stored AllowedSmartTag with null types, then calls CopyTo
            // from this instance onto the new one.
            CreateAlterTableElementContext codeContext = new CreateAlterTableElementContext(this.Id, this.GetProperty<int>("AllowedSmartTag"), null);
            this.CopyTo(codeContext);
            return codeContext;
        }
    }
}
