using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// The About dialog: the product's logo, name, version, copyright and trial state, closed with
  /// OK.
  /// </summary>
  public class AboutForm : Form
  {
    private readonly PictureBox pbLogo = new PictureBox();
    private readonly Label lbProduct = new Label();
    private readonly Label lbVersion = new Label();
    private readonly Label lbCopyright = new Label();
    private readonly Label lbEvaluation = new Label();
    private readonly Button btOk = new Button();

    public AboutForm(AboutFormInitParameters parameters)
    {
      Text = "About " + parameters.ProductName;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(420, 230);

      pbLogo.SetBounds(12, 12, 396, 64);
      pbLogo.SizeMode = PictureBoxSizeMode.Zoom;
      pbLogo.Image = parameters.Logo;
      pbLogo.Visible = parameters.Logo != null;

      lbProduct.SetBounds(12, 86, 396, 20);
      lbProduct.Font = new Font(Font, FontStyle.Bold);
      lbProduct.Text = parameters.ProductName;
      lbVersion.SetBounds(12, 110, 396, 20);
      lbVersion.Text = parameters.Version == null ? string.Empty : "Version " + parameters.Version;
      lbCopyright.SetBounds(12, 134, 396, 20);
      lbCopyright.Text = parameters.Copyright;
      lbEvaluation.SetBounds(12, 158, 396, 20);
      lbEvaluation.Text = parameters.Evaluation;
      lbEvaluation.Visible = !string.IsNullOrEmpty(parameters.Evaluation);

      btOk.Text = "OK";
      btOk.DialogResult = DialogResult.OK;
      btOk.SetBounds(333, 195, 75, 23);
      AcceptButton = btOk;
      CancelButton = btOk;

      Controls.AddRange(new Control[] { pbLogo, lbProduct, lbVersion, lbCopyright, lbEvaluation, btOk });
    }

    /// <summary>Shows the About dialog of the product modally over the main window.</summary>
    public static void Show(ref AboutFormInitParameters parameters)
    {
      using (AboutForm form = new AboutForm(parameters))
      {
        form.ShowDialog(ServiceManager.MainWindow);
      }
    }
  }
}
