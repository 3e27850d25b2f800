/*
 * A resizable dialog that wraps the proxy editor control with OK and Cancel buttons, which close
 * it with their dialog results. ProxyInfo keeps no copy of its own: reading or writing it goes
 * straight to the editor control's binding model. Localized texts are applied after the layout is
 * built.
 */
using System.Windows.Forms;
using Devart.SytaTor.VersionControl.UI;
using Devart.Shell.Controls;

namespace Devart.SytaTor.VersionControl.Controls
{
  public class ProxyEditorForm : SizeableDialog
  {
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel tlpMain;

    private DevExpress.XtraEditors.SimpleButton btCancel;
    private DevExpress.XtraEditors.SimpleButton btOK;
    private ProxyEditorControl proxyEditorControl;

    public ProxyEditorForm()
    {
      InitializeComponent();
      // Must follow InitializeComponent, which creates the buttons and gives them English texts
      // that these resource strings then replace.
      InitializeResources();
    }

    public ProxyInfo ProxyInfo 
    {
      get
      { 
        // The value lives only in the editor control's model, so this getter returns whatever that
        // model currently holds.
        return proxyEditorControl.BindingValue.ProxyInfo;
      }
      set
      {
        proxyEditorControl.BindingValue.ProxyInfo = value;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.btOK = new DevExpress.XtraEditors.SimpleButton();
      this.proxyEditorControl = new ProxyEditorControl();
      this.tlpMain.SuspendLayout();
      this.SuspendLayout();
      this.tlpMain.ColumnCount = 3;
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpMain.Controls.Add(this.btCancel, 2, 1);
      this.tlpMain.Controls.Add(this.btOK, 1, 1);
      this.tlpMain.Controls.Add(this.proxyEditorControl, 0, 0);
      this.tlpMain.Dock = DockStyle.Fill;
      this.tlpMain.Location = new System.Drawing.Point(0, 0);
      this.tlpMain.Name = "tlpMain";
      this.tlpMain.RowCount = 2;
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.tlpMain.Size = new System.Drawing.Size(329, 123);
      this.tlpMain.TabIndex = 0;
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(246, 92);
      this.btCancel.Margin = new System.Windows.Forms.Padding(0, 0, 8, 8);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 1;
      this.btCancel.Text = "Cancel";

      this.btOK.DialogResult = DialogResult.OK;
      this.btOK.Location = new System.Drawing.Point(163, 92);
      this.btOK.Margin = new System.Windows.Forms.Padding(0, 0, 8, 8);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(75, 23);
      this.btOK.TabIndex = 0;
      this.btOK.Text = "OK";

      this.proxyEditorControl.AutoSize = true;
      this.proxyEditorControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpMain.SetColumnSpan(this.proxyEditorControl, 3);
      this.proxyEditorControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.proxyEditorControl.Location = new System.Drawing.Point(0, 0);
      this.proxyEditorControl.Margin = new System.Windows.Forms.Padding(0, 0, 8, 8);
      this.proxyEditorControl.Name = "proxyEditorControl";
      this.proxyEditorControl.Size = new System.Drawing.Size(321, 84);
      this.proxyEditorControl.TabIndex = 2;

      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      ClientSize = new System.Drawing.Size(329, 123);
      Controls.Add(tlpMain);
      MaximumSize = new System.Drawing.Size(1600, 162);
      MinimumSize = new System.Drawing.Size(345, 162);
      Name = "ProxyEditorForm";
      Text = "Proxy settings";
      this.tlpMain.ResumeLayout(false);
      this.tlpMain.PerformLayout();
      this.ResumeLayout(false);
    }

    private void InitializeResources()
    {
      this.btCancel.Text = Devart.SytaTor.VersionControlRes.ProxyEditorForm_btCancel_Text;
      this.btOK.Text = Devart.SytaTor.VersionControlRes.ProxyEditorForm_btOK_Text;
      this.Text = Devart.SytaTor.VersionControlRes.ProxyEditorForm_this_Text;
    }
  }
}
