using System.Text;

namespace Devart.Data.MySql.Authentication
{
  /// <summary>
  /// What a sign-in plugin needs: the user, password and database, the server's capabilities and
  /// scramble, the encoding and the plugin's name. The protocol session fills it by letter, the
  /// plugins read it by name.
  /// </summary>
  internal class AuthenticationData
  {
    /// <summary>The user name.</summary>
    public string b;
    /// <summary>The password.</summary>
    public string c;
    /// <summary>The database to open.</summary>
    public string d;
    /// <summary>The name of the plugin the server asks for.</summary>
    public string e;
    /// <summary>The server's capability flags.</summary>
    public ulong f;
    /// <summary>The encoding of names and password.</summary>
    public Encoding g;
    /// <summary>The server's scramble (20 bytes).</summary>
    public byte[] h;
    /// <summary>Whether the scramble is whole (4.1 servers).</summary>
    public bool i;
    /// <summary>Whether the connection is TLS.</summary>
    public bool j;
    /// <summary>Whether this is the first answer of the sign-in (its packet carries user, database and plugin name).</summary>
    public bool czu;

    public string UserName { get { return b; } }

    public string Password { get { return c ?? string.Empty; } }

    public string Database { get { return d; } }

    public string PluginName { get { return e; } }

    public ulong ClientFlags { get { return f; } }

    public Encoding Encoding { get { return g ?? Encoding.UTF8; } }

    public byte[] Scramble { get { return h; } }
  }
}
