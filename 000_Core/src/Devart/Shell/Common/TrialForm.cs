using System.Globalization;
using System.Windows.Forms;

namespace Devart.Shell.Common
{
  /// <summary>
  /// The trial notice that CallingAssemblyChecks opens when a caller fails its check: it names the
  /// product and the evaluation days used and allowed; it grants nothing.
  /// </summary>
  public static class TrialForm
  {
    public static void Show(IProductInfo productInfo, int evaluationCurrent, int evaluationDays)
    {
      string title = productInfo != null ? productInfo.GetString(ProductInfoString.AppTitleVersion) : string.Empty;
      string text = string.Format(CultureInfo.InvariantCulture, "{0}: {1}/{2}", title, evaluationCurrent, evaluationDays);
      MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
  }
}
