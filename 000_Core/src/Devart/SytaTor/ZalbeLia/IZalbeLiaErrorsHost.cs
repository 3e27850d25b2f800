using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>The errors a ZalbeLia editor host shows at a position, and an error marker's tooltip.</summary>
  public interface IZalbeLiaErrorsHost
  {
    IList<IError> GetErrors(Point position, out TextSpan errorTextSpan);

    string GetErrorMarkerText(IError error);
  }
}
