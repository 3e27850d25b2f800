using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The state of a SQL script at a position of its text, such as the database that a USE statement before it chose.
  /// </summary>
  public interface ISqlScriptState
  {
    /// <summary>The database that names without one are in.</summary>
    string Database { get; set; }

    /// <summary>Whether double quotes in the text quote names (rather than strings).</summary>
    bool AnsiQuotes { get; set; }
  }
}
