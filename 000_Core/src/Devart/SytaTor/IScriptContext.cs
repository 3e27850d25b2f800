using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>A statement of a script that the language source found at a position: where it stands in the text.</summary>
  public interface IScriptContext
  {
    TextSpan TextSpan { get; }

    /// <summary>The script's state at the statement (ANSI quotes, delimiter...).</summary>
    ISqlScriptState State { get; }

    /// <summary>The parser rule the statement is read from.</summary>
    StartParseRule StartRule { get; }

    /// <summary>True where the statement expects a new name (a declaration) at the position.</summary>
    bool DeclarationExpected { get; }
  }
}
