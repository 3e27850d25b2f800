using System;
using System.Diagnostics;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The logon call's base (LogonRequest, AuthRequest2; OracleSession runs it in two rounds), which no
  /// file held; written from its callers: the user, password and connect mode; the round (the first,
  /// key exchange, is the initial phase); the session state handed from round to round; the server's
  /// session key and the combined key the kinds fill in, and the session's attributes of the reply; and the client's names the kinds send
  /// (terminal, program, machine, process id, operating system user). A quoted user or password is
  /// sent without its quotes. Server messages on the way go to InfoMessage.
  /// </summary>
  internal abstract class AuthRequestBase : RequestMessage
  {
    private readonly string userName;
    private readonly string password;
    private readonly OracleConnectMode mode;
    private bool keyExchange = true;
    private byte[] sessionState;

    public byte[] SessionKey;
    public byte[] CombinedKey;

    /// <summary>The session's attributes that the server's reply names (key and text).</summary>
    public readonly System.Collections.Generic.Dictionary<string, string> SessionAttributes = new System.Collections.Generic.Dictionary<string, string>();

    public event EventHandler<OracleInfoMessageEventArgs> InfoMessage;

    protected AuthRequestBase(string userName, string password, OracleConnectMode mode, ConnectionContext context)
      : base(context)
    {
      this.userName = userName ?? "";
      this.password = password ?? "";
      this.mode = mode;
    }

    public byte[] SessionState
    {
      get { return sessionState; }
    }

    public void SetSessionState(byte[] state)
    {
      sessionState = state;
    }

    public void SetInitialPhase(bool initial)
    {
      keyExchange = initial;
    }

    protected void SetKeyExchange(bool value)
    {
      keyExchange = value;
    }

    protected bool IsKeyExchange()
    {
      return keyExchange;
    }

    protected string UserName()
    {
      return userName;
    }

    protected string Password()
    {
      return password;
    }

    protected OracleConnectMode ConnectMode()
    {
      return mode;
    }

    protected string EncodeCredential(string value)
    {
      if (value != null && value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
        return value.Substring(1, value.Length - 2);
      return value;
    }

    protected string Terminal()
    {
      return Environment.MachineName;
    }

    protected string Machine()
    {
      return Environment.MachineName;
    }

    protected string Program()
    {
      using (Process process = Process.GetCurrentProcess())
        return process.ProcessName;
    }

    protected string ProcessId()
    {
      using (Process process = Process.GetCurrentProcess())
        return process.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    protected string OsUser()
    {
      return Environment.UserName;
    }

    protected void OnInfoMessage(OracleInfoMessageEventArgs args)
    {
      EventHandler<OracleInfoMessageEventArgs> handler = InfoMessage;
      if (handler != null)
        handler(this, args);
    }
  }
}
