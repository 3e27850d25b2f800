/*
 * Shows a resizable, padded dialog filled by a single list view and exposes the window chosen in
 * that view through SelectedWindow. The designer caption is replaced by a localized string after
 * setup.
 */
namespace fE2I
{
    using System.ComponentModel;
    using DevExpress.XtraEditors;
    using Devart.Shell;
    using System.Diagnostics.CodeAnalysis;

    // This window is serving for displaying recently opened documents.
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal class OpenWindowDialog : XtraForm
    {
        private IContainer components = null;
        private jQAE view;

        public OpenWindowDialog()
        {
            InitializeComponent();
            LocalizeComponent();
        }

        /// <summary>
        /// Reads the current selection from the hosted view on each access.
        /// </summary>
        public IWindow SelectedWindow => view.iQAx();

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            view = new jQAE();
            this.SuspendLayout();

            // View
            view.Dock = System.Windows.Forms.DockStyle.Fill;
            view.Location = new System.Drawing.Point(0, 0);
            view.MinimumSize = new System.Drawing.Size(400, 200);
            view.Name = "View";
            view.Size = new System.Drawing.Size(584, 311);
            view.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 311);
            this.Padding = new System.Windows.Forms.Padding(8);
            this.Controls.Add(this.view);
            this.MinimumSize = new System.Drawing.Size(600, 350);
            this.Name = "OpenWindowDialog";
            this.ShowIcon = false;
            this.Text = "Windows";
            this.ResumeLayout(false);
        }

        private void LocalizeComponent(){
            Text = ShellRes.WindowsForm_this_Text;
        }
    }
}
