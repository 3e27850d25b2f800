using System;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor
{
  /// <summary>
  /// The language source of a SQL editor: it parses the editor's text for a server (its information, the current
  /// database in its script state), resolves names through a declaration repository and reports errors to a provider.
  /// </summary>
  public interface IDbSource : IEditorSource
  {
    /// <summary>Where the parser starts in the source's text (the rule of the text's kind).</summary>
    StartParseRule StartParseRule { get; set; }

    IServerInformation ServerInformation { get; set; }

    IDbDeclarationRepository Repository { get; set; }

    IErrorProvider ErrorProvider { get; set; }

    /// <summary>The state the script starts in (its database, quoting).</summary>
    ISqlScriptState ScriptState { get; }

    /// <summary>The language of the text at a position (-1, -1: the whole text); empty when none is known.</summary>
    Guid GetLanguageId(Point position);

    /// <summary>The statement delimiter in force at a position, as a statement that sets it.</summary>
    string GetDelimiterStatement(Point position);

    /// <summary>The statement at a position for an action; null when there is none.</summary>
    IScriptContext TryGetScriptContext(Point position, TextAction action);

    /// <summary>The text of a statement (with or without its trailing delimiter).</summary>
    string GetText(IScriptContext context, bool withDelimiter);

    bool IsActionEnabled(Point position, TextAction action);

    /// <summary>The script state at a position for an action.</summary>
    ISqlScriptState GetScriptState(Point position, TextAction action);

    /// <summary>Whether the source can parse its text now (its lexer is on); completion waits while it cannot.</summary>
    bool CanParse { get; }

    /// <summary>Raised when the lexer is turned on or off (the value tells which).</summary>
    event EventHandler<EventArgs<bool>> LexerEnabledChanged;

    /// <summary>Adds the targets whose names the source resolves (a connection's or a project's).</summary>
    void RegisterTargetProvider(Devart.SytaTor.LanguageService.ScriptTargetProvider provider);

    void UnregisterTargetProvider(Devart.SytaTor.LanguageService.ScriptTargetProvider provider);

    /// <summary>The language service that made this source.</summary>
    ILanguageService LanguageService { get; }

    void RegisterTargetProvider(Devart.SytaTor.LanguageService.ISyntaxTargetProvider provider);

    void UnregisterTargetProvider(Devart.SytaTor.LanguageService.ISyntaxTargetProvider provider);

    /// <summary>Parses the text, handing the actions to the targets that the registered providers give for these options.</summary>
    void Parse(Devart.SytaTor.LanguageService.ParseOptions options, ISqlScriptState state);
  }
}
