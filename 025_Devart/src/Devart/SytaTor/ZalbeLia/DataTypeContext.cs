/*
 * Data type context that adds user-defined types to the system, SQL-92 and CLR types of its base.
 */
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class DataTypeContext : SystemDataTypeContext
	{
		#region Constructors

		public DataTypeContext(string name)
			: base(name)
		{
			this.AddType(DeclarationType.UserDataType);
		}
		#endregion
	}
}
