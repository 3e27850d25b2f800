/*
 * Code context over tables, views, functions, table-valued functions, procedures, user data and
 * table types, CLR data types, XML schema collections, synonyms and schemas, with Database passed
 * to the base as a second set.
 */
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace AlterSchemaSecurableContexts
{
	class DatabaseObjectsContext : CodeContext
	{
        /// <summary>
        /// Static and built once, so every instance shares the same set.
        /// </summary>
        private static BitSet types = DeclarationType.Table | DeclarationType.View | DeclarationType.Function | 
            DeclarationType.TableValuedFunction | DeclarationType.Procedure | DeclarationType.UserDataType | DeclarationType.UserTableType | 
            DeclarationType.ClrDataType | DeclarationType.XmlSchemaCollection | DeclarationType.Synonym | DeclarationType.Schema;
		
		/// <summary>
		/// Takes a CodeContexts value as the name rather than a string.
		/// </summary>
		public DatabaseObjectsContext(CodeContexts name)
			: base(name, types, DeclarationType.Database)
		{
		}
	}
}
