using System;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// One statement of a script: its text, kind, length and where it starts (line and position).
  /// </summary>
  public interface ISqlStatement
  {
    string Text { get; }

    SqlStatementType StatementType { get; }

    int Length { get; }

    int LineNumber { get; }

    int LinePosition { get; }
  }
}
