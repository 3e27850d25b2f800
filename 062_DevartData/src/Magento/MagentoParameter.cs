using System.Data;
using System.Data.Common;

using Devart.Common;

namespace Devart.Data.Magento
{
	/// <summary>
	/// Represents a parameter to a <see cref="MagentoCommand"/>, and optionally, its mapping to <see cref="DataSet"/> columns.
	/// </summary>
	internal sealed class MagentoParameter : DbParameterBase
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MagentoParameter"/> class.
		/// </summary>
		public MagentoParameter()
		{
		}

		#endregion
	}
}
