using System.Runtime.CompilerServices;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace SchemaTables
{
	/// <summary>
	/// Table context that also allows schema qualifiers.
	/// </summary>
	internal class SchemaTableContext : TableContext
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SchemaTableContext(string name)
			: base(name)
		{
			base.AddType(DeclarationType.Schema);
		}
	}
}
