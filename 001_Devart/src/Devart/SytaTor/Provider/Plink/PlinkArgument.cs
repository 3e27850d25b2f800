/*
 * Value object holding the settings for a plink SSH port-forwarding tunnel and rendering them as a
 * plink command line. Equality and hash code cover all ten settings, so instances with the same
 * values act as one dictionary key and share a single tunnel. ToString passes every user-supplied
 * piece through QuoteArgument so that values containing spaces or quotes stay single arguments.
 */
using System.Text;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.Shell.Core;

namespace Devart.SytaTor.Provider.Plink;

public class PlinkArgument : IPlinkArgument
{
  private string _plinkExePath;
  private string _user;
  private string _port;
  private string _localPort;
  private string _host;
  private string _sshHost;
  private string _puttyPort;
  private string _password;
  private string _ppkPath;
  private int _timeoutSec;

  public PlinkArgument()
  {
  }

  public PlinkArgument(
    string plinkExePath,
    string host,
    string sshHost,
    string port,
    string localPort,
    string puttyPort,
    string user,
    string password,
    string ppkPath,
    int timeoutSec)
  {
    this.PlinkExePath = plinkExePath;
    this.Host = host;
    this.SshHost = sshHost;
    this.Port = port;
    this.LocalPort = localPort;
    this.PuttyPort = puttyPort;
    this.User = user;
    this.Password = password;
    this.PpkPath = ppkPath;
    this.TimeoutSec = timeoutSec;
  }

  public string PlinkExePath
  {
    get => this._plinkExePath;
    set => this._plinkExePath = value;
  }

  public string User
  {
    get => this._user;
    set => this._user = value;
  }

  public string Port
  {
    get => this._port;
    set => this._port = value;
  }

  public string LocalPort
  {
    get => this._localPort;
    set => this._localPort = value;
  }

  public string Host
  {
    get => this._host;
    set => this._host = value;
  }

  public string SshHost
  {
    get => this._sshHost;
    set => this._sshHost = value;
  }

  public string PuttyPort
  {
    get => this._puttyPort;
    set => this._puttyPort = value;
  }

  public string Password
  {
    get => this._password;
    set => this._password = value;
  }

  public string PpkPath
  {
    get => this._ppkPath;
    set => this._ppkPath = value;
  }

  public int TimeoutSec
  {
    get => this._timeoutSec;
    set => this._timeoutSec = value;
  }

  /// <summary>
  /// This must hash exactly the fields Equals compares; adding a setting to one but not the other
  /// breaks dictionary lookups.
  /// </summary>
  public override int GetHashCode()
  {
    HashCodeBuilder hashCodeBuilder = new HashCodeBuilder();
    hashCodeBuilder.Add<string>(this.Port);
    hashCodeBuilder.Add<string>(this.PlinkExePath);
    hashCodeBuilder.Add<string>(this.User);
    hashCodeBuilder.Add<string>(this.LocalPort);
    hashCodeBuilder.Add<string>(this.Host);
    hashCodeBuilder.Add<string>(this.SshHost);
    hashCodeBuilder.Add<string>(this.PuttyPort);
    hashCodeBuilder.Add<string>(this.Password);
    hashCodeBuilder.Add<string>(this.PpkPath);
    hashCodeBuilder.Add<int>(this.TimeoutSec);
    return hashCodeBuilder.ToHashCode();
  }

  public override bool Equals(object obj)
  {
    if (object.ReferenceEquals((object) this, obj))
      return true;
    return obj is PlinkArgument plinkArgument && this.PlinkExePath == plinkArgument.PlinkExePath && this.User == plinkArgument.User && this.Port == plinkArgument.Port && this.LocalPort == plinkArgument.LocalPort && this.Host == plinkArgument.Host && this.SshHost == plinkArgument.SshHost && this.PuttyPort == plinkArgument.PuttyPort && this.Password == plinkArgument.Password && this.PpkPath == plinkArgument.PpkPath && this.TimeoutSec == plinkArgument.TimeoutSec;
  }

  public override string ToString()
  {
    // Example: User bob, SshHost gw, PuttyPort 22, LocalPort 5000, Host db, Port 3306 gives -ssh
    // bob@gw -P 22 -N -L 5000:db:3306. That forwards local port 5000 to db:3306 through gw without
    // running a remote command.
    string str = "-ssh " + PlinkArgument.QuoteArgument(this.User + "@" + this.SshHost) + " -P " + PlinkArgument.QuoteArgument(this.PuttyPort) + " -N -L " + PlinkArgument.QuoteArgument(this.LocalPort + ":" + this.Host + ":" + this.Port);
    // The password and the key file are each appended only when non-empty, so both can appear
    // together.
    if (!string.IsNullOrEmpty(this.Password))
      str = str + " -pw " + PlinkArgument.QuoteArgument(this.Password);
    if (!string.IsNullOrEmpty(this.PpkPath))
      str = str + " -i " + PlinkArgument.QuoteArgument(this.PpkPath);
    return str;
  }

  /// <summary>
  /// Quotes a value using Windows command-line parsing rules. A null or empty value becomes a pair
  /// of quotes so the argument slot is kept. A value with no whitespace or quote is returned
  /// unchanged.
  /// </summary>
  private static string QuoteArgument(string value)
  {
    if (string.IsNullOrEmpty(value))
      return "\"\"";
    if (value.IndexOfAny(new char[5]{ ' ', '\t', '\n', '\v', '"' }) < 0)
      return value;
    StringBuilder builder = new StringBuilder("\"");
    // Backslashes are counted rather than written at once because their meaning depends on what
    // follows. Before a quote, each is doubled and one more escapes the quote (a"b becomes
    // "a\"b"). Before any other character they stay literal.
    int backslashes = 0;
    foreach (char c in value)
    {
      if (c == '\\')
      {
        backslashes++;
        continue;
      }
      if (c == '"')
        builder.Append('\\', backslashes * 2 + 1);
      else
        builder.Append('\\', backslashes);
      builder.Append(c);
      backslashes = 0;
    }
    // Trailing backslashes are doubled so they do not escape the closing quote; for example, C:\My
    // Keys\ becomes "C:\My Keys\\".
    builder.Append('\\', backslashes * 2);
    builder.Append('"');
    return builder.ToString();
  }
}
