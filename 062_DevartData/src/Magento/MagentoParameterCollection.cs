using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Magento
{
	/// <summary>
	/// Represents a collection of MagentoParameter objects that are associated with a <see cref="MagentoCommand"/> and their respective mappings to columns in a DataSet.
	/// </summary>
	internal sealed class MagentoParameterCollection : ParameterCollection3<MagentoParameter>
	{
		/// <summary>
		/// The parent command is fixed at construction.
		/// </summary>
		internal MagentoParameterCollection(MagentoCommand parent) : base(parent)
		{
		}
	}
}
