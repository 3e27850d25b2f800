/*
 * Context with schemas and databases as its type sets that marks a declaration as expected;
 * InsertedUpdatedDeletedContext inherits it and turns that flag off.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class DataTypeNameContext : CodeContext
    {
        public DataTypeNameContext(CodeContexts id)
            : base(id, DeclarationType.Schema, DeclarationType.Database)
        {
            this.SetProperty("DeclarationExpected", true);
        }
    }
}
