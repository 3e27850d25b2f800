/*
 * Takes its declaration types from the caller, with databases, schemas and tables as the second
 * set and Table as the third argument; reference analysis is switched off.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class AggregateFunctionAfterPartitionByContext : CodeContext
    {
        private static BitSet BuiltInEntry = DeclarationType.Database | DeclarationType.Schema | DeclarationType.Table;

        public AggregateFunctionAfterPartitionByContext(CodeContexts id, BitSet typeSet)
            : base(id, typeSet, BuiltInEntry, DeclarationType.Table)
        {
            this.SetProperty("AnalyzeReference", false);
        }
    }
}
