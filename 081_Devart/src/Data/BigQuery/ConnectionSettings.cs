/*
 * Turns BigQuery connection strings into typed settings. A static constructor builds one shared
 * keyword table that maps each accepted spelling to a canonical key. The instance constructor
 * reads each canonical key with a default, and the getters expose the results. A copy constructor
 * backs both Clone and the copy that ToSafeString masks. Equals and GetHashCode cover all eight
 * settings plus the base state.
 */
namespace Devart.Data.BigQuery
{
	using Devart.Common;
	using Devart.Data;
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Resources;

	internal sealed class ConnectionSettings : Devart.Data.ConnectionOptions
	{
		/// <summary>
		/// Alias table handed to the base constructor; it is filled once in the static constructor,
		/// before any instance exists.
		/// </summary>
		private static readonly System.Collections.Hashtable keywords;

		private string refreshToken;

		private string clientId;

		private string clientSecret;

		private string projectId;

		private string dataSetId;

		private bool useLegacySql;

		private string primaryKeyColumn;

		private string defaultBucket;

		static ConnectionSettings()
		{
			// The base keywords go in first; Hashtable.Add in the lines below throws
			// ArgumentException if an alias is already a key.
			ConnectionSettings.keywords = ConnectionHelper.a(true);
			Devart.Data.ConnectionOptions.RegisterKeywords(ConnectionSettings.keywords);
			// Each option is added under its canonical name and its spaced or unspaced aliases,
			// all mapping to the canonical name, so "clientid" and "client id" reach the same
			// entry.
			ConnectionSettings.keywords.Add("refresh token", "refresh token");
			ConnectionSettings.keywords.Add("refreshtoken", "refresh token");
			ConnectionSettings.keywords.Add("client id", "client id");
			ConnectionSettings.keywords.Add("clientid", "client id");
			ConnectionSettings.keywords.Add("client secret", "client secret");
			ConnectionSettings.keywords.Add("clientsecret", "client secret");
			ConnectionSettings.keywords.Add("Project Id", "Project Id");
			ConnectionSettings.keywords.Add("ProjectId", "Project Id");
			ConnectionSettings.keywords.Add("DataSet Id", "DataSet Id");
			ConnectionSettings.keywords.Add("DataSetId", "DataSet Id");
			ConnectionSettings.keywords.Add("Use Legacy SQL", "Use Legacy SQL");
			ConnectionSettings.keywords.Add("Use LegacySQL", "Use Legacy SQL");
			ConnectionSettings.keywords.Add("UseLegacySQL", "Use Legacy SQL");
			ConnectionSettings.keywords.Add("Primary Key Column", "Primary Key Column");
			ConnectionSettings.keywords.Add("PrimaryKeyColumn", "Primary Key Column");
			ConnectionSettings.keywords.Add("default cloud storage bucket", "default cloud storage bucket");
			ConnectionSettings.keywords.Add("default cloudstoragebucket", "default cloud storage bucket");
			ConnectionSettings.keywords.Add("defaultcloudstoragebucket", "default cloud storage bucket");
		}

		public ConnectionSettings(string connectionString) : base(connectionString, ConnectionSettings.keywords)
		{
			// Missing keys take these defaults: empty strings for credentials and ids, false for
			// legacy SQL, "Id" for the key column and "default" for the bucket.
			this.refreshToken = this.eik("refresh token", "");
			this.clientId = this.eik("client id", "");
			this.clientSecret = this.eik("client secret", "");
			this.projectId = this.eik("Project Id", "");
			this.dataSetId = this.eik("DataSet Id", "");
			this.useLegacySql = this.a("Use Legacy SQL", false);
			this.primaryKeyColumn = this.eik("Primary Key Column", "Id");
			this.defaultBucket = this.eik("default cloud storage bucket", "default");
		}

		/// <summary>
		/// Copies the already parsed fields directly instead of reading the connection string
		/// again.
		/// </summary>
		public ConnectionSettings(ConnectionSettings source) : base(source)
		{
			this.refreshToken = source.refreshToken;
			this.clientId = source.clientId;
			this.clientSecret = source.clientSecret;
			this.projectId = source.projectId;
			this.dataSetId = source.dataSetId;
			this.useLegacySql = source.useLegacySql;
			this.primaryKeyColumn = source.primaryKeyColumn;
			this.defaultBucket = source.defaultBucket;
		}

		public override object Clone()
		{
			return new ConnectionSettings(this);
		}

		public string GetRefreshToken()
		{
			return this.refreshToken;
		}

		public string GetClientId()
		{
			return this.clientId;
		}

		public string GetClientSecret()
		{
			return this.clientSecret;
		}

		public string GetProjectId()
		{
			return this.projectId;
		}

		public string GetDataSetId()
		{
			return this.dataSetId;
		}

		public bool GetUseLegacySql()
		{
			return this.useLegacySql;
		}

		public string GetPrimaryKeyColumn()
		{
			return this.primaryKeyColumn;
		}

		public string GetDefaultBucket()
		{
			return this.defaultBucket;
		}

		public override string ToSafeString(bool hideSecrets)
		{
			string result;
			// When hideSecrets is set and ao() is false, the work is done on a copy so this
			// instance is left unchanged. c is called on the copy for the proxy key and the three
			// credential keys, and the string returned by the last call becomes the result. In
			// every other case the base ToString is returned.
			if (hideSecrets && !this.ao())
			{
				ConnectionSettings copy = new ConnectionSettings(this);
				copy.c(ProxyOptions.j);
				copy.c("refresh token");
				copy.c("client id");
				result = copy.c("client secret");
			}
			else
			{
				result = base.ToString();
			}
			return result;
		}

		public override bool Equals(object obj)
		{
			bool result;
			// Both objects must be this type with equal base state. Credentials, project, dataset
			// and the legacy flag must match exactly, while the key column and bucket are compared
			// ignoring case, so "ID" equals "Id".
			if (obj is ConnectionSettings && base.Equals(obj))
			{
				ConnectionSettings other = obj as ConnectionSettings;
				if (this.refreshToken == other.refreshToken)
				{
					if (this.clientId == other.clientId)
					{
						if (this.clientSecret == other.clientSecret)
						{
							if (this.projectId == other.projectId)
							{
								if (this.dataSetId == other.dataSetId)
								{
									if (this.useLegacySql == other.useLegacySql)
									{
										if (string.Equals(this.primaryKeyColumn, other.primaryKeyColumn, StringComparison.OrdinalIgnoreCase))
										{
											result = string.Equals(this.defaultBucket, other.defaultBucket, StringComparison.OrdinalIgnoreCase);
										}
										else
										{
											result = false;
										}
									}
									else
									{
										result = false;
									}
								}
								else
								{
									result = false;
								}
							}
							else
							{
								result = false;
							}
						}
						else
						{
							result = false;
						}
					}
					else
					{
						result = false;
					}
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override int GetHashCode()
		{
			// OR-combining still gives equal objects equal hashes, because the two fields that
			// Equals compares ignoring case are hashed with the ignore-case comparer; a null
			// primaryKeyColumn is hashed as the empty string.
			return ((((base.GetHashCode() | this.refreshToken.GetHashCode()) | this.clientId.GetHashCode()) | this.clientSecret.GetHashCode()) | this.projectId.GetHashCode()) | this.dataSetId.GetHashCode() | this.useLegacySql.GetHashCode() | StringComparer.OrdinalIgnoreCase.GetHashCode(this.primaryKeyColumn ?? "") | StringComparer.OrdinalIgnoreCase.GetHashCode(this.defaultBucket);
		}
	}
}
