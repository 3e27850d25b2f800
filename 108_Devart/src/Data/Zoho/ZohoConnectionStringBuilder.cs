/*
 * Maps Zoho connection-string keywords to typed properties on top of the shared connection string
 * builder. A static hashtable maps each accepted spelling to a keyword index, and an array gives
 * the canonical name for each index. The base class parses text through these tables and calls
 * SetAt, GetAt and Reset by index. Each property keeps its value in a typed field and mirrors it
 * into the base store under its canonical name. ConvertToAPIVersion and APIVersionToString
 * translate between the version enum and its text forms.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using Devart.Common;
using System.Data.Common;

namespace Devart.Data.Zoho
{
  // This class provides methods and properties to parse and manipulate Zoho
  // connection strings.
  internal class ZohoConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    /// <summary>
    /// Indices of the Zoho-specific keywords. Each is used both as a position in validKeywords and
    /// as a hashtable value, so each must be distinct and fit within the array's 27 slots.
    /// </summary>
    private static class Keywords
    {
      public const int Domain = 18;
      public const int Token = 19;
      public const int ZohoTimeZone = 20;
      public const int TriggerWorkflow = 21;
      public const int UseDisplayNameForCustomTables = 22;
      public const int APIVersion = 23;
      public const int ClientId = 24;
      public const int ClientSecret = 25;
      public const int RefreshToken = 26;
    }

    /// <summary>
    /// Canonical keyword name for each index; this is the name written back into the connection
    /// string.
    /// </summary>
    private static readonly string[] validKeywords;
    /// <summary>
    /// Maps every accepted spelling of a keyword to its index, and several spellings can share one
    /// index.
    /// </summary>
    private static readonly Hashtable keywords;

    static ZohoConnectionStringBuilder()
    {
      // The 27 slots cover indices 0 to 26. This class fills only 18 to 26, the last being
      // RefreshToken, so a new keyword needs a larger array.
      string[] tmpValidKeywords = new string[27];
      Hashtable tmpKeywords = KeywordHashtable.Create(true);

      // add the common keywords to the dictionary
      SqlShimConnectionStringBuilder.AddCommonKeywords(tmpValidKeywords, tmpKeywords);

      // initialize entries in up values must be kept in sync with the Keywords enum
      tmpValidKeywords[Keywords.Domain] = "Domain";
      // The property is named SecurityToken, but its canonical keyword is "Security Token".
      tmpValidKeywords[Keywords.Token] = "Security Token";
      tmpValidKeywords[Keywords.ZohoTimeZone] = "Zoho Time Zone";
      tmpValidKeywords[Keywords.TriggerWorkflow] = "Trigger Workflow";
      tmpValidKeywords[Keywords.UseDisplayNameForCustomTables] = "Use Display Name For Custom Tables";
      tmpValidKeywords[Keywords.APIVersion] = "API Version";
      tmpValidKeywords[Keywords.ClientId] = "Client Id";
      tmpValidKeywords[Keywords.ClientSecret] = "Client Secret";
      tmpValidKeywords[Keywords.RefreshToken] = "Refresh Token";

      // initialize entries in up keywords values must be kept in sync with the Keywords enum
      tmpKeywords.Add("Domain", Keywords.Domain);
      // "Security Token" and "SecurityToken" both resolve to index 19, so either spelling sets
      // SecurityToken. Adding a spelling that is already present makes Hashtable.Add throw, which
      // fails the static constructor and leaves the type unusable.
      tmpKeywords.Add("Security Token", Keywords.Token);
      tmpKeywords.Add("SecurityToken", Keywords.Token);
      tmpKeywords.Add("ZohoTimeZone", Keywords.ZohoTimeZone);
      tmpKeywords.Add("Zoho TimeZone", Keywords.ZohoTimeZone);
      tmpKeywords.Add("Zoho Time Zone", Keywords.ZohoTimeZone);
      tmpKeywords.Add("Trigger Workflow", Keywords.TriggerWorkflow);
      tmpKeywords.Add("TriggerWorkflow", Keywords.TriggerWorkflow);
      // "wfTrigger" is a short alias for Trigger Workflow.
      tmpKeywords.Add("wfTrigger", Keywords.TriggerWorkflow);
      tmpKeywords.Add("Use Display Name For Custom Tables", Keywords.UseDisplayNameForCustomTables);
      tmpKeywords.Add("UseDisplayNameForCustomTables", Keywords.UseDisplayNameForCustomTables);
      tmpKeywords.Add("DisplayNameForCustomTables", Keywords.UseDisplayNameForCustomTables);
      tmpKeywords.Add("API Version", Keywords.APIVersion);
      tmpKeywords.Add("APIVersion", Keywords.APIVersion);
      tmpKeywords.Add("Client Id", Keywords.ClientId);
      tmpKeywords.Add("ClientId", Keywords.ClientId);
      tmpKeywords.Add("Client Secret", Keywords.ClientSecret);
      tmpKeywords.Add("ClientSecret", Keywords.ClientSecret);
      tmpKeywords.Add("Refresh Token", Keywords.RefreshToken);
      tmpKeywords.Add("RefreshToken", Keywords.RefreshToken);

      // The static fields are assigned only after both tables are fully built.
      keywords = tmpKeywords;
      validKeywords = tmpValidKeywords;
    }

    /// <summary>
    /// Same value as the apiVersion field default and the DefaultValue attribute on APIVersion.
    /// </summary>
    internal const ZohoAPIVersion DefauleAPIVersion = ZohoAPIVersion.v1;

    // keep data in class so no boxing/deboxing occurs (an enum requires boxing)
    private string domain = "crm.zoho.com";
    /// <summary>
    /// These defaults, along with the domain default above, are what Reset restores for each index,
    /// so both places must be kept in step.
    /// </summary>
    private string token = "";
    private string zohoTimeZone = "";
    private bool triggerWorkflow = true;
    private bool useDisplayNameForCustomTables = false;
    private ZohoAPIVersion apiVersion = ZohoAPIVersion.v1;
    private string clientId = "";
    private string clientSecret = "";
    private string refreshToken = "";

    // constructors
    public ZohoConnectionStringBuilder()
      : this((string)null)
    {
    }

    public ZohoConnectionStringBuilder(string connectionString) : base(validKeywords, keywords)
    {
      // A null or empty string skips parsing, which leaves every property at its field default.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }

    #region Properties

    [Devart.Common.Category("ZohoConnectionString_Domain")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Login")]
    [DefaultValue("crm.zoho.com")]
    [DisplayName("Domain")]
    public String Domain
    {
      get { return domain; }
      set 
      { 
        // The base store is updated before the field, so if SetValue throws, the field keeps its
        // old value.
        base.SetValue("Domain", value); 
        domain = value;
      }
    }

    [Devart.Common.Category("ZohoConnectionString_SecurityToken")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Login")]
    [DisplayName("Security Token")]
    [PasswordPropertyText(true)]
    public String SecurityToken
    {
      get { return token; }
      set 
      {
        // Written under the canonical name "Security Token", which matches validKeywords[19].
        base.SetValue("Security Token", value);
        token = value;
      }
    }

    [Devart.Common.Category("ZohoConnectionString_ZohoTimeZone")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Initialization")]
    [DisplayName("Zoho Time Zone")]
    public String ZohoTimeZone
    {
      get { return zohoTimeZone; }
      set 
      {
        base.SetValue("Zoho Time Zone", value);
        zohoTimeZone = value;
      }
    }

    [Devart.Common.Category("ZohoConnectionString_TriggerWorkflow")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Behavior")]
    [DisplayName("Trigger Workflow")]
    [DefaultValue(true)]
    public bool TriggerWorkflow
    {
      get { return triggerWorkflow; }
      set 
      {
        base.SetValue("Trigger Workflow", value);
        triggerWorkflow = value;
      }
    }

    [Devart.Common.Category("ZohoConnectionString_UseDisplayNameForCustomTables")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Behavior")]
    [DisplayName("Use Display Name For Custom Tables")]
    [DefaultValue(false)]
    public bool UseDisplayNameForCustomTables
    {
      get { return useDisplayNameForCustomTables; }
      set 
      {
        base.SetValue("Use Display Name For Custom Tables", value);
        useDisplayNameForCustomTables = value;
      }
    }

    [Devart.Common.Category("ZohoConnectionString_APIVersion")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Behavior")]
    [DisplayName("API Version")]
    [DefaultValue(ZohoAPIVersion.v1)]
    public ZohoAPIVersion APIVersion
    {
      get { return apiVersion; }
      set 
      { 
        // The base store holds the enum as its integer value, while GetAt still returns the enum.
        // When the string is parsed again, SetAt passes that value to ConvertToAPIVersion.
        base.SetValue("API Version", (int)value); 
        apiVersion = value;
      }
    }

    [Devart.Common.Category("ZohoConnectionString_ClientId")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Login")]
    [DisplayName("Client Id")]
    [PasswordPropertyText(true)]
    public String ClientId
    {
      get { return clientId; }
      set 
      {
        base.SetValue("Client Id", value);
        clientId = value;
      }
    }

    [Devart.Common.Category("ZohoConnectionString_ClientSecret")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Login")]
    [DisplayName("Client Secret")]
    [PasswordPropertyText(true)]
    public String ClientSecret
    {
      get { return clientSecret; }
      set 
      {
        base.SetValue("Client Secret", value);
        clientSecret = value;
      }
    }

    [Devart.Common.Category("ZohoConnectionString_RefreshToken")]
    [RefreshProperties(RefreshProperties.All)]
    [System.ComponentModel.Category("Login")]
    [DisplayName("Refresh Token")]
    [PasswordPropertyText(true)]
    public String RefreshToken
    {
      get { return refreshToken; }
      set 
      {
        base.SetValue("Refresh Token", value);
        refreshToken = value;
      }
    }

    #endregion 

    #region Equivalence

    /// <summary>
    /// Returns false for any builder that is not a Zoho builder.
    /// </summary>
    public override bool EquivalentTo(DevartConnectionStringBuilder connectionStringBuilder, bool loginOnly)
    {
      ZohoConnectionStringBuilder csb = connectionStringBuilder as ZohoConnectionStringBuilder;
      if (csb == null)
        return false;

      // With loginOnly, only Domain, SecurityToken, ClientId, ClientSecret and RefreshToken are
      // compared, using ordinal string equality. Time zone, workflow, display-name and API version
      // settings are ignored.
      if (loginOnly)
        return Domain == csb.Domain && SecurityToken == csb.SecurityToken && ClientId == csb.ClientId && ClientSecret == csb.ClientSecret && RefreshToken == csb.RefreshToken;
      
      // Without loginOnly, the comparison is left entirely to the base class.
      return base.EquivalentTo(connectionStringBuilder);
    }

    #endregion

    /// <summary>
    /// Returns the typed property value for a Zoho index; the base class answers for any other
    /// index.
    /// </summary>
    protected override object GetAt(int index)
    {
      switch (index)
      {
        case ZohoConnectionStringBuilder.Keywords.Domain:
          return Domain;
        case ZohoConnectionStringBuilder.Keywords.Token:
          return SecurityToken;
        case ZohoConnectionStringBuilder.Keywords.ZohoTimeZone:
          return ZohoTimeZone;
        case ZohoConnectionStringBuilder.Keywords.TriggerWorkflow:
          return TriggerWorkflow;
        case ZohoConnectionStringBuilder.Keywords.UseDisplayNameForCustomTables:
          return UseDisplayNameForCustomTables;
        case ZohoConnectionStringBuilder.Keywords.APIVersion:
          return APIVersion;
        case ZohoConnectionStringBuilder.Keywords.ClientId:
          return ClientId;
        case ZohoConnectionStringBuilder.Keywords.ClientSecret:
          return ClientSecret;
        case ZohoConnectionStringBuilder.Keywords.RefreshToken:
          return RefreshToken;
        default:
          return base.GetAt(index);
      }
    }

    /// <summary>
    /// Called by the base with an index resolved from the keywords table. Each value is converted
    /// to the property's type and goes through the property setter, so the base store is updated as
    /// well.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case ZohoConnectionStringBuilder.Keywords.Domain:
          Domain = ConvertHelper.ToStringValue(value);
          break;
        case ZohoConnectionStringBuilder.Keywords.Token:
          SecurityToken = ConvertHelper.ToStringValue(value);
          break;
        case ZohoConnectionStringBuilder.Keywords.ZohoTimeZone:
          ZohoTimeZone = ConvertHelper.ToStringValue(value);
          break;
        case ZohoConnectionStringBuilder.Keywords.TriggerWorkflow:
          TriggerWorkflow = ConvertHelper.ToBooleanValue(value);
          break;
        case ZohoConnectionStringBuilder.Keywords.UseDisplayNameForCustomTables:
          UseDisplayNameForCustomTables = ConvertHelper.ToBooleanValue(value);
          break;
        case ZohoConnectionStringBuilder.Keywords.APIVersion:
          // A text value such as "Ver2.0" is lowercased to "ver2.0" and becomes v2; unknown text
          // throws ArgumentException.
          APIVersion = ConvertToAPIVersion(value);
          break;
        case ZohoConnectionStringBuilder.Keywords.ClientId:
          ClientId = ConvertHelper.ToStringValue(value);
          break;
        case ZohoConnectionStringBuilder.Keywords.ClientSecret:
          ClientSecret = ConvertHelper.ToStringValue(value);
          break;
        case ZohoConnectionStringBuilder.Keywords.RefreshToken:
          RefreshToken = ConvertHelper.ToStringValue(value);
          break;
        default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    /// <summary>
    /// Restores only the backing field to its default; unlike the setters, it does not call
    /// SetValue.
    /// </summary>
    protected override void Reset(int index)
    {
      switch (index)
      {
        case ZohoConnectionStringBuilder.Keywords.Domain:
          domain = "crm.zoho.com";
          break;
        case ZohoConnectionStringBuilder.Keywords.Token:
          token = "";
          break;
        case ZohoConnectionStringBuilder.Keywords.ZohoTimeZone:
          zohoTimeZone = "";
          break;
        case ZohoConnectionStringBuilder.Keywords.TriggerWorkflow:
          triggerWorkflow = true;
          break;
        case ZohoConnectionStringBuilder.Keywords.UseDisplayNameForCustomTables:
          useDisplayNameForCustomTables = false;
          break;
        case ZohoConnectionStringBuilder.Keywords.APIVersion:
          apiVersion = ZohoAPIVersion.v1;
          break;
        case ZohoConnectionStringBuilder.Keywords.ClientId:
          clientId = "";
          break;
        case ZohoConnectionStringBuilder.Keywords.ClientSecret:
          clientSecret = "";
          break;
        case ZohoConnectionStringBuilder.Keywords.RefreshToken:
          refreshToken = "";
          break;
        default:
          base.Reset(index);
          break;
      }
    }

    /// <summary>
    /// Reverse of ConvertToAPIVersion for the two defined versions; any other enum value throws
    /// ArgumentException.
    /// </summary>
    internal static string APIVersionToString(ZohoAPIVersion value)
    {
      switch (value)
      {
        case ZohoAPIVersion.v1:
          return "v1";
        case ZohoAPIVersion.v2:
          return "v2";
        default:
          throw new ArgumentException("Invalid APIVersion.");
      }
    }

    internal static ZohoAPIVersion ConvertToAPIVersion(object value)
    {
      // An enum value is returned directly, without any text conversion.
      if (value is ZohoAPIVersion)
        return (ZohoAPIVersion)value;

      // Other input is turned into text and lowercased, so "V1" and "v1" reach the same case.
      switch (ConvertHelper.ToStringValue(value).ToLowerInvariant())
      {
        case "1":
        case "1.0":
        case "v1":
        case "v1.0":
        case "ver1":
        case "ver1.0":
          return ZohoAPIVersion.v1;
        case "2":
        case "2.0":
        case "v2":
        case "v2.0":
        case "ver2":
        case "ver2.0":
          return ZohoAPIVersion.v2;
        default:
          throw new ArgumentException("Invalid APIVersion.");
      }
    }
  }
}
