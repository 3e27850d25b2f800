/*
 * Parses a connection string for the Magento provider into read-only values for domain, user,
 * password, API key and service version. A static keyword table maps each accepted spelling to one
 * canonical key, so "pwd" and "password" both end up under "password". The parsing constructor
 * reads those canonical keys once and falls back to an empty string or Ver1 when a key is absent.
 * The copy constructor backs both Clone and the password-hiding path of ToSafeString, so the
 * original instance is never changed.
 */
using System;
using System.Collections;
using Devart.Common;

namespace Devart.Data.Magento
{
  internal sealed class MagentoConnectionSettings : ConnectionOptions
  {
    static readonly Hashtable keys;

    #region Fields
    string userName = "";
    string userPassword = "";
    string apiKey = "";
    string domain = "";
    MagentoServiceVersion version = MagentoServiceVersion.Ver1;
    #endregion Fields

    #region Constructors
    /// <summary>
    /// Runs once per type: the alias table is shared by every instance and has to be complete
    /// before any connection string is parsed.
    /// </summary>
    static MagentoConnectionSettings()
    {
      keys = ConnectionHelper.a(true);
      RegisterKeywords(keys);

      // Keys on the left are the spellings users may write, and values are the canonical names the
      // constructor looks up; several aliases map to the same canonical name.
      keys.Add("domain", "domain");
      keys.Add("domainname", "domain");
      keys.Add("domain name", "domain");
      keys.Add("user", "user");
      keys.Add("user name", "user");
      keys.Add("username", "user");
      keys.Add("apikey", "api key");
      keys.Add("api key", "api key");
      keys.Add("password", "password");
      keys.Add("pwd", "password");
      keys.Add("Service Version", "service version");
      keys.Add("ServiceVersion", "service version");
      keys.Add("Version", "service version");
    }

    public MagentoConnectionSettings(String connectionString)
      : base(connectionString, keys)
    {
      // Every string setting defaults to empty rather than null, which lets Equals and GetHashCode
      // call string methods on them without null checks.
      domain = eik("domain", string.Empty);
      userName = eik("user", string.Empty);
      apiKey = eik("api key", string.Empty);
      userPassword = eik("password", string.Empty);
      version = ParseServiceVersionValue("Service Version", MagentoServiceVersion.Ver1);
    }
    #endregion

    #region ICloneable implementation

    /// <summary>
    /// Copies the parsed values directly instead of parsing the connection string again.
    /// </summary>
    public MagentoConnectionSettings(MagentoConnectionSettings original)
      : base(original)
    {
      userName = original.userName;
      apiKey = original.apiKey;
      domain = original.domain;
      userPassword = original.userPassword;
      version = original.version;
    }

    public override object Clone()
    {
      return new MagentoConnectionSettings(this);
    }
    #endregion

    #region Properties
    public string User
    {
      get { return userName; }
    }

    public string Password
    {
      get { return userPassword; }
    }

    public string ApiKey
    {
      get { return apiKey; }
    }

    public string Domain
    {
      get { return domain; }
    }

    public MagentoServiceVersion ServiceVersion
    {
      get { return version; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// When hiding is requested, the edits are made on a copy so this instance keeps its
    /// credentials; otherwise the base string is returned unchanged.
    /// </summary>
    public override string ToSafeString(bool hidePassword)
    {
      if (hidePassword && !ao())
      {
        MagentoConnectionSettings clonedBuilder = new MagentoConnectionSettings(this);
        clonedBuilder.c("Password");
        clonedBuilder.c("password");
        return clonedBuilder.c("api key");
      }
      else
        return base.ToString();
    }

    #endregion

    #region Equals and GetHashCode implementation
    /// <summary>
    /// Two settings are equal only if the other object is also MagentoConnectionSettings, the base
    /// comparison succeeds, and all five Magento values match exactly (ordinal, case-sensitive
    /// string comparison).
    /// </summary>
    public override bool Equals(object obj)
    {
      MagentoConnectionSettings other = obj as MagentoConnectionSettings;
      if (other == null)
        return false;
      return base.Equals(obj) && userName == other.userName
             && userPassword == other.userPassword && version == other.version
             && domain == other.domain && apiKey == other.apiKey;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode() | userName.GetHashCode() | userPassword.GetHashCode()
             | version.GetHashCode() | domain.GetHashCode() | apiKey.GetHashCode();
    }
    #endregion

    #region MagentoServiceVersion supporting methods

    /// <summary>
    /// The default is turned into its string form so the keyword lookup receives a string default,
    /// and the result is converted back; for example, a missing "Service Version" key yields the
    /// string form of Ver1, which converts back to Ver1.
    /// </summary>
    MagentoServiceVersion ParseServiceVersionValue(string keyWord, MagentoServiceVersion defaultValue)
    {
      return MagentoConnectionStringBuilder.ConvertToMagentoServiceVersion(eik(keyWord,
        MagentoConnectionStringBuilder.MagentoServiceVersionToString(defaultValue)));
    }

    #endregion
  }
}
