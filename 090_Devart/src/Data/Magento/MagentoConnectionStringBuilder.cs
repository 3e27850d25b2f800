/*
 * Parses and builds connection strings for the service, adding five login and behavior keys to the
 * common set. The static constructor fills a 23-slot keyword array and an alias table once per
 * process, and both are handed to the base. The index-based GetAt, SetAt and Reset route indices
 * 18 to 22 to typed fields and every other index to the base. Property setters push the value into
 * the base with SetValue and then update the backing field, so the two stay in step.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1319183;

namespace Devart.Data.Magento
{
  internal class MagentoConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    #region Keywords

    /// <summary>
    /// Indices into the keyword array; each must stay below its length of 23, and reusing an index
    /// filled by AddCommonKeywords would overwrite that common keyword's name.
    /// </summary>
    private static class Keywords
    {
      public const int User = 18;
      public const int Password = 19;
      public const int APIKey = 20;
      public const int Domain = 21;
      public const int ServiceVersion = 22;
    }
    #endregion Keywords

    #region Constants
    internal const MagentoServiceVersion DefaultServiceVersion = MagentoServiceVersion.Ver1;
    #endregion Constants

    #region Fields
    static readonly string[] validKeywords;
    static readonly Hashtable keywords;

    string user;
    string password;
    string apiKey;
    string domain;
    MagentoServiceVersion serviceVersion;
    #endregion Fields

    static MagentoConnectionStringBuilder()
    {
      // A length of 23 makes 22, the ServiceVersion index, the highest usable slot.
      string[] keywordTmp = new string[23];
      Hashtable hashTmp = ConnectionHelper.a(true);

      SqlShimConnectionStringBuilder.AddCommonKeywords(keywordTmp, hashTmp);

      keywordTmp[Keywords.User] = "User";
      keywordTmp[Keywords.Password] = "Password";
      keywordTmp[Keywords.APIKey] = "API Key";
      keywordTmp[Keywords.Domain] = "Domain";
      keywordTmp[Keywords.ServiceVersion] = "Service Version";

      // Several spellings map to one index: "User Name" and "UserName" both resolve to 18.
      // Hashtable.Add throws on a key already present, which would fail the static constructor and
      // leave the type unusable.
      hashTmp.Add("User", Keywords.User);
      hashTmp.Add("UserName", Keywords.User);
      hashTmp.Add("User Name", Keywords.User);
      hashTmp.Add("Password", Keywords.Password);
      hashTmp.Add("Pwd", Keywords.Password);
      hashTmp.Add("APIKey", Keywords.APIKey);
      hashTmp.Add("API Key", Keywords.APIKey);
      hashTmp.Add("Domain", Keywords.Domain);
      hashTmp.Add("DomainName", Keywords.Domain);
      hashTmp.Add("Domain Name", Keywords.Domain);
      hashTmp.Add("ServiceVersion", Keywords.ServiceVersion);
      hashTmp.Add("Service Version", Keywords.ServiceVersion);
      hashTmp.Add("Version", Keywords.ServiceVersion);

      keywords = hashTmp;
      validKeywords = keywordTmp;
    }

    public MagentoConnectionStringBuilder()
      : this(null)
    {
    }

    public MagentoConnectionStringBuilder(string connectionString)
      : base(validKeywords, keywords)
    {
      // Initialize MagentoConnectionStringBuilder fields
      user = "";
      password = "";
      apiKey = "";
      domain = "";
      // Defaults are set before parsing, so a null or empty string leaves every text field empty
      // and the version at Ver1.
      serviceVersion = DefaultServiceVersion;

      // parse connection string
      if (connectionString != null && connectionString != "")
        this.ConnectionString = connectionString;
    }
    [Category("Login")]
    [DisplayName("Domain")]
    [ResDescription("MagentoConnectionString_Domain")]
    [RefreshProperties(RefreshProperties.All)]
    public string Domain
    {
      get { return domain; }
      set
      {
        SetValue("Domain", value);
        domain = value;
      }
    }

    [DisplayName("User")]
    [RefreshProperties(RefreshProperties.All)]
    [ResDescription("MagentoConnectionString_User")]
    [Category("Login")]
    public string User
    {
      get { return user; }
      set
      {
        SetValue("User", value);
        user = value;
      }
    }

    [PasswordPropertyText(true)]
    [DisplayName("Password")]
    [Category("Login")]
    [ResDescription("MagentoConnectionString_Password")]
    [RefreshProperties(RefreshProperties.All)]
    public string Password
    {
      get { return password; }
      set
      {
        SetValue("Password", value);
        password = value;
      }
    }
    [DisplayName("API Key")]
    [PasswordPropertyText(true)]
    [Category("Login")]
    [ResDescription("MagentoConnectionString_APIKey")]
    [RefreshProperties(RefreshProperties.All)]
    public string APIKey
    {
        get { return apiKey; }
        set
        {
            SetValue("API Key", value);
            apiKey = value;
        }
    }
    [DisplayName("Service Version")]
    [ResDescription("MagentoConnectionString_ServiceVersion")]
    [Category("Behavior")]
    [DefaultValue(DefaultServiceVersion)]
	[RefreshProperties(RefreshProperties.All)]
    public MagentoServiceVersion ServiceVersion
    {
        get { return serviceVersion; }
        set
        {
            // The enum is passed to SetValue as its integer value, while the field keeps the typed
            // enum.
            SetValue("Service Version", (int)value);
            serviceVersion = value;
        }
    }
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      // Any other builder type, and null, is never equivalent.
      MagentoConnectionStringBuilder magentoConnectionString = connectionStringBuilder as MagentoConnectionStringBuilder;
      if (magentoConnectionString == null)
        return false;
      if (loginOnly)
      {
        // With loginOnly, only these five fields are compared: API key, password and version by
        // exact equality, and user and domain through ConnectionHelper.c with true; all other keys
        // are ignored.
        return APIKey==magentoConnectionString.APIKey && Password == magentoConnectionString.Password && ServiceVersion==magentoConnectionString.ServiceVersion && ConnectionHelper.c(User, magentoConnectionString.User, true) && ConnectionHelper.c(Domain, magentoConnectionString.Domain, true);
      }
      else
        return base.EquivalentTo(connectionStringBuilder);
    }

    protected override object GetAt(int index)
    {
      switch (index)
      {
        case Keywords.User:
          return User;
        case Keywords.Password:
          return Password;
        case Keywords.APIKey:
          return APIKey;
        case Keywords.Domain:
          return Domain;
        case Keywords.ServiceVersion:
          return ServiceVersion;
        default:
          return base.GetAt(index);
      }
    }

    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.User:
          // Text keys go through ValueConverter.ToText, so a non-string value is converted before
          // it reaches the property setter and SetValue.
          User = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.Password:
          Password = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.APIKey:
          APIKey = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.Domain:
          Domain = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.ServiceVersion:
          // Version values are parsed by ConvertToMagentoServiceVersion, which throws
          // ArgumentException on unknown text.
          ServiceVersion = ConvertToMagentoServiceVersion(value);
          break;
        default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    protected override void Reset(int index)
    {
      switch (index)
      {
        case Keywords.User:
          // Text keys are cleared by assigning the field directly, while ServiceVersion goes
          // through its property setter and so also calls SetValue.
          user = "";
          break;
        case Keywords.Password:
          password = "";
          break;
        case Keywords.APIKey:
          apiKey = "";
          break;
        case Keywords.Domain:
          domain = "";
          break;
        case Keywords.ServiceVersion:
          ServiceVersion = DefaultServiceVersion;
          break;
        default:
          base.Reset(index);
          break;
      }
    }
    /// <summary>
    /// Accepts only the two defined members; any other integer cast to the enum throws
    /// ArgumentException.
    /// </summary>
    internal static string MagentoServiceVersionToString(MagentoServiceVersion value)
    {
      switch (value)
      {
        case MagentoServiceVersion.Ver1:
          return "Ver1";
        case MagentoServiceVersion.Ver2:
          return "Ver2";
        default:
          throw new ArgumentException("Invalid ServiceVersion.");
      }
    }

    internal static MagentoServiceVersion ConvertToMagentoServiceVersion(object value)
    {
      if (value is MagentoServiceVersion)
        return (MagentoServiceVersion)value;

      // An enum value was already returned unchanged above; anything else is turned into text and
      // matched case-insensitively, so "V2.0" becomes "v2.0" and yields Ver2.
      string s = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);

      switch (s.ToLowerInvariant())
      {
        // Empty text selects Ver1, the same value as the default.
        case "":
        case "1":
        case "1.0":
        case "v1":
        case "v1.0":
        case "ver1":
        case "ver1.0":
          return MagentoServiceVersion.Ver1;
        case "2":
        case "2.0":
        case "v2":
        case "v2.0":
        case "ver2":
        case "ver2.0":
            return MagentoServiceVersion.Ver2;
        default:
          // Any other text, such as "3", throws ArgumentException.
          throw new ArgumentException("Invalid APIVersion.");
      }
    }
  }
}
