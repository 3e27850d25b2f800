namespace Devart.SytaTor
{
  /// <summary>Makes the documents' Data views and holds the shell's data window (the view results may be redirected to).</summary>
  [System.Runtime.InteropServices.Guid("95FD0A82-4B07-4032-8A4D-F5C2CC50DF2A")]
  public interface IDataViewService
  {
    IDataView CreateDataView();

    /// <summary>A grid editor of one table with its toolbar, on the given option group (the grid's formats).</summary>
    IDataTableEditor CreateDataTableEditor(bool readOnly, Devart.Shell.IOptionGroup options, bool showToolbar);

    /// <summary>The data window's view; null while the shell has none.</summary>
    IDataView DefaultDataView { get; }

    /// <summary>The data control whose large-object values the data viewer window shows; null: none.</summary>
    ILobDataProvider ActiveLobDataControl { get; set; }
  }
}
