/*
 * Reads a company id, four credential strings and a sandbox flag out of a connection string, on
 * top of what the ConnectionOptions base receives. The static constructor builds one keyword table
 * shared by every instance, and the C# runtime runs it before the first instance is created. The
 * parsing constructor hands that table to the base, then reads each value under its canonical
 * spaced key. The copy constructor backs both Clone and ToSafeString, and Equals and GetHashCode
 * draw on every field.
 */
using System;
using System.Collections;

namespace Devart.Data.QuickBooks
{
  internal sealed class QuickBooksConnectionStringBuilder2 : ConnectionOptions
  {
    /// <summary>
    /// Maps each accepted key spelling to its canonical spaced form, for example "consumerkey" to
    /// "consumer key". It is filled once and shared by all instances.
    /// </summary>
    private static readonly Hashtable synonyms;
    private string companyId;
    private string accessToken;
    private string accessTokenSecret;
    private string consumerKey;
    private string consumerSecret;
    private bool useSandbox;

    /// <summary>
    /// The base constructor gets the connection string and the synonym table first. The lookups
    /// below then use only canonical keys, which are the values stored in synonyms, with an empty
    /// string or false as the second argument.
    /// </summary>
    public QuickBooksConnectionStringBuilder2(string connectionString)
      : base(connectionString, QuickBooksConnectionStringBuilder2.synonyms)
    {
      companyId = this.eik("company id", (string) "");
      accessToken = this.eik("access token", (string) "");
      accessTokenSecret = this.eik("access token secret", (string) "");
      consumerKey = this.eik("consumer key", (string) "");
      consumerSecret = this.eik("consumer secret", (string) "");
      this.useSandbox = this.a("sandbox", false);
    }

    /// <summary>
    /// Strings are immutable, so sharing the source's references makes the copy independent of
    /// later changes to either instance.
    /// </summary>
    public QuickBooksConnectionStringBuilder2(QuickBooksConnectionStringBuilder2 source)
      : base((ConnectionOptions) source)
    {
      companyId = source.companyId;
      accessToken = source.accessToken;
      accessTokenSecret = source.accessTokenSecret;
      consumerKey = source.consumerKey;
      consumerSecret = source.consumerSecret;
      this.useSandbox = source.useSandbox;
    }

    public override object Clone()
    {
      return (object) new QuickBooksConnectionStringBuilder2(this);
    }

    public string CompanyId
    {
      get { return companyId; }
    }

    public string AccessToken
    {
      get { return accessToken; }
    }

    public string AccessTokenSecret
    {
      get { return accessTokenSecret; }
    }

    public string ConsumerKey
    {
      get { return consumerKey; }
    }

    public string ConsumerSecret
    {
      get { return consumerSecret; }
    }

    public bool UseSandbox
    {
      get { return useSandbox; }
    }

    /// <summary>
    /// Returns false for null or any other type. Otherwise it needs base equality plus an ordinal,
    /// case-sensitive match on all five strings and the sandbox flag.
    /// </summary>
    public override bool Equals(object obj)
    {
      QuickBooksConnectionStringBuilder2 other = obj as QuickBooksConnectionStringBuilder2;
      if (other == null)
        return false;
      if (base.Equals(obj) && this.companyId == other.companyId && this.accessToken == other.accessToken && this.accessTokenSecret == other.accessTokenSecret
          && this.consumerKey == other.consumerKey && this.consumerSecret == other.consumerSecret)
        return this.useSandbox == other.useSandbox;
      return false;
    }

    /// <summary>
    /// When excludePassword is true and ao() is false, the secret keys are passed to c on a copy,
    /// so this instance keeps its values. The result of the last c call is returned. Otherwise
    /// base.ToString() is returned.
    /// </summary>
    public override string ToSafeString(bool excludePassword)
    {
      if (excludePassword && !this.ao())
      {
        QuickBooksConnectionStringBuilder2 builder = new QuickBooksConnectionStringBuilder2(this);
        builder.c(Common.bu.j);
        builder.c("access token secret");
        builder.c("consumer secret");
        return builder.c("Password");
      }
      else
        return base.ToString();
    }

    /// <summary>
    /// Every field that Equals compares feeds into the code, so two instances that are equal
    /// produce the same value.
    /// </summary>
    public override int GetHashCode()
    {
      return base.GetHashCode() | this.companyId.GetHashCode() | this.accessToken.GetHashCode()
                                | this.accessTokenSecret.GetHashCode() | this.consumerKey.GetHashCode() | this.consumerSecret.GetHashCode() | this.useSandbox.GetHashCode();
    }
    /// <summary>
    /// The order matters. The base table comes first, then the registered keywords, then this
    /// class's own entries. Hashtable.Add throws ArgumentException if a key is already present, so
    /// a clash with an earlier entry makes type initialization fail.
    /// </summary>
    static QuickBooksConnectionStringBuilder2()
    {
      synonyms = Common.ConnectionHelper.a(true);
      ConnectionOptions.RegisterKeywords(synonyms);
      synonyms.Add((object) "company id", (object) "company id");
      synonyms.Add((object) "companyid", (object) "company id");
      synonyms.Add((object) "access token", (object) "access token");
      synonyms.Add((object) "accesstoken", (object) "access token");
      synonyms.Add((object) "access token secret", (object) "access token secret");
      synonyms.Add((object) "accesstokensecret", (object) "access token secret");
      synonyms.Add((object) "consumer key", (object) "consumer key");
      synonyms.Add((object) "consumerkey", (object) "consumer key");
      synonyms.Add((object) "consumer secret", (object) "consumer secret");
      synonyms.Add((object) "consumersecret", (object) "consumer secret");
      synonyms.Add((object) "sandbox", (object) "sandbox");
    }
  }
}
