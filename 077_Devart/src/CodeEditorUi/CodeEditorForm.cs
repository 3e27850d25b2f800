/*
 * Hosts an SQL text editor in a resizable OK/Cancel dialog. The constructor gets the editor from
 * the shared service manager and docks it in the panel that fills the stretching middle row of the
 * layout. Caption sets the window title, and CodeDescription sets the label above the editor.
 * Because the buttons carry DialogResult values and are the accept and cancel buttons, ShowDialog
 * returns OK or Cancel as pressed, and callers then read the text through Editor.
 */
using DevExpress.XtraEditors;
using Devart.Shell;
using System.Windows.Forms;

namespace CodeEditorUi
{
    internal class CodeEditorForm : Devart.Shell.Controls.SizeableDialog, Devart.Shell.ICodeEditorForm
    {
        #region Fields

        private LabelControl lbCaption;
        private readonly Control editorControl;
        private TableLayoutPanel tlpLayout;
        private Panel pnEditor;
        private SimpleButton btCancel;
        private SimpleButton btOK;

        #endregion

        #region Constructors

        public CodeEditorForm()
        {
            InitializeComponent();

            btOK.Text = Devart.Shell.GlossaryRes.OkButton;
            btCancel.Text = Devart.Shell.GlossaryRes.CancelButton;

            // The created object is cast both to ICodeEditor and to Control, so any editor lacking
            // either type throws InvalidCastException here.
            ICodeEditor editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Sql, null);
            editorControl = (Control)editor;
            editorControl.Dock = DockStyle.Fill;
            pnEditor.Controls.Add(editorControl);
        }

        #endregion

        #region Designer

        private void InitializeComponent()
        {
            this.lbCaption = new DevExpress.XtraEditors.LabelControl();
            this.btOK = new DevExpress.XtraEditors.SimpleButton();
            this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.pnEditor = new System.Windows.Forms.Panel();
            this.tlpLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbCaption
            // 
            this.tlpLayout.SetColumnSpan(this.lbCaption, 2);
            this.lbCaption.Location = new System.Drawing.Point(3, 0);
            this.lbCaption.Margin = new System.Windows.Forms.Padding(3, 0, 0, 8);
            this.lbCaption.Name = "lbCaption";
            this.lbCaption.Size = new System.Drawing.Size(0, 13);
            this.lbCaption.TabIndex = 0;
            // 
            // btOK
            // 
            this.btOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(585, 392);
            this.btOK.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 25);
            this.btOK.TabIndex = 2;
            // 
            // tlpLayout
            // 
            this.tlpLayout.ColumnCount = 2;
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.Controls.Add(this.btOK, 0, 2);
            this.tlpLayout.Controls.Add(this.btCancel, 1, 2);
            this.tlpLayout.Controls.Add(this.lbCaption, 0, 0);
            this.tlpLayout.Controls.Add(this.pnEditor, 0, 1);
            this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLayout.Location = new System.Drawing.Point(8, 8);
            this.tlpLayout.Name = "tlpLayout";
            this.tlpLayout.RowCount = 3;
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.Size = new System.Drawing.Size(743, 417);
            this.tlpLayout.TabIndex = 5;
            // 
            // btCancel
            // 
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(668, 392);
            this.btCancel.Margin = new System.Windows.Forms.Padding(0);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 25);
            this.btCancel.TabIndex = 3;
            // 
            // pnEditor
            // 
            this.pnEditor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tlpLayout.SetColumnSpan(this.pnEditor, 2);
            this.pnEditor.Location = new System.Drawing.Point(0, 20);
            this.pnEditor.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.pnEditor.Name = "pnEditor";
            this.pnEditor.Size = new System.Drawing.Size(743, 364);
            this.pnEditor.TabIndex = 5;
            // 
            // CodeEditorForm
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(759, 433);
            this.Controls.Add(this.tlpLayout);
            this.MinimumSize = new System.Drawing.Size(320, 200);
            this.Name = "CodeEditorForm";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.tlpLayout.ResumeLayout(false);
            this.tlpLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string CodeDescription
        {
            get { return lbCaption.Text; }
            set { lbCaption.Text = value; }
        }

        string Devart.Shell.ICodeEditorForm.HelpKeyword
        {
            get { return base.HelpKeyword; }
            set { base.HelpKeyword = value; }
        }

        /// <summary>
        /// Returns the same instance placed in the panel.
        /// </summary>
        public ICodeEditor Editor
        {
            get { return (ICodeEditor)editorControl; }
        }

        #endregion

        #region Methods

        DialogResult Devart.Shell.ICodeEditorForm.ShowDialog()
        {
            return base.ShowDialog();
        }
        #endregion
    }
}
