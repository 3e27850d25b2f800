/*
 * Backs a single-field page for editing a security object's name. The constructor lays out a label
 * and a text box and then puts in the localized label text. LoadToControlsInternal fills the box
 * from the object and locks it once the object exists. Each text change is copied straight to
 * LocalObject.Name.
 */
using System;

namespace GeneralEditors
{
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Security;
using Devart.SytaTor.Security.MySql;

using Devart.Shell;

using Devart.SytaTor;
using DevExpress.XtraEditors;

internal class GeneralEditorPage : SecurityEditorPage
{
    private System.Windows.Forms.TableLayoutPanel tlpRole;
    private DevExpress.XtraEditors.LabelControl lblName;
    private DevExpress.XtraEditors.TextEdit edName;

    public GeneralEditorPage()
    {
        InitializeComponent();
        // Runs after InitializeComponent so that the resource string replaces the designer's
        // "&Name:" label text.
        LocalizeComponent();
    }

    public override string Id
    {
        get { return "General"; }
    }

    protected override void LoadToControlsInternal(DbObject obj)
    {
        base.LoadToControlsInternal(obj);

        edName.Text = obj.Name;
        // The name can be edited only while IsNotCreated is true, so the text box is disabled for
        // objects that already exist.
        edName.Enabled = obj.IsNotCreated;
    }

    private void edName_TextChanged(object sender, EventArgs e)
    {
        // Every change is copied at once, so LocalObject always holds the current text.
        LocalObject.Name = edName.Text;
    }
 
    private System.ComponentModel.IContainer components = null;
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
        this.tlpRole = new System.Windows.Forms.TableLayoutPanel();
        this.lblName = new DevExpress.XtraEditors.LabelControl();
        this.edName = new DevExpress.XtraEditors.TextEdit();
        this.tlpRole.SuspendLayout();
        this.SuspendLayout();
        // tlpRole
        this.tlpRole.AutoSize = true;
        this.tlpRole.ColumnCount = 3;
        this.tlpRole.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        this.tlpRole.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tlpRole.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.tlpRole.Controls.Add(this.lblName, 0, 0);
        this.tlpRole.Controls.Add(this.edName, 1, 0);

        this.tlpRole.Dock = System.Windows.Forms.DockStyle.Top;
        this.tlpRole.Location = new System.Drawing.Point(4, 4);
        this.tlpRole.Name = "tlpRole";
        this.tlpRole.Padding = new System.Windows.Forms.Padding(4);
        this.tlpRole.RowCount = 1;
        this.tlpRole.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.tlpRole.TabIndex = 3;
        // lblName
        this.lblName.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblName.AutoSize = true;
        this.lblName.Location = new System.Drawing.Point(0, 0);
        this.lblName.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
        this.lblName.Name = "lblName";
        this.lblName.Size = new System.Drawing.Size(41, 13);
        this.lblName.TabIndex = 0;
        this.lblName.Text = "&Name:";
        // edName
        this.edName.Dock = System.Windows.Forms.DockStyle.Fill;
        this.edName.Location = new System.Drawing.Point(45, 0);
        this.edName.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
        this.edName.Name = "edName";
        this.edName.Size = new System.Drawing.Size(383, 21);
        this.edName.TabIndex = 2;
        this.edName.TextChanged += new System.EventHandler(this.edName_TextChanged);
        // MySqlRoleEditorPage
        this.Controls.Add(this.tlpRole);
        this.Margin = new System.Windows.Forms.Padding(0);
        this.Name = "MySqlRoleEditorPage";
        this.Padding = new System.Windows.Forms.Padding(4);
        this.Size = new System.Drawing.Size(823, 454);
        this.tlpRole.ResumeLayout(false);
        this.tlpRole.PerformLayout();
        this.ResumeLayout(false);
    }

    void LocalizeComponent()
    {
        lblName.Text = MySqlSecurityManagerRes.MySqlRoleGeneralEditorPage_lblName_Text;
    }
}
}
