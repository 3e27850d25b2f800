/*
 * Takes DataTypeNameContext's setup but sets DeclarationExpected back to false after the base
 * constructor set it true.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class InsertedUpdatedDeletedContext : DataTypeNameContext
    {
        public InsertedUpdatedDeletedContext(CodeContexts id)
            : base(id)
        {
            this.SetProperty("DeclarationExpected", false);
        }
    }
}
