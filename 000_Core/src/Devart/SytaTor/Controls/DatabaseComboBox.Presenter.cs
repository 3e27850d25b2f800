using Devart.SytaTor.UI.Interfaces;

namespace Devart.SytaTor.Controls
{
  /// <summary>
  /// The presenter of the database list (built with 035's DatabaseComboBox, which is built with 001):
  /// when set, the list's database names come from it (for the combo's connection).
  /// </summary>
  public partial class DatabaseComboBox
  {
    private IDatabaseComboBoxPresenter presenter;

    public IDatabaseComboBoxPresenter Presenter
    {
      get { return presenter; }
      set { presenter = value; }
    }
  }
}
