using System;
using System.Windows.Forms;
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.UI.Interfaces
{
  /// <summary>
  /// The presenter of a destination control (044's DestinationControl): its connection and server version, and the copy
  /// and comparison of the connection between destinations.
  /// </summary>
  public interface IDestinationPresenter
  {
    IDataConnection Connection { get; set; }

    string ServerVersionText { get; }

    IDataConnectionSupport ConnectionSupport { get; }

    bool IsValid { get; }

    bool NeedChangeProvider(IMetadataProvider provider);

    void SetupContent(IDestination target, IDestination source);

    bool ContentEquals(IDestination target);

    void ModifyConnection(IWin32Window window, IWin32Window owner);

    event EventHandler ConnectionSupportStateChanged;
  }
}
