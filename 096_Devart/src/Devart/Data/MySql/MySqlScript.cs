namespace Devart.Data.MySql
{
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design.Serialization;
  using System.IO;

  [global::Devart.Common.Devart.Data.MySql211667.a("DbScript_Description")]
  [ToolboxItem(true)]
  [Designer("Devart.Data.MySql.Design.MySqlScriptDesigner, Devart.Data.MySql.Design")]
  [DesignerSerializer("Devart.Data.MySql.Design.MySqlScriptSerializer, " +
                      "Devart.Data.MySql.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, " +
                      "System.Design")]

  /// <summary> Represents a DbScript component that executes a SQL script. </summary>

  internal partial class MySqlScript : global::Devart.Common.am
  {
    /// <summary>
    /// Initializes a new instance of the MySqlScript class. Sets all properties to their default values.
    /// </summary>
    public MySqlScript()
      : this((string)null, (MySqlConnection)null)
    {
    }

    ///	<summary>
    /// Initializes a new instance of the MySqlScript class using the specified script.
    /// </summary>
    /// <param name="script">
    /// A string containing SQL statements separated with delimiters.
    ///	</param>
    public MySqlScript(string script)
      : this(script, (MySqlConnection)null)
    {
    }

    ///	<summary>
    /// Initializes a new instance of the MySqlScript class using the specified input stream.
    /// </summary>
    /// <param name="scriptFileStream">
    /// A <see cref="Stream"/> with a text containing SQL statements separated with delimiters.
    /// </param>
    public MySqlScript(Stream scriptFileStream)
      : this(scriptFileStream, (MySqlConnection)null)
    {
    }

    ///	<summary>
    /// Initializes a new instance of the MySqlScript class using the specified input stream.
    /// </summary>
    /// <param name="scriptFileReader">
    /// A <see cref="TextReader"/> with a text containing SQL statements separated with delimiters.
    /// </param>
    public MySqlScript(TextReader scriptFileReader)
      : this(scriptFileReader, (MySqlConnection)null)
    {
    }

    /// <summary>
    /// Frees all resources used.
    /// </summary>
    /// <param name="disposing"><c>True</c> if the method is invoked explicitly or
    /// <c>False</c> if the method is invoked by finalizing dispatcher</param>
    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

    /// <summary>
    /// Resets all properties to their default values.
    /// </summary>
    public override void ResetState()
    {
      base.ResetState();
      this.SaveSetting(awu);
    }

    private bool IsStoredConnectionNeeded()
    {
      return awx || this.GetConnection() != null;
    }

    ///	<summary>
    /// Returns the connection to a MySQL database used to execute the script.
    /// </summary>
    public MySqlConnection GetConnection()
    {
      return (MySqlConnection)this.q();
    }

    ///	<summary>
    /// Sets the connection to a MySQL database used to execute the script.
    /// </summary>
    public void SetConnection(MySqlConnection connection)
    {
      base.a((System.Data.IDbConnection)connection);
    }

    public override string GetConnectionString()
    {
      return base.GetConnectionString();
    }

    public override void SetConnectionString(string value)
    {
      base.SetConnectionString(value);
      this.SaveSetting(awu);
    }

    public string GetScriptText()
    {
      return awu;
    }

    public void SetScriptText(string value)
    {
      if (awu != value)
      {
        awu = value;
        this.SaveSetting(awu);
      }
    }

    protected override bool IsSkippableToken(global::Devart.Common.bk token)
    {
      return base.b(token) || ((ci)token).a() == NodeFlags.v;
    }

    protected override global::Devart.Common.bl CreateCommandBuilder()
    {
      return new cj();
    }

    protected override void OnReset()
    {
      base.OnReset();
      this.SaveSetting(awu);
    }

    protected override global::Devart.Common.bm ClassifyError(global::Devart.Common.c error)
    {
      global::Devart.Common.bm res = global::Devart.Common.bm.a;
      // Code 3002 and the 4001 to 4025 range get their own classes; every other code falls back to
      // the base classification.
      if (error.nq == 3002)
      {
        res = global::Devart.Common.bm.k;
      }
      else if (error.nq >= 4001 && error.nq <= 4025)
      {
        res = global::Devart.Common.bm.o;
      }
      else
      {
        res = base.c(error);
      }
      return res;
    }

    protected override global::Devart.Common.ar a(global::Devart.Common.bk token, out System.Data.IDataReader reader)
    {
      reader = null;
      global::Devart.Common.ar res = global::Devart.Common.ar.b;

      // Reads the handler field once and tests it; a handler removed by another thread between the
      // test and the call can still be invoked.
      ch handler = awy;
      if (handler != null)
      {
        cg executeArgs = new cg(token.e(), token.f(), token.g(), token.h(), token.i(), token.j(), ((ci)token).a());
        // Only the first subscriber's reader and result are used; when no handler is attached the
        // default result is returned with a null reader.
        handler(this, executeArgs);
        reader = executeArgs.a();
        return executeArgs.j();
      }

      return res;
    }

    protected override void ApplyServerState()
    {
      if (!axp && this.GetConnection() != null)
      {
        ap options = this.GetConnection().bv() as ap;
        if (options != null)
        {
          this.a(options.l());
          // Marks the state as applied so it is not applied again.
          axp = true;
        }
      }
    }

    private static NodeFlags GetNodeFlags(global::Devart.Common.c error)
    {
      // Turns an error code into a zero-based flag by subtracting 4001. Code 4005 gives 4, and
      // 4001 is first resolved through a helper because several commands share it.
      return (NodeFlags)((error.nq != 4001 ? error.nq : global::Devart.Data.MySql.Devart.Data.MySql211667.b.a(error)) - 4001);
    }

    private void SaveSetting(string key)
    {

      // Before switching keys, the previous key's saved value goes back into the table, or its
      // entry is removed when the saved value is negative, so each key is restored to its prior
      // state.
      if (aww >= 0)
      {
        axh.u()[awv] = aww;
      }
      else
      {
        axh.u().Remove(awv);
      }

      // When the previous key was longer than the table's current limit, the limit is reset to 3
      // before the new key is registered.
      if (awv.Length > axh.s())
      {
        axh.e(3);
      }

      awv = key;
      object value = axh.u()[awv];
      if (value != null)
      {
        aww = (int)value;
      }
      else
      {
        aww = -1;
      }

      // The new key is mapped to 10010, the same code ConvertOptionStringToType returns for it,
      // and the length limit is raised to at least 3. For example, a key of length 2 sets 3 and a
      // key of length 5 sets 5.
      axh.u()[awv] = 10010;
      axh.e(awv.Length < 3 ? 3 : awv.Length);
    }

    ///	<summary>
    /// Returns the command builder of an <see cref="MySqlScript"/> component.
    /// </summary>
    public cj GetCommandBuilder()
    {
      return (cj)this.u();
    }

    private object ConvertOptionStringToType(string value)
    {
      switch (value)
      {
        case "*":
          return 1001;
        case "=":
          return 1002;
        case ":":
          return 1003;
        case ",":
          return 1004;
        case "-":
          return 1005;
        case "--":
        case "#":
          return 10005;
        case "`":
          return 10002;
        case ".":
          return 1006;
        case "/":
          return 1007;
        case ")":
          return 1008;
        case "(":
          return 1009;
        case "/*!":
          return 10009;
        case "\\c":
        case "\\p":
        case "\\r":
        case "\\t":
        case "\\w":
          return 4001;
        case "\\.":
          return 4018;
        case "\\d":
          return 4005;
        case "\\e":
          return 4006;
        case "\\g":
          return 4009;
        case "\\h":
          return 4010;
        case "\\n":
          return 4011;
        case "\\q":
          return 4008;
        case "\\s":
          return 4019;
        case "\\!":
          return 4020;
        case "\\#":
          return 4017;
        case "\\u":
          return 4022;
        default:
          // Anything not listed matches only the current key stored by SaveSetting; any other
          // unknown string yields null.
          if (IsWhitespaceOrControl(value))
          {
            return 10010;
          }

          return null;
      }
    }

    private bool IsInvalidTokenChar(string token, char ch)
    {
      // Every token except "--" rejects the character outright; "--" rejects only whitespace or
      // control characters.
      if (!"--".Equals(token))
      {
        return true;
      }

      return char.IsWhiteSpace(ch) || char.IsControl(ch);
    }

    private bool IsWhitespaceOrControl(string token)
    {
      return token == awv;
    }

    protected override int GetCurrentLine()
    {
      if (GetConnection() != null && GetConnection().bv() != null)
      {
        return ((ap)GetConnection().bv()).l();
      }
      return base.GetCurrentLine();
    }

    /// <summary>
    /// Adds a handler of the events raised on executed script statements.
    /// </summary>
    public void AddStatementExecutedHandler(ch handler)
    {
      ch previous;
      ch current = awy;
      // Lock-free add: the combined delegate is stored only if the field still holds the value
      // read, otherwise the loop retries with the newer value.
      do
      {
        previous = current;
        ch combined = (ch)Delegate.Combine(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref awy, combined, previous);
      }
      while ((object)current != (object)previous);
    }

    /// <summary>
    /// Removes a handler of the events raised on executed script statements.
    /// </summary>
    public void RemoveStatementExecutedHandler(ch handler)
    {
      ch previous;
      ch current = awy;
      // Same compare-and-swap retry as in the add method, so concurrent add and remove calls do
      // not lose each other's changes.
      do
      {
        previous = current;
        ch excluded = (ch)Delegate.Remove(previous, handler);
        current = System.Threading.Interlocked.CompareExchange(ref awy, excluded, previous);
      }
      while ((object)current != (object)previous);
    }
  }
}
