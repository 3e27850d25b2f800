/*
 * A typed connection string builder for FreshBooks that adds Server, Authentication Token and
 * Freshbooks Time Zone to the common SqlShim keywords. The static constructor fills an 18-slot
 * array of display names and a table that maps every accepted spelling to a slot index; the base
 * receives both. GetAt, SetAt and Reset are then routed by that index. Each property setter writes
 * its value to the base store through SetValue and keeps a copy in a field, which GetAt reads
 * back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using Devart.Common;

namespace Devart.Data.FreshBooks
{
  [Obfuscation]
  public class FreshBooksConnectionStringBuilder : SqlShimConnectionStringBuilder
  {
    #region Keywords

    private static class Keywords
    {
      /// <summary>
      /// The name array has 18 slots, so 17 is the highest index it can hold. A new keyword needs
      /// both a new index here and a larger array.
      /// </summary>
      public const int Server = 15;
      public const int AuthenticationToken = 16;
      public const int FreshbooksTimeZone = 17;
    }

    #endregion

    #region Initialization

    private static readonly string[] validKeywords;
    private static readonly Hashtable keywords;

    static FreshBooksConnectionStringBuilder()
    {
      string[] keywordNames = new string[18];
      Hashtable hash = Utils.CreateHashtable(true);
      // The common keywords take their own slots and aliases first. A FreshBooks alias that
      // repeats one of them would make Hashtable.Add throw.
      SqlShimConnectionStringBuilder.AddCommonKeywords(keywordNames, hash);

      keywordNames[Keywords.Server] = "Server";
      keywordNames[Keywords.AuthenticationToken] = "Authentication Token";
      keywordNames[Keywords.FreshbooksTimeZone] = "Freshbooks Time Zone";

      // Several aliases share one index, so "Host=x" and "Url=x" both set Server, while
      // keywordNames holds one display name for each index.
      hash.Add("Server", Keywords.Server);
      hash.Add("Host", Keywords.Server);
      hash.Add("Url", Keywords.Server);
      hash.Add("Authentication Token", Keywords.AuthenticationToken);
      hash.Add("AuthenticationToken", Keywords.AuthenticationToken);
      hash.Add("Freshbooks Time Zone", Keywords.FreshbooksTimeZone);
      hash.Add("Freshbooks TimeZone", Keywords.FreshbooksTimeZone);
      hash.Add("FreshbooksTimeZone", Keywords.FreshbooksTimeZone);

      keywords = hash;

      validKeywords = keywordNames;
    }

    public FreshBooksConnectionStringBuilder()
      : this((string)null)
    {
    }

    public FreshBooksConnectionStringBuilder(string connectionString)
      : base(validKeywords, keywords)
    {
      server = "";
      authenticationToken = "";
      freshbooksTimeZone = "";

      // Null or empty input leaves all three values at ""; any other string is parsed through the
      // base ConnectionString setter.
      if (connectionString != null && connectionString != "")
        ConnectionString = connectionString;
    }

    #endregion

    #region Properties

    private string server;
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Server")]
    [Category("Login")]
    [ResDescription("FreshBooksConnectionString_Server")]
    public string Server
    {
      get { return server; }
      set
      {
        // SetValue runs before the field is updated, so if it throws, the field keeps its old
        // value; the same order holds in the other two setters.
        SetValue("Server", value);
        server = value;
      }
    }

    private string authenticationToken;
    [DisplayName("Authentication Token")]
    [ResDescription("FreshBooksConnectionString_AuthenticationToken")]
    [RefreshProperties(RefreshProperties.All)]
    [PasswordPropertyText(true)]
    [Category("Login")]
    public string AuthenticationToken
    {
      get { return authenticationToken; }
      set
      {
        SetValue("Authentication Token", value);
        authenticationToken = value;
      }
    }

    private string freshbooksTimeZone;
    [DisplayName("Freshbooks Time Zone")]
    [ResDescription("FreshbooksConnectionString_FreshbooksTimeZone")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Initialization")]
    public string FreshbooksTimeZone
    {
      get { return freshbooksTimeZone; }
      set
      {
        SetValue("Freshbooks Time Zone", value);
        freshbooksTimeZone = value;
      }
    }
    #endregion

    public override bool EquivalentTo(DbConnectionStringBuilder connectionStringBuilder, bool loginOnly)
    {
      var builder = connectionStringBuilder as FreshBooksConnectionStringBuilder;
      if (builder == null)
        return false;

      // With loginOnly set, only Server and AuthenticationToken are compared and the time zone and
      // common options are ignored; without it, the whole comparison goes to the base. A builder
      // of another type is never equivalent.
      if (loginOnly)
      {
        return
          Utils.Compare(Server, builder.Server, true)
          && Utils.Compare(AuthenticationToken, builder.AuthenticationToken, true);
      }

      return base.EquivalentTo(connectionStringBuilder);
    }

    protected override object GetAt(int index)
    {
      switch (index)
      {
        case Keywords.Server:
          return Server;
        case Keywords.AuthenticationToken:
          return AuthenticationToken;
        case Keywords.FreshbooksTimeZone:
          return FreshbooksTimeZone;
        default:
          // Indexes other than the three FreshBooks slots are handled by the base.
          return base.GetAt(index);
      }
    }

    protected override void SetAt(int index, string keyword, object value)
    {
      switch (index)
      {
        case Keywords.Server:
          // Values parsed from a string go through the public setters, so they also reach SetValue
          // and the cached fields.
          Server = Utils.ConvertToString(value);
          break;
        case Keywords.AuthenticationToken:
          AuthenticationToken = Utils.ConvertToString(value);
          break;
        case Keywords.FreshbooksTimeZone:
          FreshbooksTimeZone = Utils.ConvertToString(value);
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
        case Keywords.Server:
          // Reset writes the field directly, not through the setter, so SetValue is not called;
          // the value goes back to "", the same default the constructor sets.
          server = "";
          break;
        case Keywords.AuthenticationToken:
          authenticationToken = "";
          break;
        case Keywords.FreshbooksTimeZone:
          freshbooksTimeZone = "";
          break;
        default:
          base.Reset(index);
          break;
      }
    }
  }
}
