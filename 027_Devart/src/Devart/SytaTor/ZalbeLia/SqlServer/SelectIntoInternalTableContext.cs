/*
 * Offers tables, views, procedures, functions, synonyms and queues, with databases and schemas as
 * the second set.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class SelectIntoInternalTableContext : CodeContext
    {
        /// <summary>
        /// Static and shared by every instance.
        /// </summary>
        private static BitSet declTypes = Table | View | Procedure | Function | TableValuedFunction | Synonym | Queue;

        public SelectIntoInternalTableContext(CodeContexts id)
            : base(id, declTypes, Database | Schema)
        {
        }
    }
}
