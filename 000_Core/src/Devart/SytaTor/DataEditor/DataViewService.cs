namespace Devart.SytaTor.DataEditor
{
  /// <summary>Makes each document's Data view as a result grid; the studio has no data window to redirect results to.</summary>
  public sealed class DataViewService : IDataViewService
  {
    public IDataView CreateDataView()
    {
      return new DataViewControl();
    }

    public IDataTableEditor CreateDataTableEditor(bool readOnly, Devart.Shell.IOptionGroup options, bool showToolbar)
    {
      return new DataTableEditorControl();
    }

    public IDataView DefaultDataView
    {
      get { return null; }
    }

    public ILobDataProvider ActiveLobDataControl { get; set; }
  }
}
