namespace Devart.SytaTor
{
  /// <summary>The state of a SQL script at a position (ISqlScriptState); Default is the state at the start of a script.</summary>
  public class SqlScriptState : ISqlScriptState
  {
    /// <summary>The state before any statement: no database chosen, double quotes delimit strings.</summary>
    public static readonly ISqlScriptState Default = new SqlScriptState();

    public string Database { get; set; }

    public bool AnsiQuotes { get; set; }

    public string InjectionLanguage { get; set; }

    public int ParserId { get; set; }
  }
}
