/*
 * Compares two connection strings by parsing each with a builder from a subclass, then passing
 * both builders to the subclass comparison after making the ignored parameters equal.
 */
using System;
using System.Data.Common;

namespace Devart.SytaTor.Provider
{
	public abstract class ConnectionStringComparer
	{
		public bool Compare(string connectionString1, string connectionString2, params string[] ignoreParameters)
		{
			var builder1 = this.CreateConnectionStringBuilder(connectionString1);
			var builder2 = this.CreateConnectionStringBuilder(connectionString2);

			if (ignoreParameters != null)
			{
				foreach (var parameter in ignoreParameters)
				{
					// A parameter in only one string is copied into the other; if both have it,
					// builder1's value wins and the second copy writes back that same value.
					if (builder1.ContainsKey(parameter))
					{
						builder2[parameter] = builder1[parameter];
					}
					if (builder2.ContainsKey(parameter))
					{
						builder1[parameter] = builder2[parameter];
					}
				}
			}
			return this.Compare(builder1, builder2);
		}

		protected virtual StringComparison Comparison
		{
			get
			{
				return StringComparison.InvariantCulture;
			}
		}

		protected abstract bool Compare(DbConnectionStringBuilder builder1, DbConnectionStringBuilder builder2);

		protected abstract DbConnectionStringBuilder CreateConnectionStringBuilder(string connectionString);
	}
}
