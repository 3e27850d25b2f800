using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using Devart.Shell.Controls;

namespace Devart.SytaTor.UI
{
  /// <summary>
  /// The layout of the dialog that saves the options profile under a new name and file (043's SaveProfileAsDialog binds
  /// its view model to it): the name, the file with its browse button, the "set active" check, OK and Cancel, an error
  /// provider and the MVVM context.
  /// </summary>
  internal class SaveProfileAsDialogBase : SizeableDialog
  {
    private readonly IContainer components = new Container();
    protected readonly MVVMContext _mvvmContext;
    protected readonly DXErrorProvider _errorProvider;
    protected readonly TextEdit teName = new TextEdit();
    protected readonly ButtonEdit tbFile = new ButtonEdit();
    protected readonly CheckEdit cbActivate = new CheckEdit();
    protected readonly SimpleButton btOK = new SimpleButton();
    protected readonly SimpleButton btCancel = new SimpleButton();

    public SaveProfileAsDialogBase()
    {
      _mvvmContext = new MVVMContext(components);
      _mvvmContext.ContainerControl = this;
      _errorProvider = new DXErrorProvider(components);
      _errorProvider.ContainerControl = this;
      tbFile.Properties.Buttons.Add(new EditorButton());
      cbActivate.Properties.Caption = UIRes.NewProfileDialog_chbActivate_Properties_Caption;
      btOK.Text = UIRes.NewProfileDialog_btOk_Text;
      btCancel.Text = UIRes.NewProfileDialog_btCancel_Text;
      btCancel.DialogResult = DialogResult.Cancel;
      CancelButton = btCancel;
      TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 4, Padding = new Padding(12) };
      table.ColumnStyles.Add(new ColumnStyle());
      table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
      table.Controls.Add(new LabelControl { Text = UIRes.NewProfileDialog_lbProfileName_Text, Anchor = AnchorStyles.Left }, 0, 0);
      table.Controls.Add(teName, 1, 0);
      table.Controls.Add(new LabelControl { Text = UIRes.NewProfileDialog_lbPath_Text, Anchor = AnchorStyles.Left }, 0, 1);
      table.Controls.Add(tbFile, 1, 1);
      table.Controls.Add(cbActivate, 1, 2);
      FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
      buttons.Controls.Add(btCancel);
      buttons.Controls.Add(btOK);
      teName.Dock = tbFile.Dock = DockStyle.Fill;
      Controls.Add(table);
      Controls.Add(buttons);
      ClientSize = new Size(354, 140);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        components.Dispose();
      base.Dispose(disposing);
    }
  }
}
