/*
 * Decides whether two SQL Server connection strings describe the same login. Both strings are
 * parsed, keys left blank are filled from optional defaults, and then user, authentication mode,
 * workstation, server and database are compared.
 */
using System.Collections.Generic;

using Devart.Common;

using Devart.Data.SqlServer;

namespace Devart.SytaTor.SqlServer
{
	class SqlConnectionStringComparer : IConnectionStringComparer
	{
		public bool CompareLogins(string connectionString1, string connectionString2, IDictionary<string, object> defaultValues = null)
		{
			SqlConnectionStringBuilder builder1;

			try
			{
				builder1 = new SqlConnectionStringBuilder(connectionString1);
			}
			catch (System.ArgumentException ex)
			{
				// A parse failure is rethrown as InvalidConnectionStringException carrying the
				// string that failed, so callers can tell which of the two was bad.
				throw new InvalidConnectionStringException(ex, connectionString1);
			}

			SqlConnectionStringBuilder builder2;

			try
			{
				builder2 = new SqlConnectionStringBuilder(connectionString2);
			}
			catch (System.ArgumentException ex)
			{
				throw new InvalidConnectionStringException(ex, connectionString2);
			}

			if (defaultValues != null)
			{
				foreach (KeyValuePair<string, object> pair in defaultValues)
				{
					// A key takes its default only when its value is null or is the string.Empty
					// object itself, and each default is applied to both sides in the same way.
					if ((builder1[pair.Key] == null) || (builder1[pair.Key] == (object)string.Empty))
					{
						builder1[pair.Key] = pair.Value;
					}
					if ((builder2[pair.Key] == null) || (builder2[pair.Key] == (object)string.Empty))
					{
						builder2[pair.Key] = pair.Value;
					}
				}
			}

			// Password is not compared, so strings that differ only in password count as the same
			// login.
			return Devart.Common.ConnectionStringHelper.CompareStrings(builder1.UserID, builder2.UserID, false) &&
				(builder1.Authentication == builder2.Authentication) &&
				Devart.Common.ConnectionStringHelper.CompareStrings(builder1.WorkstationID, builder2.WorkstationID, true) &&
				Devart.Common.ConnectionStringHelper.CompareStrings(builder1.DataSource, builder2.DataSource, true) &&
				Devart.Common.ConnectionStringHelper.CompareStrings(builder1.InitialCatalog, builder2.InitialCatalog, true);
		}
	}
}
