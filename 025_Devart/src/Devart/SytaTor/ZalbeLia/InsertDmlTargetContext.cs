/*
 * Target context for insert statements that marks the statement as an insert, checks grouped
 * columns only and allows the insert smart tag.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class InsertDmlTargetContext : DmlTargetContext
	{
		#region Constructors

		public InsertDmlTargetContext(string name)
			: base(name)
		{
			this.SetProperty("AllowCheckGroupedColumnsOnly", true);
			this.SetProperty("IsInsertStatement", true);
			this.SetProperty("AllowedSmartTag", SmartTagType.Insert);
		}
		#endregion
	}
}
