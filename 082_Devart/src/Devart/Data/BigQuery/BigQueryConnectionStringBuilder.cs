/*
 * Exposes the BigQuery settings of a connection string as typed properties layered on the shared
 * keyword tables. Each property setter first records the value with SetValue under its canonical
 * keyword, then updates its backing field. The index-based overrides GetAt, SetAt and Reset route
 * the eight BigQuery slots to these properties and fields and pass every other index to the base
 * class. EquivalentTo compares either only the OAuth credentials or defers to the base comparison.
 */
using System;
using System.ComponentModel;
using System.Data.Common;

using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.BigQuery
{
	/// <summary>
	/// Provides a simple way to create and manage the contents of connection strings used by the <see cref="BigQueryConnection"/> class.
	/// </summary>
	/// <exclude/>
	partial class BigQueryConnectionStringBuilder
	{
		/// <summary>
		/// Chains with null, which skips parsing and leaves every BigQuery setting at its default.
		/// </summary>
		public BigQueryConnectionStringBuilder()
			:this(null)
		{
		}

		/// <summary>
		/// Passes the static tables from the Keywords part to the base. Defaults are assigned
		/// before parsing, so keywords present in the string override them and absent keywords keep
		/// them.
		/// </summary>
		public BigQueryConnectionStringBuilder(String connectionString)
							:base(validKeywords, keywords)
		{
            // These defaults are written straight into the fields and must match Reset and the
            // DefaultValue attributes: false for UseLegacySQL and "Id" for PrimaryKeyColumn.
            this.refreshToken = "";
            this.clientId = "";
            this.clientSecret = "";
            this.projectId = "";
            this.dataSetId = "";
            this.useLegacySQL = false;
            this.primaryKeyColumn = "Id";
            this.defaultCloudStorageBucket = "default";

			// Null and empty strings are not parsed. Any other string goes through the inherited
			// ConnectionString setter.
			if (connectionString != null && connectionString != "")
				ConnectionString = connectionString;
		}

		#region General
        /// <summary>
        /// Specifies OAuth Refresh Token
        /// </summary>
        [LocalizedDescription("BigQueryConnectionString_RefreshToken")]
        [PasswordPropertyText(true)]
        [DisplayName("Refresh Token")]
        [Category("Login")]
        [RefreshProperties(RefreshProperties.All)]
        public String RefreshToken
        {
            get { return refreshToken; }
            set
            {
                // SetValue runs before the field is assigned, so if it
                // throws the stored value stays the same.
                SetValue("Refresh Token", value);
                refreshToken = value;
            }
        }

        /// <summary>
        /// Specifies OAuth Client Id
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedDescription("BigQueryConnectionString_ClientId")]
        [DisplayName("Client Id")]
        [PasswordPropertyText(true)]
        [Category("Login")]
        public String ClientId
        {
            get { return clientId; }
            set
            {
                SetValue("Client Id", value);
                clientId = value;
            }
        }

        /// <summary>
        /// Specifies OAuth Client Secret
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        [DisplayName("Client Secret")]
        [LocalizedDescription("BigQueryConnectionString_ClientSecret")]
        [PasswordPropertyText(true)]
        public String ClientSecret
        {
            get { return clientSecret; }
            set
            {
                SetValue("Client Secret", value);
                clientSecret = value;
            }
        }

        /// <summary>
        /// Specifies name or identifier of the BigQuery project in use
        /// </summary>
        [Category("Login")]
        [LocalizedDescription("BigQueryConnectionString_ProjectId")]
        [DisplayName("Project Id")]
        [RefreshProperties(RefreshProperties.All)]
        public String ProjectId
        {
            get { return projectId; }
            set
            {
                SetValue("Project Id", value);
                projectId = value;
            }
        }

        /// <summary>
        /// Specifies name or identifier of the dataset in use within the set BigQuery project
        /// </summary>
        [LocalizedDescription("BigQueryConnectionString_DataSetId")]
        [DisplayName("DataSet Id")]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Login")]
        public String DataSetId
        {
            get { return dataSetId; }
            set
            {
                SetValue("DataSet Id", value);
                dataSetId = value;
            }
        }

        /// <summary>
        /// Specifies if Legacy SQL syntax should be used in place of Standard SQL
        /// </summary>
        [DefaultValue(false)]
        [LocalizedDescription("BigQueryConnectionString_UseLegacySQL")]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Use Legacy SQL")]
        public Boolean UseLegacySQL
        {
            get { return useLegacySQL; }
            set
            {
                // Like the string properties, this one writes through SetValue.
                SetValue("Use Legacy SQL", value);
                useLegacySQL = value;
            }
        }

        /// <summary>
        /// Specifies the primary key column
        /// </summary>
        [LocalizedDescription("BigQueryConnectionString_PrimaryKeyColumn")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Primary Key Column")]
        [DefaultValue("Id")]
        [Category("Behavior")]
        public String PrimaryKeyColumn
        {
            get { return primaryKeyColumn; }
            set
            {
                SetValue("Primary Key Column", value);
                primaryKeyColumn = value;
            }
        }

        /// <summary>
        /// Specifies name of the default Google Cloud Storage bucket
        /// </summary>
        [DisplayName("Default Cloud Storage Bucket")]
        [Category("Initialization")]
        [RefreshProperties(RefreshProperties.All)]
        [LocalizedDescription("BigQueryConnectionString_CloudStorageBucket")]
        public String DefaultCloudStorageBucket
        {
            get { return defaultCloudStorageBucket; }
            set
            {
                // Always stored under "Default Cloud Storage Bucket", whichever of the three
                // aliases for index 25 was used.
                SetValue("Default Cloud Storage Bucket", value);
                defaultCloudStorageBucket = value;
            }
        }

		#endregion General
		#region Compare
		/// <exclude/>
		public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
		{
			// Null and builders of any other type are never equivalent.
			BigQueryConnectionStringBuilder builder = connectionStringBuilder as BigQueryConnectionStringBuilder;
			if (builder == null)
			{
				return false;
			}
			// With loginOnly, only the three OAuth values are compared, using ordinal string
			// equality; e.g. two builders that differ only in Project Id or DataSet Id count as
			// equivalent. Otherwise the result comes from the base overload that takes a
			// DbConnectionStringBuilder.
			if (loginOnly)
			{
                return RefreshToken == builder.RefreshToken &&
                    ClientId == builder.ClientId &&
                    ClientSecret == builder.ClientSecret;
			}
			else
				return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);
		}
		#endregion Compare

		/// <summary>
		/// Returns the typed value for the eight BigQuery slots, so UseLegacySQL comes back as a
		/// boolean rather than as text. Any other index is answered by the base class.
		/// </summary>
		protected override object GetAt(int index)
		{
            switch (index)
            {
                case Keywords.RefreshToken:
                    return RefreshToken;
                case Keywords.ClientId:
                    return ClientId;
                case Keywords.ClientSecret:
                    return ClientSecret;
                case Keywords.ProjectId:
                    return ProjectId;
                case Keywords.DataSetId:
                    return DataSetId;
                case Keywords.UseLegacySQL:
                    return UseLegacySQL;
                case Keywords.PrimaryKeyColumn:
                    return PrimaryKeyColumn;
                case Keywords.DefaultCloudStorageBucket:
                    return DefaultCloudStorageBucket;
                default:
                    return base.GetAt(index);
            }
		}

		/// <summary>
		/// Converts the raw value with ValueConverter and assigns it through the property. The
		/// setter therefore calls SetValue with the canonical keyword whatever alias was used. The
		/// keyword argument reaches only the base call.
		/// </summary>
		protected override void SetAt(int index, string keyword, object value)
		{
            switch (index)
            {
                case Keywords.RefreshToken:
                    // Conversion happens here because the setters themselves do none.
                    RefreshToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;

                case Keywords.ClientId:
                    ClientId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;

                case Keywords.ClientSecret:
                    ClientSecret = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;

                case Keywords.ProjectId:
                    ProjectId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;

                case Keywords.DataSetId:
                    DataSetId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;

                case Keywords.UseLegacySQL:
                    // The only slot converted with ToBool; the other seven are strings converted
                    // with ToText.
                    UseLegacySQL = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
                    break;

                case Keywords.PrimaryKeyColumn:
                    PrimaryKeyColumn = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;

                case Keywords.DefaultCloudStorageBucket:
                    DefaultCloudStorageBucket = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
                    break;

                // Indexes outside 18 to 25 belong to the base class's keywords.
                default:
                    base.SetAt(index, keyword, value);
                    break;
            }
		}

		/// <summary>
		/// Restores one slot to its constructor default by writing the field directly, so unlike
		/// the setters no SetValue call is made.
		/// </summary>
		protected override void Reset(int index)
		{
			switch (index)
            {
                case Keywords.RefreshToken:
                    refreshToken = "";
                    break;
                case Keywords.ClientId:
                    clientId = "";
                    break;
                case Keywords.ClientSecret:
                    clientSecret = "";
                    break;
                case Keywords.ProjectId:
                    projectId = "";
                    break;
                case Keywords.DataSetId:
                    dataSetId = "";
                    break;
                case Keywords.UseLegacySQL:
                    useLegacySQL = false;
                    break;
                case Keywords.PrimaryKeyColumn:
                    // Must stay in step with the constructor's "Id" and the DefaultValue("Id")
                    // attribute on PrimaryKeyColumn.
                    primaryKeyColumn = "Id";
                    break;
                case Keywords.DefaultCloudStorageBucket:
                    defaultCloudStorageBucket = "default";
                    break;
                default:
					base.Reset(index);
					break;
			}
		}
	}
}
