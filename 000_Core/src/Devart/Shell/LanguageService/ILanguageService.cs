using System;

namespace Devart.Shell.LanguageService
{
  /// <summary>
  /// The syntax support of one language, as a module gives it to the language supplier service
  /// (ILanguagesSupplierService.GetLanguageService): its id and its syntax schema.
  /// </summary>
  public interface ILanguageService
  {
    /// <summary>The id that the language service is registered and asked for under.</summary>
    Guid Id { get; }

    /// <summary>The language's syntax schema; the language's own schema type (a SQL dialect's joins, ...).</summary>
    object SyntaxSchema { get; }

    /// <summary>A new language source for a code editor of this language.</summary>
    IEditorSource CreateSource();

    /// <summary>The rules of the language's object names (quoting, validation), as the rename dialogs use them.</summary>
    Devart.SytaTor.ISchemaObjectNameConverter NameConverter { get; }
  }
}
