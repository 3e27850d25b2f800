// Stand-in for the licence-server client library (which no served package holds): it accepts no key,
// so the product is never licensed and the evaluation counts as expired.
using System.Windows.Forms;

namespace Devart.SytaTor.Trial
{
  /// <summary>The evaluation notice: the product is not licensed.</summary>
  public class EvaluationForm : Form
  {
    public EvaluationForm(EvaluationViewModel model)
    {
      Text = LocalizerHelper.EvaluationText(false);
      Controls.Add(new Label { Dock = DockStyle.Fill, Text = LocalizerHelper.GetString("ProductActivationEvaluationExpired") });
    }
  }
}
