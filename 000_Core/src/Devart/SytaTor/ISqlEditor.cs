using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A SQL editor that the studio's COM service makes for a designer to place in its own window.
  /// </summary>
  public interface ISqlEditor
  {
    void SetConnection(string connectionString);

    bool Modified { get; set; }

    IntPtr Handle { get; }

    string Text { get; set; }

    bool ReadOnly { get; set; }
  }
}
