/*
 * Parses and builds Marketo connection strings. It adds login settings (client id, secret,
 * domain), two request-limit settings and a bulk-extract switch on top of the keywords shared by
 * the base builder. A static hashtable maps each accepted spelling of a keyword to a slot index,
 * and a parallel array holds one canonical name per index. The base class uses these to route each
 * keyword to GetAt, SetAt and Reset. Those three switch on the index, handle the Marketo slots
 * here and pass every other index to the base. The typed property setters call CheckValue before
 * storing.
 */
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1335384;

namespace Devart.Data.Marketo
{
  internal class MarketoConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    /// <summary>
    /// Slot indexes for the Marketo keywords. They start at 18, leaving lower indexes to
    /// AddCommonKeywords, and end at 23, which is why the array below has 24 entries.
    /// </summary>
    private static class Keywords
    {
      public const int ClientId = 18;
      public const int ClientSecret = 19;
      public const int Domain = 20;
      public const int LimitWindow = 21;
      public const int LimitCount = 22;
      public const int UseBulkExtract = 23;
    }

    /// <summary>
    /// The Category attributes below repeat these strings as literals, so editing a constant here
    /// does not move any property to another category.
    /// </summary>
    internal const string _groupLogin = "Login";
    internal const string _groupRequestLimit = "Requests limit";

    private static readonly string[] validKeywords;
    private static readonly Hashtable keywords;

    private string clientId;
    private string clientSecret;
    private string domain;
    /// <summary>
    /// The window defaults to 20 and the count to 100. The code here attaches no unit to either.
    /// </summary>
    private int requestLimitWindow;
    private int requestLimitCount;
    private bool useBulkExtract;

