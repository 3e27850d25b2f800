/*
 * Column context for data-modification select lists that also offers DML aliases and column
 * prefixes under table sources.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class DmlSelectListContext : ColumnContext
	{
		#region Constructors

		public DmlSelectListContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.DmlAlias | DeclarationType.ColumnPrefix, null, DeclarationType.TableSource);
		}
		#endregion
	}
}
