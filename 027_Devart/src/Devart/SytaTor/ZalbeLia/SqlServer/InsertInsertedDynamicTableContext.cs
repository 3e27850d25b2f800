/*
 * Offers tables, views, functions, procedures, user and CLR types, XML schema collections,
 * synonyms and schemas, with Database as the second set.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class InsertInsertedDynamicTableContext : CodeContext
    {
        /// <summary>
        /// Static, so every instance shares this one set.
        /// </summary>
        private static BitSet declTypes = Table | View | Function | TableValuedFunction | Procedure | UserDataType | UserTableType | ClrDataType | XmlSchemaCollection | Synonym | Schema;

        public InsertInsertedDynamicTableContext(CodeContexts id)
            : base(id, declTypes, Database)
        {
        }
    }
}
