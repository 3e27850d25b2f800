/*
 * Shows a caption between a previous (up arrow) and a next (down arrow) image panel, laid out left
 * to right in a flow panel. Clicks on those panels are raised again as PrevItemClick and
 * NextItemClick, with this control as the sender. The designer code creates the panels without
 * images. The constructor then loads each arrow and its pressed variant from embedded resources
 * and makes their white pixels transparent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
    [ToolboxItem(false)]
    public class CounterControl: UserControl
    {
        #region Private fields
        private System.ComponentModel.IContainer components = null;
        private CustomFlowLayoutPanel flowLayoutPanel;
        private DevExpress.XtraEditors.LabelControl lbText;
        private ImagePanel prev;
        private ImagePanel next;
        #endregion

        #region .ctor
        public CounterControl()
        {
            this.InitializeComponent();
            // Must run after InitializeComponent, which creates the prev and next panels that this
            // fills with images.
            this.InitializeButtons();
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// Text of control caption
        /// </summary>
        public string Text 
        {
            // Reads and writes the label's caption, not the text stored on the UserControl itself.
            get
            {
                return this.lbText.Text;
            }
            set
            {
                this.lbText.Text = value;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when next arrow was pressed. 
        /// </summary>
        public event EventHandler NextItemClick;
        /// <summary>
        /// Occurs when prev arrow was pressed.
        /// </summary>
        public event EventHandler PrevItemClick;
        #endregion

        #region Protected
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Copies the control's font onto the caption label, so setting Font on the control
            // also changes the caption.
            this.lbText.Font = this.Font;
        }
        #endregion
        #region Private methods
        private void InitializeButtons()
        {
		  string isup = "Images.UpArrow.bmp";
		  string isups = "Images.UpArrowSkeleton.bmp";
		  string isdn = "Images.DownArrow.bmp";
		  string isdns = "Images.DownArrowSkeleton.bmp";

		  this.next.Image = GetImage(isdn);
		  this.next.MouseDownImage = GetImage(isdns);
          this.prev.Image = GetImage(isup);
          this.prev.MouseDownImage = GetImage(isups);
        }

        /// <summary>
        /// The name must exactly match a manifest resource name in the executing assembly; for an
        /// unknown name the stream is null and the Bitmap constructor fails.
        /// </summary>
        private Image GetImage(string name)
        {
			Bitmap bmp = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
			// Only pixels that are exactly white become transparent, so just the arrow shape is
			// drawn.
			bmp.MakeTransparent(Color.White);
			return bmp;
        }
        #endregion

        /// <summary>
        /// The panel is replaced as sender by this control, and the event args pass through
        /// unchanged; nothing is raised when no handler is attached.
        /// </summary>
        private void next_PanelClick(object sender, EventArgs e)
        {
            if (NextItemClick != null)
            {
                NextItemClick(this, e);
            }
        }

        private void prev_PanelClick(object sender, EventArgs e)
        {
            if (PrevItemClick != null)
            {
                PrevItemClick(this, e);
            }
        }

        /// <summary>
        /// Releases the resources used by the control.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Both arrow panels start with null images and zero size until InitializeButtons runs;
        /// GrowAndShrink autosizing lets the control take the size of its flow content.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel = new CustomFlowLayoutPanel();
            this.prev = new ImagePanel();
            this.lbText = new DevExpress.XtraEditors.LabelControl();
            this.next = new ImagePanel();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.Controls.Add(this.prev);
            this.flowLayoutPanel.Controls.Add(this.lbText);
            this.flowLayoutPanel.Controls.Add(this.next);
            this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(47, 13);
            this.flowLayoutPanel.TabIndex = 0;
            // 
            // prev
            // 
            this.prev.Image = null;
            this.prev.Location = new System.Drawing.Point(3, 3);
            this.prev.MouseDownImage = null;
            this.prev.Name = "prev";
            this.prev.Size = new System.Drawing.Size(0, 0);
            this.prev.TabIndex = 1;
            this.prev.PanelClick += new System.EventHandler(this.prev_PanelClick);
            // 
            // lbText
            // 
            this.lbText.AutoSize = true;
            this.lbText.Location = new System.Drawing.Point(6, 0);
            this.lbText.Margin = new System.Windows.Forms.Padding(0);
            this.lbText.Name = "label1";
            this.lbText.Size = new System.Drawing.Size(35, 13);
            this.lbText.TabIndex = 0;
            // 
            // next
            // 
            this.next.Image = null;
            this.next.Location = new System.Drawing.Point(44, 3);
            this.next.MouseDownImage = null;
            this.next.Name = "next";
            this.next.Size = new System.Drawing.Size(0, 0);
            this.next.TabIndex = 2;
            this.next.PanelClick += new System.EventHandler(this.next_PanelClick);
            // 
            // CounterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.flowLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CounterControl";
            this.Size = new System.Drawing.Size(47, 13);
            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
