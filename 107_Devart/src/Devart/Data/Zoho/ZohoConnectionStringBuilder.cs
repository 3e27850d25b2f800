/*
 * Maps Zoho connection settings between keyword text and typed properties, on top of the shared
 * SqlShim builder. The static constructor builds two tables once and hands both to the base
 * constructor: an array of canonical keyword names indexed by position, and a hashtable from every
 * accepted spelling to that position. GetAt, SetAt and Reset switch on those positions and pass
 * any other position to the base class. Each property setter records the value under its canonical
 * name through SetValue and keeps a typed copy in a field.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;

using Devart.Common;
using Devart.Data.SqlShim;
using Devart.SSIS.Attributes;

namespace Devart.Data.Zoho
{
  internal class ZohoConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    /// <summary>
    /// Positions of the Zoho keywords in both tables. They start at 18 and run consecutively, so
    /// RefreshToken is 26. Lower positions match no switch in this class and go to the base class.
    /// A new keyword belongs after RefreshToken, because the array size is derived from it.
    /// </summary>
    private static class Keywords
    {
      public const int Domain = 18;
      public const int Token = Keywords.Domain + 1;
      public const int ZohoTimeZone = Keywords.Token + 1;
      public const int TriggerWorkflow = Keywords.ZohoTimeZone + 1;
      public const int UseDisplayNameForCustomTables = Keywords.TriggerWorkflow + 1;
      public const int APIVersion = Keywords.UseDisplayNameForCustomTables + 1;
      public const int ClientId = Keywords.APIVersion + 1;
      public const int ClientSecret = Keywords.ClientId + 1;
      public const int RefreshToken = Keywords.ClientSecret + 1;
    }

    /// <summary>
    /// Canonical name for each position, shared by every instance and passed to the base
    /// constructor together with keywords.
    /// </summary>
    static readonly string[] validKeywords;
    /// <summary>
    /// Maps each accepted spelling, including aliases such as "SecurityToken" and "wfTrigger", to a
    /// position. Several spellings can share one position.
    /// </summary>
    static readonly Hashtable keywords;

    /// <summary>
    /// Typed copies of the settings, returned by the properties and by GetAt. Reset writes these
    /// fields directly rather than through the properties.
    /// </summary>
    private string domain;
    private string token;
    private string zohoTimeZone;
    private bool triggerWorkflow;
    private bool useDisplayNameForCustomTables;
    private ZohoAPIVersion apiVersion;
    private string clientId;
    private string clientSecret;
    private string refreshToken;

    static ZohoConnectionStringBuilder() {
      // Sized RefreshToken + 1, that is 27, so every position from 0 through 26 has a slot.
      string[] validKeywordsList = new string[Keywords.RefreshToken + 1];

      Hashtable keywordsList = ConnectionHelper.a(true);
      // The common keywords go into both tables before the Zoho entries are added below.
      AddCommonKeywords(validKeywordsList, keywordsList);

      // These canonical names are the same strings the property setters pass to SetValue, so a
      // rename has to change both places.
      validKeywordsList[Keywords.Domain] = "Domain";
      validKeywordsList[Keywords.Token] = "Security Token";
      validKeywordsList[Keywords.ZohoTimeZone] = "Zoho Time Zone";
      validKeywordsList[Keywords.TriggerWorkflow] = "Trigger Workflow";
      validKeywordsList[Keywords.UseDisplayNameForCustomTables] = "Use Display Name For Custom Tables";
      validKeywordsList[Keywords.APIVersion] = "API Version";
      validKeywordsList[Keywords.ClientId] = "Client Id";
      validKeywordsList[Keywords.ClientSecret] = "Client Secret";
      validKeywordsList[Keywords.RefreshToken] = "Refresh Token";

      // Hashtable.Add throws ArgumentException on a duplicate key. Every alias must therefore be
      // unique across the whole table, including entries added earlier, or the static constructor
      // fails and the type becomes unusable.
      keywordsList.Add("Domain", Keywords.Domain);
      keywordsList.Add("Security Token", Keywords.Token);
      keywordsList.Add("SecurityToken", Keywords.Token);
      keywordsList.Add("ZohoTimeZone", Keywords.ZohoTimeZone);
      keywordsList.Add("Zoho TimeZone", Keywords.ZohoTimeZone);
      keywordsList.Add("Zoho Time Zone", Keywords.ZohoTimeZone);
      keywordsList.Add("Trigger Workflow", Keywords.TriggerWorkflow);
      keywordsList.Add("TriggerWorkflow", Keywords.TriggerWorkflow);
      keywordsList.Add("wfTrigger", Keywords.TriggerWorkflow);
      keywordsList.Add("Use Display Name For Custom Tables", Keywords.UseDisplayNameForCustomTables);
      keywordsList.Add("UseDisplayNameForCustomTables", Keywords.UseDisplayNameForCustomTables);
      keywordsList.Add("DisplayNameForCustomTables", Keywords.UseDisplayNameForCustomTables);
      keywordsList.Add("API Version", Keywords.APIVersion);
      keywordsList.Add("APIVersion", Keywords.APIVersion);
      keywordsList.Add("Client Id", Keywords.ClientId);
      keywordsList.Add("ClientId", Keywords.ClientId);
      keywordsList.Add("Client Secret", Keywords.ClientSecret);
      keywordsList.Add("ClientSecret", Keywords.ClientSecret);
      keywordsList.Add("Refresh Token", Keywords.RefreshToken);
      keywordsList.Add("RefreshToken", Keywords.RefreshToken);

      // The static fields are assigned only after both tables are complete.
      keywords = keywordsList;
      validKeywords = validKeywordsList;
    }

    /// <summary>
    /// Default value for APIVersion property. Used in Reset method and constructor.
    /// </summary>
    internal const ZohoAPIVersion DefauleAPIVersion = ZohoAPIVersion.v1;

    /// <summary>
    /// Passes null, which the main constructor treats as no text, so every setting stays at its
    /// default.
    /// </summary>
    public ZohoConnectionStringBuilder() : this(null) { }

    public ZohoConnectionStringBuilder(string connectionString)
      : base(validKeywords, keywords) {

      // Defaults are set before any parsing, so keywords absent from the text keep them. Reset
      // restores the same values and must stay in step with this list.
      domain = "crm.zoho.com";
      token = string.Empty;
      zohoTimeZone = string.Empty;
      triggerWorkflow = true;
      useDisplayNameForCustomTables = false;
      apiVersion = DefauleAPIVersion;
      clientId = string.Empty;
      clientSecret = string.Empty;
      refreshToken = string.Empty;

      // Null or empty text skips parsing. Anything else goes through the ConnectionString setter
      // of the base class.
      if (connectionString != null && connectionString != String.Empty)
        ConnectionString = connectionString;
    }

    /// <summary>
    /// Gets or sets the name of the ZOHO server to which to connect. 
    /// </summary>
    /// <remarks>
    /// Gets or sets the name of the ZOHO server to which to connect.
    /// </remarks>
    /// <exclude/>
    [DefaultValue("crm.zoho.com")]
    [DisplayName("Domain")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_Domain")]
    public string Domain {
      get { return domain;}
      // SetValue runs before the field is written, so if it throws, the field keeps its old value.
      // The other setters follow the same order.
      set { SetValue("Domain", value); domain = value;}
    }

    /// <exclude/>
    [DisplayName("Security Token")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_SecurityToken")]
    [PasswordPropertyText(true)]
    public string SecurityToken {
      get { return token;}
      // Recorded under the canonical "Security Token" even though parsing also accepts
      // "SecurityToken".
      set { SetValue("Security Token", value); token = value;}
    }

    /// <exclude/>
    [DisplayName("Zoho Time Zone")]
    [Category("Initialization")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_ZohoTimeZone")]
    public string ZohoTimeZone {
      get { return zohoTimeZone;}
      set { SetValue("Zoho Time Zone", value); zohoTimeZone = value;}
    }

    /// <exclude/>
    [DefaultValue(true)]
    [DisplayName("Trigger Workflow")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_TriggerWorkflow")]
    public bool TriggerWorkflow {
      get { return triggerWorkflow;}
      set { SetValue("Trigger Workflow", value); triggerWorkflow = value;}
    }

    /// <exclude/>
    [DefaultValue(false)]
    [DisplayName("Use Display Name For Custom Tables")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_UseDisplayNameForCustomTables")]
    public bool UseDisplayNameForCustomTables
    {
        get { return useDisplayNameForCustomTables; }
        set { SetValue("Use Display Name For Custom Tables", value); useDisplayNameForCustomTables = value; }
    }

    /// <exclude/>
    [DefaultValue(DefauleAPIVersion)]
    [DisplayName("API Version")]
    [Category("Behavior")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_APIVersion")]
    public ZohoAPIVersion APIVersion
    {
      get { return apiVersion;}
      // SetValue receives the enum's integer value, while the field keeps the enum itself.
      set { SetValue("API Version", (int)value); apiVersion = value;}
    }

    [DisplayName("Client Id")]
    [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_ClientId")]
    [PasswordPropertyText(true)]
    public string ClientId
    {
      get { return clientId; }
      set { SetValue("Client Id", value); clientId = value; }
    }

	  [DisplayName("Client Secret")]
	  [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_ClientSecret")]
    [PasswordPropertyText(true)]
    public string ClientSecret
    {
      get { return clientSecret; }
      set { SetValue("Client Secret", value); clientSecret = value; }
    }

	  [DisplayName("Refresh Token")]
	  [Category("Login")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("ZohoConnectionString_RefreshToken")]
    [PasswordPropertyText(true)]
    public string RefreshToken
    {
      get { return refreshToken; }
      set { SetValue("Refresh Token", value); refreshToken = value; }
    }

    /// <summary>
    /// With loginOnly set, two builders are equivalent when the domain and all four credential
    /// strings match by ordinal string equality, whatever their time zone, workflow or API version
    /// settings. Without loginOnly, the base comparison decides. A builder of any other type, or
    /// null, fails the as-cast and is never equivalent.
    /// </summary>
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      ZohoConnectionStringBuilder zohoBuilder = connectionStringBuilder as ZohoConnectionStringBuilder;
      if (zohoBuilder == null)
        return false;

      if (loginOnly)
        return Domain == zohoBuilder.Domain && SecurityToken == zohoBuilder.SecurityToken &&
          ClientId == zohoBuilder.ClientId && ClientSecret == zohoBuilder.ClientSecret &&
          RefreshToken == zohoBuilder.RefreshToken;
      else
        return base.EquivalentTo(connectionStringBuilder);
    }

    /// <summary>
    /// Returns the typed value for a Zoho position, boxed as a string, a bool or a ZohoAPIVersion.
    /// Callers that cast the result rely on these types.
    /// </summary>
    protected override object GetAt(int index) {
      switch(index) {
        case Keywords.Domain:
          return Domain;
        case Keywords.Token:
          return SecurityToken;
        case Keywords.ZohoTimeZone:
          return ZohoTimeZone;
        case Keywords.TriggerWorkflow:
          return TriggerWorkflow;
        case Keywords.UseDisplayNameForCustomTables:
          return UseDisplayNameForCustomTables;
        case Keywords.APIVersion:
          return APIVersion;
        case Keywords.ClientId:
            return ClientId;
        case Keywords.ClientSecret:
            return ClientSecret;
        case Keywords.RefreshToken:
            return RefreshToken;
        default:
          return base.GetAt(index);
      }
    }

    /// <summary>
    /// Converts the incoming object to the property's type and assigns it through the property, so
    /// the keyword text is recorded too. The keyword argument is only forwarded in the base branch.
    /// APIVersion goes through ConvertToAPIVersion, which throws on unrecognized text.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value) {
      switch(index) {
        case Keywords.Domain:
          Domain = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.Token:
          SecurityToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.ZohoTimeZone:
          ZohoTimeZone = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.TriggerWorkflow:
          TriggerWorkflow = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
          break;
        case Keywords.UseDisplayNameForCustomTables:
          UseDisplayNameForCustomTables = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
          break;
        case Keywords.APIVersion:
          APIVersion = ConvertToAPIVersion(value);
          break;
        case Keywords.ClientId:
          ClientId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.ClientSecret:
          ClientSecret = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.RefreshToken:
          RefreshToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    /// <summary>
    /// Restores one setting to the constructor's default by writing its field directly. Unlike
    /// SetAt, this path does not call SetValue.
    /// </summary>
    protected override void Reset(int index) {
      switch(index) {
        case Keywords.Domain:
          domain = "crm.zoho.com";
          break;
        case Keywords.Token:
          token = string.Empty;
          break;
        case Keywords.ZohoTimeZone:
          zohoTimeZone = string.Empty;
          break;
        case Keywords.TriggerWorkflow:
          triggerWorkflow = true;
          break;
        case Keywords.UseDisplayNameForCustomTables:
          useDisplayNameForCustomTables = false;
          break;
        case Keywords.APIVersion:
          apiVersion = DefauleAPIVersion;
          break;
        case Keywords.ClientId:
          clientId = string.Empty;
          break;
        case Keywords.ClientSecret:
          clientSecret = string.Empty;
          break;
        case Keywords.RefreshToken:
          refreshToken = string.Empty;
          break;
        default:
          base.Reset(index);
          break;
      }
    }

    #region Support functions

    /// <summary>
    /// Maps the two known versions to their short names. Any other value, such as an integer cast
    /// to the enum outside its members, throws ArgumentException.
    /// </summary>
    internal static string APIVersionToString(ZohoAPIVersion value) {
      switch (value) {
        case ZohoAPIVersion.v1:
          return "v1";
        case ZohoAPIVersion.v2:
          return "v2";
        default:
          throw new ArgumentException("Invalid APIVersion.");
      }
    }

    /// <summary>
    /// An enum value is returned unchanged. Anything else is converted to text and lowercased with
    /// the invariant culture. For example, "V2.0" becomes "v2.0" and maps to v2, while "3" or
    /// "v1.5" throw ArgumentException.
    /// </summary>
    internal static ZohoAPIVersion ConvertToAPIVersion(object value) {
      if (value is ZohoAPIVersion)
        return (ZohoAPIVersion)value;

      switch (Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value).ToLowerInvariant()) {
        case "1.0":
        case "1":
        case "v1.0":
        case "v1":
        case "ver1.0":
        case "ver1":
          return ZohoAPIVersion.v1;
        case "2.0":
        case "2":
        case "v2.0":
        case "v2":
        case "ver2.0":
        case "ver2":
          return ZohoAPIVersion.v2;
        default:
          throw new ArgumentException("Invalid APIVersion.");
      }
    }

    #endregion
  }
}
