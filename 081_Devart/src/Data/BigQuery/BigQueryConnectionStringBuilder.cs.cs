/*
 * Parses and builds BigQuery connection strings on top of a shared shim builder that works by
 * keyword index. The static constructor extends the common keyword table with eight BigQuery keys
 * at indices 18 to 25, each with one or more alias spellings. GetAt, SetAt and Reset map those
 * indices onto typed properties and pass every other index to the base. The property setters
 * report each change to the base under the canonical keyword before storing the field.
 */
#nullable disable

using System;
using System.ComponentModel;
using System.Collections;
using Devart.Common;

namespace Devart.Data.BigQuery
{
  internal class BigQueryConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    private static readonly string[] validKeywords;
    private static readonly Hashtable keywords;
    private string refreshToken;
    private string clientId;
    private string clientSecret;
    private string projectId;
    private string dataSetId;
    private bool useLegacySQL;
    private string primaryKeyColumn;
    private string defaultCloudStorageBucket;

    static BigQueryConnectionStringBuilder()
    {
      // The array is sized 26 so that index 25, the highest one assigned below, fits.
      string[] aValidKeywords = new String[26];
      Hashtable kw = Devart.Common.i.a(true);
      AddCommonKeywords(aValidKeywords, kw);
      // Only slots 18 to 25 are written here.
      aValidKeywords[18] = "Refresh Token";
      aValidKeywords[19] = "Client Id";
      aValidKeywords[20] = "Client Secret";
      aValidKeywords[21] = "Project Id";
      aValidKeywords[22] = "DataSet Id";
      aValidKeywords[23] = "Use Legacy SQL";
      aValidKeywords[24] = "Primary Key Column";
      aValidKeywords[25] = "Default Cloud Storage Bucket";
      // Each alias maps to the same index as its spaced form, so "RefreshToken" and "Refresh
      // Token" both resolve to 18. Hashtable.Add throws on a key that is already present, which
      // would make type initialization fail.
      kw.Add("Refresh Token", 18);
      kw.Add("RefreshToken", 18);
      kw.Add("Client Id", 19);
      kw.Add("ClientId", 19);
      kw.Add("Client Secret", 20);
      kw.Add("ClientSecret", 20);
      kw.Add("Project Id", 21);
      kw.Add("ProjectId", 21);
      kw.Add("DataSet Id", 22);
      kw.Add("DataSetId", 22);
      kw.Add("Use Legacy SQL", 23);
      kw.Add("Use LegacySQL", 23);
      kw.Add("UseLegacySQL", 23);
      kw.Add("Primary Key Column", 24);
      kw.Add("PrimaryKeyColumn", 24);
      kw.Add("Default Cloud Storage Bucket", 25);
      kw.Add("Default CloudStorageBucket", 25);
      kw.Add("DefaultCloudStorageBucket", 25);
      keywords = kw;
      validKeywords = aValidKeywords;
    }

    public BigQueryConnectionStringBuilder()
      : this((string) null)
    {
    }

    public BigQueryConnectionStringBuilder(string connectionString)
      : base(validKeywords, keywords)
    {
      // These defaults must agree with Reset and with the DefaultValue attributes: empty strings,
      // false, "Id" and "default".
      refreshToken = "";
      clientId = "";
      clientSecret = "";
      projectId = "";
      dataSetId = "";
      useLegacySQL = false;
      primaryKeyColumn = "Id";
      defaultCloudStorageBucket = "default";

      // A null or empty string skips parsing and leaves every property at its default.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }

    /// <summary>
    /// These constants must equal the indices registered in the static constructor, because GetAt,
    /// SetAt and Reset switch on them.
    /// </summary>
    private static class Keywords
    {
      public const int RefreshToken = 18;
      public const int ClientId = 19;
      public const int ClientSecret = 20;
      public const int ProjectId = 21;
      public const int DataSetId = 22;
      public const int UseLegacySQL = 23;
      public const int PrimaryKeyColumn = 24;
      public const int DefaultCloudStorageBucket = 25;
    }

    #region ConnectionString properties

    [Category("Login")]
    [DisplayName("Refresh Token")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("BigQueryConnectionString_RefreshToken")]
    public string RefreshToken
    {
      get => refreshToken;
      set
      {
        // The keyword passed to b is the canonical name stored at validKeywords[18]; each setter
        // must keep that spelling identical to the table's.
        b("Refresh Token", value);
        refreshToken = value;
      }
    }

    [Category("Login")]
    [DisplayName("Client Id")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("BigQueryConnectionString_ClientId")]
    public string ClientId
    {
      get => clientId;
      set
      {
        b("Client Id", value);
        clientId = value;
      }
    }

    [Category("Login")]
    [DisplayName("Client Secret")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("BigQueryConnectionString_ClientSecret")]
    public string ClientSecret
    {
      get => clientSecret;
      set
      {
        b("Client Secret", value);
        clientSecret = value;
      }
    }

    [Category("Login")]
    [DisplayName("Project Id")]
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("BigQueryConnectionString_ProjectId")]
    public string ProjectId
    {
      get => projectId;
      set
      {
        b("Project Id", value);
        projectId = value;
      }
    }

