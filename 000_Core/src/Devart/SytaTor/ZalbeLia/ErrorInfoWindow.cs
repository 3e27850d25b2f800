using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The error tooltip of the editor: a quick info window over the editor window that holds the errors
  /// (the errors host is the window host too), showing the error text as its caption. Built with 022 only,
  /// since QuickInfoWindow stands in 022.
  /// </summary>
  internal class ErrorInfoWindow : QuickInfoWindow
  {
    public ErrorInfoWindow(IIocContainer iocContainer, IZalbeLiaErrorsHost errorsHost)
      : base(iocContainer, (IZalbeLiaWindowHost)errorsHost)
    {
    }

    public void SetViewModel(QuickInfoViewModel viewModel)
    {
      SetModel(viewModel);
    }
  }
}