    static MarketoConnectionStringBuilder()
    {
      // A size of 24 covers indexes 0 through 23. Adding a keyword needs a larger array as well as
      // a new Keywords constant.
      validKeywords = new string[24];
      keywords = KeywordLoader.CreateHashtable(true);
      AddCommonKeywords(validKeywords, keywords);

      // Each index gets exactly one canonical name here, while the hashtable below may map several
      // spellings to the same index.
      validKeywords[Keywords.ClientId] = "Client Id";
      validKeywords[Keywords.ClientSecret] = "Client secret";
      validKeywords[Keywords.Domain] = "Domain";

      validKeywords[Keywords.LimitWindow] = "LimitWindow";
      validKeywords[Keywords.LimitCount] = "LimitCount";
      validKeywords[Keywords.UseBulkExtract] = "UseBulkExtract";

      // Client Id, Client secret and UseBulkExtract each get two spellings, with and without
      // spaces, that resolve to the same index. Hashtable.Add throws on a duplicate key, so a
      // spelling already added by AddCommonKeywords would make the static constructor fail.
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
    {
    }

    /// <summary>
    /// Defaults are set before parsing, so a keyword absent from connectionString keeps them: empty
    /// login strings, window 20, count 100 and bulk extract off. A null or empty string skips
    /// parsing altogether.
    /// </summary>
    public MarketoConnectionStringBuilder(string connectionString)
      : base(validKeywords, keywords)
    {
      this.clientId = string.Empty;
      this.clientSecret = string.Empty;
      this.domain = string.Empty;
      this.requestLimitWindow = 20;
      this.requestLimitCount = 100;
      this.useBulkExtract = false;

      if (!string.IsNullOrEmpty(connectionString))
        this.ConnectionString = connectionString;
    }

    /// <summary>
    /// PasswordPropertyText masks the value in a property grid, just as it does for the secret
    /// below.
    /// </summary>
    [MarketoDescription("MarketoConnectionString_ClientId")]
    [Category("Login")]
    [DisplayName("Client Id")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string ClientId
    {
      get { return this.clientId; }
      set
      {
        // CheckValue receives the display name and the new value before the field changes, so if
        // it throws, the old value stays.
        this.CheckValue("Client Id", value);
        this.clientId = value;
      }
    }

    [MarketoDescription("MarketoConnectionString_ClientSecret")]
    [Category("Login")]
    [DisplayName("Client secret")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    public string ClientSecret
    {
      get { return this.clientSecret; }
      set
      {
        this.CheckValue("Client secret", value);
        this.clientSecret = value;
      }
    }

    [MarketoDescription("MarketoConnectionString_Domain")]
    [Category("Login")]
    [DisplayName("Domain")]
    [RefreshProperties(RefreshProperties.All)]
    public string Domain
		{
      get { return this.domain; }
      set
      {
        this.CheckValue("Domain", value);
        this.domain = value;
      }
    }
    
    [MarketoDescription("MarketoConnectionString_UseBulkExtract")]
    [Category("Behavior")]
    [DisplayName("UseBulkExtract")]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseBulkExtract
    {
      get { return this.useBulkExtract; }
      set
      {
				this.CheckValue("UseBulkExtract", value);
				this.useBulkExtract = value;
      }
    }

    [MarketoDescription("MarketoConnectionString_RequestLimitWindow")]
    [Category("Requests limit")]
    [DisplayName("LimitWindow")]
    [RefreshProperties(RefreshProperties.All)]
    public int RequestLimitWindow
    {
      get { return this.requestLimitWindow; }
      set
      {
				this.CheckValue("LimitWindow", value);
				this.requestLimitWindow = value;
      }
    }

    [MarketoDescription("MarketoConnectionString_RequestLimitCount")]
    [Category("Requests limit")]
    [DisplayName("LimitCount")]
    [RefreshProperties(RefreshProperties.All)]
    public int RequestLimitCount
    {
      get { return this.requestLimitCount; }
      set
      {
				this.CheckValue("LimitCount", value);
				this.requestLimitCount = value;
      }
    }

    /// <summary>
    /// A builder of any other type is never equivalent. With loginOnly, only the client secret,
    /// domain and client id are compared, using ordinal, case-sensitive string equality. Otherwise
    /// the single-argument base overload decides.
    /// </summary>
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      MarketoConnectionStringBuilder b = connectionStringBuilder as MarketoConnectionStringBuilder;
      if (b == null)
        return false;

      if (loginOnly)
      {
        return ClientSecret == b.ClientSecret && Domain == b.Domain
               && ClientId == b.ClientId;
      }
      return base.EquivalentTo((DbConnectionStringBuilder)connectionStringBuilder);
    }

    /// <summary>
    /// Values come back boxed: strings for the three login slots, int for the two limits and bool
    /// for bulk extract.
    /// </summary>
    protected override object GetAt(int index)
    {
      switch (index)
      {
        case Keywords.ClientId:
          return this.clientId;
        case Keywords.ClientSecret:
          return this.clientSecret;
        case Keywords.Domain:
          return this.domain;
        
        case Keywords.LimitWindow:
          return this.requestLimitWindow;
        case Keywords.LimitCount:
          return this.requestLimitCount;
        
        case Keywords.UseBulkExtract:
					return this.useBulkExtract;

				default:
          return base.GetAt(index);
      }
    }

    /// <summary>
    /// Raw values from parsing are converted with ValueConverter and then pass through the public
    /// setters, so CheckValue runs for keyword assignment as well as for direct property sets.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.ClientId:
          this.ClientId = ValueConverter.ToString(value);
          break;
        case Keywords.ClientSecret:
          this.ClientSecret = ValueConverter.ToString(value);
          break;
        case Keywords.Domain:
          this.Domain = ValueConverter.ToString(value);
          break;

				case Keywords.LimitWindow:
					this.RequestLimitWindow = ValueConverter.ToInt32(value);
					break;
				case Keywords.LimitCount:
					this.RequestLimitCount = ValueConverter.ToInt32(value);
					break;

				case Keywords.UseBulkExtract:
					this.UseBulkExtract = ValueConverter.ToBoolean(value);
					break;
				default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    /// <summary>
    /// Defaults are written straight into the fields, not through the setters, so CheckValue is not
    /// called when a slot is reset.
    /// </summary>
    protected override void Reset(int index)
    {
      switch (index)
      {
        case Keywords.ClientId:
          this.clientId = string.Empty;
          break;
        case Keywords.ClientSecret:
          this.clientSecret = string.Empty;
          break;
        case Keywords.Domain:
          this.domain = string.Empty;
          break;
        
        case Keywords.LimitWindow:
          // Resetting restores a window of 20 and a count of 100. The constructor sets the same
          // defaults.
          this.requestLimitWindow = 20;
          break;
        case Keywords.LimitCount:
          this.requestLimitCount = 100;
          break;

				case Keywords.UseBulkExtract:
					this.useBulkExtract = false;
					break;

				default:
          base.Reset(index);
          break;
      }
    }
  }
}