    [Category("Login")]
    [DisplayName("DataSet Id")]
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("BigQueryConnectionString_DataSetId")]
    public string DataSetId
    {
      get => dataSetId;
      set
      {
        b("DataSet Id", value);
        dataSetId = value;
      }
    }

    [Category("Behavior")]
    [DisplayName("Use Legacy SQL")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("BigQueryConnectionString_UseLegacySQL")]
    public bool UseLegacySQL
    {
      get => useLegacySQL;
      set
      {
        // This is the only boolean property, so it calls a rather than b.
        a("Use Legacy SQL", value);
        useLegacySQL = value;
      }
    }

    [Category("Behavior")]
    [DisplayName("Primary Key Column")]
    [DefaultValue("Id")]
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("BigQueryConnectionString_PrimaryKeyColumn")]
    public string PrimaryKeyColumn
    {
      get => primaryKeyColumn;
      set
      {
        b("Primary Key Column", value);
        primaryKeyColumn = value;
      }
    }

    [Category("Initialization")]
    [DisplayName("Default Cloud Storage Bucket")]
    [RefreshProperties(RefreshProperties.All)]
    [ResourceKey("BigQueryConnectionString_CloudStorageBucket")]
    public string DefaultCloudStorageBucket
    {
      get => defaultCloudStorageBucket;
      set
      {
        b("Default Cloud Storage Bucket", value);
        defaultCloudStorageBucket = value;
      }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Anything that is not a BigQueryConnectionStringBuilder is never equivalent. With loginOnly
    /// set, only the three credentials are compared. Two builders with the same token, client id
    /// and secret but different ProjectId therefore match. Without loginOnly, the comparison goes
    /// to the base.
    /// </summary>
    public override bool EquivalentTo(Devart.Common.v connectionStringBuilder, bool loginOnly)
    {
      BigQueryConnectionStringBuilder csb = connectionStringBuilder as BigQueryConnectionStringBuilder;
      if (csb == null)
        return false;

      if (loginOnly)
      {
        return RefreshToken == csb.RefreshToken && ClientId == csb.ClientId
          && ClientSecret == csb.ClientSecret;
      }
      else
        return base.EquivalentTo(connectionStringBuilder);
    }

    protected override object GetAt(int index)
    {
      switch (index)
      {
        // UseLegacySQL comes back as a boxed bool, and all other indices here come back as
        // strings.
        case Keywords.RefreshToken: return RefreshToken;
        case Keywords.ClientId: return ClientId;
        case Keywords.ClientSecret: return ClientSecret;
        case Keywords.ProjectId: return ProjectId;
        case Keywords.DataSetId: return DataSetId;
        case Keywords.UseLegacySQL: return UseLegacySQL;
        case Keywords.PrimaryKeyColumn: return PrimaryKeyColumn;
        case Keywords.DefaultCloudStorageBucket: return DefaultCloudStorageBucket;
        default: return base.GetAt(index);
      }
    }

    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        // The raw value is converted through o.a, or o.c for the boolean. It then goes through the
        // property setter, so the base is also notified of the change.
        case Keywords.RefreshToken: RefreshToken = Devart.Common.Devart.Data.SqlShim1285591.o.a(value); break;
        case Keywords.ClientId: ClientId = Devart.Common.Devart.Data.SqlShim1285591.o.a(value); break;
        case Keywords.ClientSecret: ClientSecret = Devart.Common.Devart.Data.SqlShim1285591.o.a(value); break;
        case Keywords.ProjectId: ProjectId = Devart.Common.Devart.Data.SqlShim1285591.o.a(value); break;
        case Keywords.DataSetId: DataSetId = Devart.Common.Devart.Data.SqlShim1285591.o.a(value); break;
        case Keywords.UseLegacySQL: UseLegacySQL = Devart.Common.Devart.Data.SqlShim1285591.o.c(value); break;
        case Keywords.PrimaryKeyColumn: PrimaryKeyColumn = Devart.Common.Devart.Data.SqlShim1285591.o.a(value); break;
        case Keywords.DefaultCloudStorageBucket: DefaultCloudStorageBucket = Devart.Common.Devart.Data.SqlShim1285591.o.a(value); break;
        default: base.SetAt(index, keyword, value); break;
      }
    }

    protected override void Reset(int index)
    {
      switch (index)
      {
        // Reset writes the fields directly and skips the setters, so b and a are not called. The
        // values restored match the constructor defaults.
        case Keywords.RefreshToken: refreshToken = ""; break;
        case Keywords.ClientId: clientId = ""; break;
        case Keywords.ClientSecret: clientSecret = ""; break;
        case Keywords.ProjectId: projectId = ""; break;
        case Keywords.DataSetId: dataSetId = ""; break;
        case Keywords.UseLegacySQL: useLegacySQL = false; break;
        case Keywords.PrimaryKeyColumn: primaryKeyColumn = "Id"; break;
        case Keywords.DefaultCloudStorageBucket: defaultCloudStorageBucket = "default"; break;
        default: base.Reset(index); break;
      }
    }

    #endregion
  }
}
