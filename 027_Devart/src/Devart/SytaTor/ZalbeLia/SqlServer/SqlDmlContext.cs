/*
 * Offers variables, parameters, functions, procedures, synonyms and mapped stored routines with
 * schema, database, linked server and server qualifiers, with parameter info on and automatic
 * parentheses suppressed.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    using static Devart.SytaTor.DeclarationRepository.DeclarationType;

    internal class SqlDmlContext : CodeContext
    {
        /// <summary>
        /// Mixes qualified and using-static names for the same DeclarationType members; static, so
        /// all instances share it.
        /// </summary>
        private static BitSet declTypes =
            DeclarationType.Variable |
            DeclarationType.Parameter |
            DeclarationType.Function |
            DeclarationType.Procedure |
            DeclarationType.Synonym |
            DeclarationType.MappedStoredRoutine |
            Schema |
            Database |
            LinkedServer |
            Server;

        public SqlDmlContext(CodeContexts id)
            : base(id, declTypes)
        {
            this.SetProperty("AutoParenthesesSuppressed", true);
            this.SetProperty("ParameterInfoAllowed", true);
            this.SetProperty("AllowedSmartTag", 5);
        }
    }
}
