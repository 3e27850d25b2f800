/*
 * Its constructor discards the stream and both names, and GetSchema2 returns null unless a derived
 * class overrides it.
 */
using System.Data;
using System.Data.Common;
using System.IO;

namespace Devart.Common
{
	internal class SchemaProviderBase
	{
		#region Constructors
		public SchemaProviderBase(Stream stream, string xmlName, string primitivesName)
		{
		}
		#endregion
		
		#region Methods
		public virtual System.Data.DataTable GetSchema2(DbConnection connection, 
			ConnectionContext factory, 
			string collectionName,
			string[] restrictions) 
		{
			return null;
		}
		#endregion
	} 
}
