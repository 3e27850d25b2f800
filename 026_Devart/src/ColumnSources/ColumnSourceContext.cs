/*
 * Code context that offers column declarations, with table sources and databases as its second
 * type set and table sources alone as its third.
 */
using Devart.SytaTor.DeclarationRepository;

namespace ColumnSources
{
	internal class ColumnSourceContext : Devart.SytaTor.ZalbeLia.CodeContext
	{
		public ColumnSourceContext(string name) : base(
			name, DeclarationType.Column,
			DeclarationType.TableSource | DeclarationType.Database,
			DeclarationType.TableSource)
		{
		}
	}
}
