using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// An entry of the error list: what went wrong, where (document moniker and 1-based
  /// line and column), and who reported it.
  /// </summary>
  public interface IError
  {
    ErrorCategory Category { get; }

    string Description { get; }

    string Moniker { get; set; }

    /// <summary>The place shown in the error list's location column.</summary>
    string Location { get; set; }

    /// <summary>1-based line; 0 when the error has no position.</summary>
    int Line { get; }

    /// <summary>1-based column; 0 when the error has no position.</summary>
    int Column { get; }

    TextSpan Span { get; }

    IErrorProvider ErrorProvider { get; set; }

    Guid EditorFactoryId { get; set; }

    /// <summary>The text markers that show this error in an editor.</summary>
    List<ITextMarker> Markers { get; }

    object Tag { get; set; }
  }
}
