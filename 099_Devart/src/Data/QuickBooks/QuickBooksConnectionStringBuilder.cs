/*
 * Extends the shared connection-string builder with six QuickBooks keywords held at slots 18 to
 * 23. The static constructor fills the display-name array and a keyword-to-index hashtable that
 * accepts both spaced and unspaced spellings. The base then routes reads, writes and resets by
 * index to GetAt, SetAt and Reset. Each typed property writes through SetValue and also keeps its
 * own field, so the two stay in step. EquivalentTo can compare only the login values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Devart.Common;
using Devart.SSIS.Attributes;
using Devart.Common.Devart.Data.SqlShim1296743;

namespace Devart.Data.QuickBooks
{
  internal class QuickBooksConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    /// <summary>
    /// These indices must match the array slots and hashtable values set in the static constructor,
    /// or GetAt, SetAt and Reset would route a keyword to the wrong field.
    /// </summary>
    private static class Keywords
    {
      public const int CompanyId = 18;
      public const int AccessToken = 19;
      public const int AccessTokenSecret = 20;
      public const int ConsumerKey = 21;
      public const int ConsumerSecret = 22;
      public const int Sandbox = 23;
    }
    private static readonly string[] validKeywords;
    private static readonly Hashtable keywords;
    private String companyId;
    private String accessToken;
    private String accessTokenSecret;
    private String consumerKey;
    private String consumerSecret;
    private bool sandbox;

    static QuickBooksConnectionStringBuilder()
    {
      // The size 24 is the highest keyword index, 23, plus one, so adding a keyword means growing
      // this array.
      string[] tmpValidKeywords = new string[24];
      Hashtable hash = CommonHelpers.CreateHashtable(true);
      AddCommonKeywords(tmpValidKeywords, hash);
      tmpValidKeywords[18] = "Company Id";
      tmpValidKeywords[19] = "Access Token";
      tmpValidKeywords[20] = "Access Token Secret";
      tmpValidKeywords[21] = "Consumer Key";
      tmpValidKeywords[22] = "Consumer Secret";
      tmpValidKeywords[23] = "Sandbox";
      // Both spellings map to the same index, so "CompanyId=x" and "Company Id=x" set the same
      // property. Hashtable.Add throws on a duplicate key, so each spelling may be added only
      // once, including against the common keywords.
      hash.Add("Company Id", 18);
      hash.Add("CompanyId", 18);
      hash.Add("Access Token", 19);
      hash.Add("AccessToken", 19);
      hash.Add("Access Token Secret", 20);
      hash.Add("AccessTokenSecret", 20);
      hash.Add("Consumer Key", 21);
      hash.Add("ConsumerKey", 21);
      hash.Add("Consumer Secret", 22);
      hash.Add("ConsumerSecret", 22);
      hash.Add("Sandbox", 23);
      keywords = hash;
      validKeywords = tmpValidKeywords;
    }

    public QuickBooksConnectionStringBuilder() : this(null)
    {
    }

    public QuickBooksConnectionStringBuilder(string connectionString) : base(validKeywords, keywords)
    {
      // Fields start as empty strings, not null. Reset restores this value, and the connection
      // manager compares against string.Empty.
      companyId = "";
      accessToken = "";
      accessTokenSecret = "";
      consumerKey = "";
      consumerSecret = "";
      sandbox = false;
      // Only a non-empty string is assigned, so the defaults above stand when none is given.
      if (null != connectionString && connectionString != "")
      {
        ConnectionString = connectionString;
      }
    }

    #region Properties
    [
      ResDescription("QuickBooksConnectionString_CompanyId"),
      DisplayName("Company Id"),
      Category("Login"),
      RefreshProperties(RefreshProperties.All)
    ]
    public String CompanyId
    {
      get { return companyId; }
      set
      {
        // The base store is written first; if SetValue throws, the field keeps its old value.
        SetValue("Company Id", value);
        companyId = value;
      }
    }
    [
      ResDescription("QuickBooksConnectionString_AccessToken"),
      DisplayName("Access Token"),
      Category("Login"),
      RefreshProperties(RefreshProperties.All),
      PasswordPropertyText(true)
    ]
    public String AccessToken
    {
      get { return accessToken; }
      set
      {
        SetValue("Access Token", value);
        accessToken = value;
      }
    }

    [
      ResDescription("QuickBooksConnectionString_AccessTokenSecret"),
      DisplayName("Access Token Secret"),
      Category("Login"),
      RefreshProperties(RefreshProperties.All),
      PasswordPropertyText(true)
    ]
    public String AccessTokenSecret
    {
      get { return accessTokenSecret; }
      set
      {
        SetValue("Access Token Secret", value);
        accessTokenSecret = value;
      }
    }

    [
      ResDescription("QuickBooksConnectionString_ConsumerKey"),
      DisplayName("Consumer Key"),
      Category("Login"),
      RefreshProperties(RefreshProperties.All),
      PasswordPropertyText(true)
    ]
    public String ConsumerKey
    {
      get { return consumerKey; }
      set
      {
        SetValue("Consumer Key", value);
        consumerKey = value;
      }
    }

    [
      ResDescription("QuickBooksConnectionString_ConsumerSecret"),
      DisplayName("Consumer Secret"),
      Category("Login"),
      RefreshProperties(RefreshProperties.All),
      PasswordPropertyText(true)
    ]
    public String ConsumerSecret
    {
      get { return consumerSecret; }
      set
      {
        SetValue("Consumer Secret", value);
        consumerSecret = value;
      }
    }

    [
      ResDescription("QuickBooksConnectionString_Sandbox"),
      DisplayName("Sandbox"),
      Category("Login"),
      DefaultValue(false),
      RefreshProperties(RefreshProperties.All)
    ]
    public bool Sandbox
    {
      get { return sandbox; }
      set
      {
        // Stored as a bool; SetAt converts incoming values with ValueConverter.ToBool.
        SetValue("Sandbox", value);
        sandbox = value;
      }
    }
    #endregion

    #region EquivalentTo
    public override bool EquivalentTo(ConnectionStringBuilderBase connectionStringBuilder, bool loginOnly)
    {
      QuickBooksConnectionStringBuilder builder = connectionStringBuilder as QuickBooksConnectionStringBuilder;
      // Any builder of another type is never equivalent.
      if (builder == null)
        return false;

      if (loginOnly)
      {
        // With loginOnly, the company id is compared with ordinal ==, the four secrets through
        // StringEquals with a true flag, and Sandbox must match; all other keywords are ignored.
        return (this.CompanyId == builder.CompanyId) &&
          CommonHelpers.StringEquals(this.AccessToken, builder.AccessToken, true) &&
          CommonHelpers.StringEquals(this.AccessTokenSecret, builder.AccessTokenSecret, true) &&
          CommonHelpers.StringEquals(this.ConsumerKey, builder.ConsumerKey, true) &&
          CommonHelpers.StringEquals(this.ConsumerSecret, builder.ConsumerSecret, true) &&
          (this.Sandbox == builder.Sandbox);
      }

      // Without loginOnly, the comparison is left to the base method.
      return base.EquivalentTo(connectionStringBuilder);
    }
    #endregion

    #region Get/Set/Reset
    /// <summary>
    /// Maps an index to its typed property; any index outside 18 to 23 goes to the base.
    /// </summary>
    protected override object GetAt(int index)
    {
      switch (index)
      {
        case Keywords.CompanyId:
          return CompanyId;
        case Keywords.AccessToken:
          return AccessToken;
        case Keywords.AccessTokenSecret:
          return AccessTokenSecret;
        case Keywords.ConsumerKey:
          return ConsumerKey;
        case Keywords.ConsumerSecret:
          return ConsumerSecret;
        case Keywords.Sandbox:
          return Sandbox;
        default:
          return base.GetAt(index);
      }
    }

    /// <summary>
    /// Each value is converted through ValueConverter and then assigned through the property, so
    /// the setter's SetValue call also runs.
    /// </summary>
    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.CompanyId:
          CompanyId = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.AccessToken:
          AccessToken = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.AccessTokenSecret:
          AccessTokenSecret = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.ConsumerKey:
          ConsumerKey = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.ConsumerSecret:
          ConsumerSecret = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToText(value);
          break;
        case Keywords.Sandbox:
          Sandbox = Devart.Common.Devart.Data.SqlShim1294312.ValueConverter.ToBool(value);
          break;
        default:
          base.SetAt(index, keyword, value);
          break;
      }
    }

    /// <summary>
    /// Fields are reset directly, not through the properties, so no SetValue call is made here.
    /// </summary>
    protected override void Reset(int index)
    {
      switch (index)
      {
        case Keywords.CompanyId:
          companyId = "";
          break;
        case Keywords.AccessToken:
          accessToken = "";
          break;
        case Keywords.AccessTokenSecret:
          accessTokenSecret = "";
          break;
        case Keywords.ConsumerKey:
          consumerKey = "";
          break;
        case Keywords.ConsumerSecret:
          consumerSecret = "";
          break;
        case Keywords.Sandbox:
          sandbox = false;
          break;
        default:
          base.Reset(index);
          break;
      }
    }
    #endregion
  }
}
