/*
 * Parses a FreshBooks connection string into fixed server, authentication token and time zone
 * values on top of the common SqlShim options. A static synonym table maps each accepted spelling
 * of a key to one canonical name, which the constructor then reads. Two instances are equal when
 * the base options and all three values match.
 */
using System;
using System.Collections;
using System.Security.Authentication;
using Devart.Common;
using Devart.Data.Rest;
using Hashtable = System.Collections.Hashtable;

namespace Devart.Data.FreshBooks
{
  internal sealed class FreshBooksConnectionOptions : SqlShimConnectionOptions
  {
    #region ParseSynonyms

    /// <summary>
    /// The table is built once for the type and passed to the base constructor, so for example
    /// "host=x" and "url=x" can both be read back as "server".
    /// </summary>
    private static readonly Hashtable parseSynonyms;

    static FreshBooksConnectionOptions()
    {
      parseSynonyms = Utils.CreateHashtable(true);

      // The common synonyms go in first. A name below that repeats one of them would make
      // Hashtable.Add throw inside the static constructor, and the type would then fail to
      // initialize.
      SqlShimConnectionOptions.AddCommonSynonyms(parseSynonyms);

      parseSynonyms.Add("server", "server");
      parseSynonyms.Add("host", "server");
      parseSynonyms.Add("url", "server");
      parseSynonyms.Add("authentication token", "authentication token");
      parseSynonyms.Add("authenticationtoken", "authentication token");
      parseSynonyms.Add("freshbookstimezone", "freshbooks time zone");
      parseSynonyms.Add("freshbooks timezone", "freshbooks time zone");
      parseSynonyms.Add("freshbooks time zone", "freshbooks time zone");
    }
    #endregion

    public FreshBooksConnectionOptions(string connectionString)
      : base(connectionString, parseSynonyms)
    {
      // Keys that are missing fall back to the "" default; the server value is run through
      // ProcessHostUrl before it is stored.
      this.server = SqlShimUtils.ProcessHostUrl(ConvertValueToString("server", ""));
      authenticationToken = ConvertValueToString("authentication token", "");
      freshbooksTimeZone = ConvertValueToString("freshbooks time zone", "");
    }

    /// <summary>
    /// This copy constructor is used by Clone and by UsersConnectionString.
    /// </summary>
    public FreshBooksConnectionOptions(FreshBooksConnectionOptions from) : base(from)
    {
      server = from.server;
      authenticationToken = from.authenticationToken;
      freshbooksTimeZone = from.freshbooksTimeZone;
    }

    public override object Clone()
    {
      return new FreshBooksConnectionOptions(this);
    }

    private readonly string server;
    public string Server
    {
      get
      {
        return server;
      }
    }

    private readonly string authenticationToken;
    public string AuthenticationToken
    {
      get
      {
        return authenticationToken;
      }
    }

    private readonly string freshbooksTimeZone;
    public string FreshbooksTimeZone
    {
      get
      {
        return freshbooksTimeZone;
      }
    }

    public override bool Equals(object obj)
    {
      var other = obj as FreshBooksConnectionOptions;
      if (other == null)
        return false;
      // The string comparisons with == are ordinal and case-sensitive, so a token that differs
      // only in letter case makes two option sets unequal.
      return base.Equals(obj) && server == other.server
                              && authenticationToken == other.authenticationToken
                              && freshbooksTimeZone == other.freshbooksTimeZone;
    }

    public override string UsersConnectionString(bool hidePassword)
    {
      // The Password and Authentication Token keys are removed from a copy, so this instance keeps its own values.
      if (hidePassword && !HasPersistablePassword)
      {
        // The keys are stripped only when hiding is requested and the password is not persistable;
        // in every other case ToString returns the full string. The result of the last
        // RemoveParameter call is what is returned.
        FreshBooksConnectionOptions options = new FreshBooksConnectionOptions(this);
        options.RemoveParameter("Password");
        return options.RemoveParameter("Authentication Token");
      }
      return ToString();
    }

    public override int GetHashCode()
    {
      // Equal instances have equal server, token and time zone strings, so combining their hash
      // codes with | gives equal results, as GetHashCode requires.
      return base.GetHashCode()
               | server.GetHashCode()
               | authenticationToken.GetHashCode()
               | freshbooksTimeZone.GetHashCode();
    }
  }
}
