/*
 * Parses and builds connection strings for the provider. It adds client id, client secret, domain,
 * a request-limit window and count, and a bulk-extract flag to the keywords it shares with the
 * common builder. The static constructor fills an index-to-name array and a name-to-index table,
 * with every alias mapped to the same index. GetAt, SetAt and Reset switch on that index. Typed
 * properties call SetValue and then cache the value in a field, which GetAt returns. Defaults are
 * empty strings, a window of 20, a count of 100 and no bulk extract.
 */
using System.Collections;
using System.Data.Common;
using System.ComponentModel;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1334925;

namespace Devart.Data.Marketo
{
  internal class MarketoConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    internal const string _groupLogin = "Login";
    internal const string _groupRequestLimit = "Requests limit";
    /// <summary>
    /// Canonical keyword names indexed by keyword number; slots 18 to 23 hold this provider's
    /// names.
    /// </summary>
    private static readonly string[] validKeywords;
    /// <summary>
    /// Maps every accepted spelling, including the aliases, to its keyword number.
    /// </summary>
    private static readonly Hashtable keywords;

    private string clientId;
    private string clientSecret;
    private string domain;
    private int requestLimitWindow;
    private int requestLimitCount;
    private bool useBulkExtract;

    /// <summary>
    /// Indexes that validKeywords is filled by and that GetAt, SetAt and Reset switch on; each must
    /// stay below the array length of 24.
    /// </summary>
    private static class Keywords
    {
      public const int ClientId                 = 18;
      public const int ClientSecret             = 19;
      public const int Domain                   = 20;
      public const int LimitWindow              = 21;
      public const int LimitCount               = 22;
      public const int UseBulkExtract           = 23;
    }

    static MarketoConnectionStringBuilder()
    {
      // Sized 24 so that the highest index, 23 for UseBulkExtract, fits; a new keyword needs a
      // larger array.
      validKeywords = new string[24];
      keywords = ConnectionHelper.a(true);

      // for compatibility with SqlShim
      AddCommonKeywords(validKeywords, keywords);

      validKeywords[Keywords.ClientId] = "Client Id";
      validKeywords[Keywords.ClientSecret] = "Client secret";
      validKeywords[Keywords.Domain] = "Domain";
      validKeywords[Keywords.LimitWindow] = "LimitWindow";
      validKeywords[Keywords.LimitCount] = "LimitCount";
      validKeywords[Keywords.UseBulkExtract] = "UseBulkExtract";

      // Spaced and unspaced spellings map to one index, so "ClientId=x" and "Client Id=x" set the
      // same property. Adding a name already in the table makes Hashtable.Add throw during type
      // initialization.
      keywords.Add("Client Id", Keywords.ClientId);
      keywords.Add("ClientId", Keywords.ClientId);
      keywords.Add("Client secret", Keywords.ClientSecret);
      keywords.Add("ClientSecret", Keywords.ClientSecret);
      keywords.Add("Domain", Keywords.Domain);
      keywords.Add("LimitWindow", Keywords.LimitWindow);
      keywords.Add("LimitCount", Keywords.LimitCount);
      keywords.Add("UseBulkExtract", Keywords.UseBulkExtract);
      keywords.Add("Use Bulk Extract", Keywords.UseBulkExtract);
    }

    public MarketoConnectionStringBuilder()
      : this(null)
    { }

    /// <summary>
    /// Field defaults are set before parsing, so keys absent from the string keep them; a null or
    /// empty string leaves the builder at its defaults.
    /// </summary>
    public MarketoConnectionStringBuilder(string connectionString) : base(validKeywords, keywords)
    {
      this.clientId = string.Empty;
      this.clientSecret = string.Empty;
      this.domain = string.Empty;
      this.requestLimitWindow = 20;
      this.requestLimitCount = 100;
      this.useBulkExtract = false;

      if (!string.IsNullOrEmpty(connectionString))
        ConnectionString = connectionString;
    }

    [RefreshProperties(RefreshProperties.All)]
    [Category(_groupLogin)]
    [PasswordPropertyText(true)]
    [LocalizedDescription("MarketoConnectionString_ClientId")]
    [DisplayName("Client Id")]
    public string ClientId
    {
      get { return clientId; }
      set
      {
        // SetValue runs before the field write, so if it throws, the cached field keeps its old
        // value.
        SetValue("Client Id", value);
        clientId = value;
      }
    }

