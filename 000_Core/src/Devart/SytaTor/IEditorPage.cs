using System;

namespace Devart.SytaTor
{
  /// <summary>A page (control) of an object designer.</summary>
  public interface IEditorPage
  {
    string Id { get; }

    bool Visible { get; set; }

    void Activate();

    /// <summary>Writes the page's controls into the local object.</summary>
    void SaveControlsState();
  }
}
