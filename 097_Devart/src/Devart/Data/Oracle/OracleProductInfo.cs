/*
 * Supplies a fixed product name and an empty edition through one shared instance; the private
 * constructor prevents creating others.
 */
using Devart.Common;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;

namespace Devart.Data.Oracle
{
#region Class OracleProductInfo

	internal class OracleProductInfo : u
	{
		private OracleProductInfo()
		{
		}

		[SpecialName]
        public override string GetProductName()
		{
			return "Devart obleZa for Oracle";
		}

		[SpecialName]
        public override string GetEdition()
		{
			return "";
		}

        public static readonly OracleProductInfo Instance = new OracleProductInfo(); 
    }

#endregion
}