    [PasswordPropertyText(true)]
    [DisplayName("Client secret")]
    [LocalizedDescription("MarketoConnectionString_ClientSecret")]
    [Category(_groupLogin)]
    [RefreshProperties(RefreshProperties.All)]
    public string ClientSecret
    {
      get { return clientSecret; }
      set
      {
        SetValue("Client secret", value);
        clientSecret = value;
      }
    }

    [DisplayName("Domain")]
    [Category(_groupLogin)]
    [RefreshProperties(RefreshProperties.All)]
    [LocalizedDescription("MarketoConnectionString_Domain")]
    public string Domain
    {
      get { return domain; }
      set
      {
        SetValue("Domain", value);
        domain = value;
      }
    }

    [LocalizedDescription("MarketoConnectionString_UseBulkExtract")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Behavior")]
    [DisplayName("UseBulkExtract")]
    public bool UseBulkExtract
    {
      get { return useBulkExtract; }
      set
      {
        SetValue("UseBulkExtract", value);
        useBulkExtract = value;
      }
    }
    [LocalizedDescription("MarketoConnectionString_RequestLimitWindow")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("LimitWindow")]
    [Category(_groupRequestLimit)]
    public int RequestLimitWindow
    {
      get { return requestLimitWindow; }
      set
      {
        SetValue("LimitWindow", value);
        requestLimitWindow = value;
      }
    }
    [Category(_groupRequestLimit)]
    [LocalizedDescription("MarketoConnectionString_RequestLimitCount")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("LimitCount")]
    public int RequestLimitCount
    {
      get { return requestLimitCount; }
      set
      {
        SetValue("LimitCount", value);
        requestLimitCount = value;
      }
    }

    /// <summary>
    /// With loginOnly, only the three credential values are compared, so builders that differ only
    /// in limits or bulk extract still match. A builder of another type never matches.
    /// </summary>
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      MarketoConnectionStringBuilder scsb = connectionStringBuilder as MarketoConnectionStringBuilder;
      if (scsb == null)
        return false;
      if (loginOnly)
      {
        return
          this.ClientSecret == scsb.ClientSecret
          && this.Domain == scsb.Domain
          && this.ClientId == scsb.ClientId;
      }
      else
        return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);
    }

    /// <summary>
    /// Returns the cached field, boxed, for this provider's indexes, and defers every other index
    /// to the base.
    /// </summary>
    protected override object GetAt(int index)
    {
      switch (index)
      {
        case Keywords.ClientId:
          return clientId;
        case Keywords.ClientSecret:
          return clientSecret;
        case Keywords.Domain:
          return domain;
        case Keywords.LimitWindow:
          return requestLimitWindow;
        case Keywords.LimitCount:
          return requestLimitCount;
        case Keywords.UseBulkExtract:
          return useBulkExtract;
        default:
          return base.GetAt(index);
      }
    }

    /// <summary>
    /// Converts the raw value to the property's type and assigns it through the property, so the
    /// stored key is also updated by SetValue.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.ClientId:
          ClientId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.ClientSecret:
          ClientSecret = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.Domain:
          Domain = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.LimitWindow:
          RequestLimitWindow = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
          break;
        case Keywords.LimitCount:
          RequestLimitCount = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToInt(value);
          break;
        case Keywords.UseBulkExtract:
          UseBulkExtract = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
          break;
        default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    protected override void Reset(int index)
    {
      // Restores the defaults the constructor sets by writing the fields directly, without calling
      // SetValue.
      switch (index)
      {
        case Keywords.ClientId:
          clientId = string.Empty;
          break;
        case Keywords.ClientSecret:
          clientSecret = string.Empty;
          break;
        case Keywords.Domain:
          domain = string.Empty;
          break;
        case Keywords.LimitWindow:
          requestLimitWindow = 20;
          break;
        case Keywords.LimitCount:
          requestLimitCount = 100;
          break;
        case Keywords.UseBulkExtract:
          useBulkExtract = false;
          break;
        default:
          base.Reset(index);
          break;
      }
    }
  }
}
