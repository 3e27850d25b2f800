using System.Data;
using System.Data.Common;

namespace Devart.Data.Magento
{
	/// <summary>
	/// Provides a means of reading a forward-only stream of rows from a Magento database.
	/// </summary>
	/// <remarks>
	/// To create a MagentoDataReader, you must call the <see cref="MagentoCommand.ExecuteReader()"/> method of the <see cref="MagentoCommand"/>
	/// object, rather than directly using a constructor.
	/// </remarks> 
	public sealed class MagentoDataReader : SqlShimDataReader
	{
		/// <summary>
		/// Internal so that readers are only made through MagentoCommand.CreateReader.
		/// </summary>
		internal MagentoDataReader(MagentoCommand command, IResultSet resultSet, CommandBehavior behavior)
			: base(command, resultSet, behavior)
		{
		}
	}
}
