using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The state of a SQL script at a position of its text, such as the database that a USE statement before it chose.
  /// </summary>
  public interface ISqlScriptState
  {
    string Database { get; set; }

    /// <summary>Whether double quotes delimit names (not strings) in the script.</summary>
    bool AnsiQuotes { get; set; }

    /// <summary>The language of the text at the position when it is another language's text inside the script (null: the script's own).</summary>
    string InjectionLanguage { get; }

    /// <summary>The id of the server's parser that reads the script at the position.</summary>
    int ParserId { get; }
  }
}
