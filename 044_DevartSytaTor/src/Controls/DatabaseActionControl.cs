/*
 * Lays the action control out as a one-column, two-row table: a borderless content panel fills the
 * percent-sized top row, and a DatabaseActionButtonsPanel sits in the auto-sized bottom row.
 * Owners put their view into Content and wire up commands through Buttons.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Devart.SytaTor.Controls
{
    /// <summary>
    /// Represents a database action control's core layout: a content panel with a buttons panel below it.
    /// </summary>
    public class DatabaseActionControl : DevExpress.XtraEditors.XtraUserControl
    {
        #region Fields

        /// <summary>
        /// Required designer variable.
        /// </summary>		
        private Container components;
        /// <summary>
        /// The second row has a default style, so it sizes to the buttons panel and the first row
        /// takes the remaining height.
        /// </summary>
        private TableLayoutPanel tlpLayout;
        private PanelControl contentPlaceholder;
        private DatabaseActionButtonsPanel pnButtons;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseActionControl"/> class.
        /// </summary>
        public DatabaseActionControl()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets panel with buttons.
        /// </summary>
        public DatabaseActionButtonsPanel Buttons
        {
            get { return pnButtons; }
        }

        /// <summary>
        /// Gets panel for a content.
        /// </summary>
        public PanelControl Content
        {
            get { return contentPlaceholder; }
        }
        #endregion Properties

        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; the child controls are released by the
            // base class through the Controls collection.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            tlpLayout = new System.Windows.Forms.TableLayoutPanel();
            contentPlaceholder = new DevExpress.XtraEditors.PanelControl();
            pnButtons = new DatabaseActionButtonsPanel();
            tlpLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(contentPlaceholder)).BeginInit();
            SuspendLayout();
            // 
            // tlpLayout
            // 
            tlpLayout.AutoSize = true;
            tlpLayout.ColumnCount = 1;
            tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tlpLayout.Controls.Add(contentPlaceholder, 0, 0);
            tlpLayout.Controls.Add(pnButtons, 0, 1);
            tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            tlpLayout.Location = new System.Drawing.Point(0, 0);
            tlpLayout.Margin = new System.Windows.Forms.Padding(0);
            tlpLayout.Name = "tlpLayout";
            tlpLayout.RowCount = 2;
            tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tlpLayout.Size = new System.Drawing.Size(316, 103);
            tlpLayout.TabIndex = 3;
            // 
            // contentPlaceholde
            // 
            contentPlaceholder.AutoSize = true;
            contentPlaceholder.BorderStyle = BorderStyles.NoBorder;
            contentPlaceholder.Dock = System.Windows.Forms.DockStyle.Fill;
            contentPlaceholder.Location = new System.Drawing.Point(0, 0);
            contentPlaceholder.Margin = new System.Windows.Forms.Padding(0);
            contentPlaceholder.Name = "contentPlaceholder";
            contentPlaceholder.Size = new System.Drawing.Size(316, 63);
            contentPlaceholder.TabIndex = 1;
            // 
            // pnButtons
            // 
            pnButtons.AutoSize = true;
            pnButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnButtons.Location = new System.Drawing.Point(0, 63);
            pnButtons.Margin = new System.Windows.Forms.Padding(0);
            pnButtons.Name = "pnButtons";
            pnButtons.Size = new System.Drawing.Size(316, 40);
            pnButtons.TabIndex = 2;
            // 
            // DatabaseActionControl
            // 
            Controls.Add(tlpLayout);
            Name = "DatabaseActionControl";
            Size = new System.Drawing.Size(316, 103);
            tlpLayout.ResumeLayout(false);
            tlpLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(contentPlaceholder)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
