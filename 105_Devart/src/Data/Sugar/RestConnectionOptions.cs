/*
 * Adds a server, user id, password and two certificate flags for untrusted roots and name
 * mismatches to the shared connection options of a REST data source. The static constructor builds
 * a single keyword table, with the shared keywords first and this class's aliases after, and every
 * instance parses against it. Clone goes through the copy constructor, and Equals covers the five
 * added fields along with the base settings.
 */
using System;
using System.Collections;
using Devart.Common;
using Devart.Data;

namespace Devart.Data.Sugar
{
  internal sealed class RestConnectionOptions : ConnectionOptions
  {
    private const string KEY_Server = "server";
    private const string KEY_Server_Alt = "host";
    private const string KEY_UserId = "user id";
    private const string KEY_UserId_Alt1 = "userid";
    private const string KEY_UserId_Alt2 = "user";
    private const string KEY_UserId_Alt3 = "uid";
    private const string KEY_Password = "password";
    private const string KEY_Password_Alt = "pwd";
    string server = "";
    string user_id = string.Empty;

    string password = string.Empty;
    private bool _ignoreCertUnt;
    private bool _ignoreCertMis;

    private static readonly System.Collections.Hashtable validKeyNames = ConnectionHelper.a(true);

    /// <summary>
    /// Runs once. host maps to server, and userid, user and uid map to user id. pwd maps to
    /// password, and camel-case spellings map to the two certificate keys. Hashtable.Add throws on
    /// a repeated key, so none of these may already be in the table after the shared keywords.
    /// </summary>
    static RestConnectionOptions()
    {
      ConnectionOptions.RegisterKeywords(validKeyNames);
      validKeyNames.Add(KEY_Server, KEY_Server);
      validKeyNames.Add(KEY_Server_Alt, KEY_Server);
      validKeyNames.Add(KEY_UserId, KEY_UserId);
      validKeyNames.Add(KEY_UserId_Alt1, KEY_UserId);
      validKeyNames.Add(KEY_UserId_Alt2, KEY_UserId);
      validKeyNames.Add(KEY_UserId_Alt3, KEY_UserId);
      validKeyNames.Add(KEY_Password, KEY_Password);
      validKeyNames.Add(KEY_Password_Alt, KEY_Password);
      validKeyNames.Add("ignoreCertificateUntrusted", "ignore certificate untrusted");
      validKeyNames.Add("ignore certificate untrusted", "ignore certificate untrusted");
      validKeyNames.Add("ignoreCertificateNameMismatch", "ignore certificate name mismatch");
      validKeyNames.Add("ignore certificate name mismatch", "ignore certificate name mismatch");
    }

    public RestConnectionOptions(string connectionString)
      : base(connectionString, validKeyNames)
    {
      // The server value is passed through DataUtilities.NormalizeBaseUrl with rest/v10 before it
      // is stored; absent keys read as empty strings and both certificate flags default to false.
      server = DataUtilities.NormalizeBaseUrl(eik(KEY_Server, ""), "rest/v10");
      user_id = eik(KEY_UserId, "");
      password = eik(KEY_Password, "");
      _ignoreCertUnt = this.a("ignore certificate untrusted", false);
      _ignoreCertMis = this.a("ignore certificate name mismatch", false);
    }

    /// <summary>
    /// Used by Clone and ToSafeString; base(csb) copies the shared settings first.
    /// </summary>
    public RestConnectionOptions(RestConnectionOptions csb)
      : base(csb)
    {
      server = csb.server;
      user_id = csb.user_id;
      password = csb.password;
      _ignoreCertUnt = csb._ignoreCertUnt;
      _ignoreCertMis = csb._ignoreCertMis;
    }

    public override object Clone()
    {
      return new RestConnectionOptions(this);
    }

    public string GetServer() { return server; }

    public string GetUserId() { return user_id; }

    public string GetPassword() { return password; }

    public bool GetIgnoreCertificateUntrusted() { return _ignoreCertUnt; }

    public bool GetIgnoreCertificateNameMismatch() { return _ignoreCertMis; }

    /// <summary>
    /// Server, user id and password compare case-sensitively, unlike the proxy credentials in the
    /// base class.
    /// </summary>
    public override bool Equals(object obj)
    {
      RestConnectionOptions csb = obj as RestConnectionOptions;
      if (csb == null)
        return false;

      return base.Equals(obj) &&
        server == csb.server &&
        user_id == csb.user_id &&
        password == csb.password &&
        _ignoreCertUnt == csb._ignoreCertUnt &&
        _ignoreCertMis == csb._ignoreCertMis;
    }

    /// <summary>
    /// When setNew holds and ao() is false, the c calls act on a copy, so this instance keeps its
    /// values; otherwise the base class's ToString result is returned.
    /// </summary>
    public override string ToSafeString(bool setNew)
    {
      if (setNew && !this.ao())
      {
        RestConnectionOptions csb = new RestConnectionOptions(this);
        csb.c(ProxyOptions.j);
        csb.c("Password");
        return csb.ToString();
      }
      return base.ToString();
    }

    public override int GetHashCode()
    {
      return base.GetHashCode()
        | server.GetHashCode()
        | user_id.GetHashCode()
        | password.GetHashCode()
        | _ignoreCertUnt.GetHashCode()
        | _ignoreCertMis.GetHashCode();
    }
  }
}
