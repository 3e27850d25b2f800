using System;

namespace Devart.Shell
{
  /// <summary>
  /// Where a document factory's file filter is offered; filters are kept by these flags and
  /// picked for a dialog by masking.
  /// </summary>
  [Flags]
  public enum FilterUsages
  {
    None = 0x0,
    /// <summary>The Open File dialog.</summary>
    Open = 0x1,
    OpenDialog = Open,
    OpenFileDialog = Open,
    OpenDocuments = Open,
    DocumentLoad = Open,
    General = Open,
    /// <summary>Browse dialogs of the options and wizards.</summary>
    BrowseDialog = 0x2,
    /// <summary>Files searched by Find in Files.</summary>
    Search = 0x4,
    /// <summary>The "All files (*.*)" filter.</summary>
    AnyFile = 0x8,
    /// <summary>Project file filters.</summary>
    ProjectFilter = 0x10,
    DialogProjectFilter = ProjectFilter,
    c_ProjectFileFilter = 0x20,
    /// <summary>The generic filter that joins all the supported extensions.</summary>
    AppendGeneric = 0x40,
    ForceGenericFilter = 0x80,
    c_GenericFileFilter = 0x100,
    NoGeneric = 0x200,
    DialogNoAnyFileFilter = 0x400,
    WithoutAnyFileFilter = DialogNoAnyFileFilter,
    AllowMultiple = 0x800,
    All = Open | BrowseDialog | Search
  }
}
