using System;

namespace Devart.SytaTor
{
  /// <summary>A database project: its documents' declarations, the scopes of its scripts, and a reparse of them.</summary>
  public interface IDbProject
  {
    /// <summary>The declarations of the project's scripts, which its documents' sources resolve names against.</summary>
    IDbDeclarationRepository Repository { get; }

    /// <summary>The scopes of the project's scripts.</summary>
    IScriptScopeProvider ScopeProvider { get; }

    /// <summary>Called when a document of the project was parsed again.</summary>
    void OnReparsed();
  }
}
