/*
 * Extends the table context so that schemas are accepted along with tables.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Contexts;

namespace SchemaTables
{
	internal class SchemaTableContext : TableContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SchemaTableContext(CodeContexts name)
			: base(name)
		{
			base.AddType(DeclarationType.Schema);
		}
	}
}
