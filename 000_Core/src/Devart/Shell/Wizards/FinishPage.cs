using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// The last page of a wizard: reaching it runs the wizard (Wizard.NextPage), and it shows the
  /// run's result (the wizard's WizardResult description and summary). Only Finish, which closes
  /// the window, stays enabled on it.
  /// </summary>
  public class FinishPage : WizardPage
  {
    private TextBox tbResult;

    /// <summary>For the designer only.</summary>
    public FinishPage()
    {
      InitializeComponent();
    }

    public FinishPage(IWizard wizard)
      : base(wizard)
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      tbResult = new TextBox();
      SuspendLayout();
      tbResult.BorderStyle = BorderStyle.None;
      tbResult.Dock = DockStyle.Fill;
      tbResult.Multiline = true;
      tbResult.ReadOnly = true;
      tbResult.ScrollBars = ScrollBars.Vertical;
      tbResult.TabStop = false;
      tbResult.Name = "tbResult";
      AutoScaleDimensions = new SizeF(6F, 13F);
      Controls.Add(tbResult);
      Name = "FinishPage";
      Padding = new Padding(12);
      Size = new Size(513, 314);
      ResumeLayout(false);
    }

    /// <summary>The text shown: the result's description, then its summary.</summary>
    protected string ResultText
    {
      get { return tbResult.Text; }
      set { tbResult.Text = value; }
    }

    protected override void OnBackColorChanged(EventArgs e)
    {
      base.OnBackColorChanged(e);
      tbResult.BackColor = BackColor;
    }

    protected override void LoadStateInternal(bool reload)
    {
      base.LoadStateInternal(reload);
      Devart.Shell.Wizards.Wizard owner = Wizard as Devart.Shell.Wizards.Wizard;
      WizardResult result = owner != null ? owner.Result : null;
      StringBuilder text = new StringBuilder();
      if (result != null)
      {
        if (!string.IsNullOrEmpty(result.Description))
          text.Append(result.Description);
        if (!string.IsNullOrEmpty(result.Summary))
        {
          if (text.Length > 0)
            text.Append(Environment.NewLine).Append(Environment.NewLine);
          text.Append(result.Summary);
        }
      }
      ResultText = text.ToString().Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
      tbResult.BackColor = BackColor;
    }

    protected override void UpdateButtons()
    {
      if (Wizard == null)
        return;
      Wizard.SetButtonsState(WizardButtons.Next | WizardButtons.Prev | WizardButtons.Cancel, false);
      Wizard.SetButtonsState(WizardButtons.Finish, true);
    }
  }
}
