using System;
using System.Collections.Generic;
using System.Threading;
using Devart.Shell;

namespace rc
{
  /// <summary>
  /// A list command as popup bars use it: its items, loaded on demand, the selected one, and the
  /// list control that shows them.
  /// </summary>
  internal interface IPopupListCommand : IListCommand, ICommand
  {
    bool LoadAsync { get; }

    Action<IListCommandLoadParams> LoadAction { get; }

    IEnumerable<object> Items { get; }

    object SelectedItem { get; }

    void LoadItems(CancellationToken cancellationToken);

    /// <summary>
    /// Attaches the list control that shows this command's items.
    /// </summary>
    void GWg(ListPopupListControl control);
  }
}
