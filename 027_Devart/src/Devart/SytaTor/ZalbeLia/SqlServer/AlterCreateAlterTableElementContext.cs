/*
 * Variant of CreateAlterTableElementContext that also sets CreateOrAlter to true.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using System;

    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class AlterCreateAlterTableElementContext : CreateAlterTableElementContext
    {
        public AlterCreateAlterTableElementContext(CodeContexts id, int allowedSmartTag, BitSet declTypes)
            : base(id, allowedSmartTag, declTypes)
        {
            this.SetProperty("CreateOrAlter", true);
        }

        public override object Clone()
        {
            // Overridden so the copy keeps this subclass type, which the base Clone would not; it
            // rebuilds with the stored AllowedSmartTag and null types, then calls CopyTo from this
            // instance onto it.
            AlterCreateAlterTableElementContext codeContext = new AlterCreateAlterTableElementContext(this.Id, this.GetProperty<int>("AllowedSmartTag"), null);
            this.CopyTo(codeContext);
            return codeContext;
        }
    }
}
