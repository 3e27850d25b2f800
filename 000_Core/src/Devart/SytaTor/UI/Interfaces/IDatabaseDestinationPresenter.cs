namespace Devart.SytaTor.UI.Interfaces
{
  /// <summary>
  /// The presenter of a database destination control (044's DatabaseDestinationControl): the chosen database, the
  /// presenter of its database list and the label of its schema box.
  /// </summary>
  public interface IDatabaseDestinationPresenter : IDestinationPresenter
  {
    string DatabaseName { get; set; }

    IDatabaseComboBoxPresenter ComboBoxPresenter { get; }

    string SchemaLabelText { get; }

    object ValidateDatabaseName(object database);

    bool FormatEditValue(ref object value);
  }
}
