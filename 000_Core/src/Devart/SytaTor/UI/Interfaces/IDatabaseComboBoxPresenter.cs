using System.Collections;

namespace Devart.SytaTor.UI.Interfaces
{
  /// <summary>
  /// The presenter of a database list: the names of the databases of its connection and the prompt shown while none is chosen.
  /// </summary>
  public interface IDatabaseComboBoxPresenter
  {
    IDataConnectionSupport ConnectionSupport { get; set; }

    ICollection GetDatabaseNames(bool forceRefresh);

    string NullValuePromptText { get; }
  }
}
