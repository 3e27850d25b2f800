using System;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  /// <summary>A designer page as its document shows it: a view's name, title, contexts and image.</summary>
  public interface IEditorPageInfo
  {
    string Name { get; }

    string Title { get; }

    string UIContext { get; }

    string ShortcutContext { get; }

    int ImageId { get; }

    IEditorPage EditorPage { get; }

    bool VisibleByDefault { get; }
  }
}
