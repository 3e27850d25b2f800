using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.SourceControl.Presenters;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.SourceControl.Views
{
  /// <summary>
  /// The activity view's "Associate with Work Items" button of a TFS link: it drops down the work item picker
  /// (TfsAssociateTaskControl) on the document's model, and when the picker closes the rows chosen are taken into
  /// the model for the next commit.
  /// </summary>
  internal class TfsAssociateTaskDropDownButton : DropDownButton
  {
    private readonly PopupControlContainer popup = new PopupControlContainer();
    private readonly TfsAssociateTaskControl control = new TfsAssociateTaskControl();

    public TfsAssociateTaskDropDownButton()
    {
      ActAsDropDown = true;
      control.Dock = DockStyle.Fill;
      popup.Size = new Size(560, 220);
      popup.Controls.Add(control);
      popup.CloseUp += (sender, e) =>
      {
        control.CloseUp();
        if (control.ViewModel != null)
          control.ViewModel.AcceptChanges();
      };
      DropDownControl = popup;
    }

    /// <summary>Starts the picker afresh on the model (after each commit too).</summary>
    public void Initialize(SourceControlModel model)
    {
      control.ViewModel = new TfsAssociatedTasksViewModel(model);
    }
  }
}
