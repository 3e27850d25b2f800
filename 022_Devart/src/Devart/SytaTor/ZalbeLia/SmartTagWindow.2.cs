/*
 * A borderless information window whose only child is a docked label that accepts HTML strings.
 * AutoSize with GrowAndShrink makes the window follow the label's size, and DisplayText and Font
 * forward to the label. ShowMode reports Pinned.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class SmartTagWindow : InformationWindow
    {
        private IContainer components;
        private LabelControl lbText;

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base class
        /// release the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout is suspended while properties are set, then resumed and performed once at the
        /// end. The padding leaves 5 pixels on each side and 3 pixels top and bottom around the
        /// label.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbText = new LabelControl();
            base.SuspendLayout();
            this.lbText.BackColor = Color.Transparent;
            this.lbText.Dock = DockStyle.Fill;
            this.lbText.Location = new Point(0, 0);
            this.lbText.Name = "lbText";
            this.lbText.Size = new Size(0x23, 13);
            this.lbText.TabIndex = 0;
            this.lbText.AllowHtmlString = true;
            this.lbText.Appearance.Options.UseTextOptions = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            base.Padding = new Padding(5, 3, 5, 3);
            base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            base.ClientSize = new Size(0x15, 0x10);
            base.Controls.Add(this.lbText);
            base.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SmartTagWindow";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public SmartTagWindow() : base(null)
        {
            this.InitializeComponent();
        }

        public override WindowShowMode ShowMode => 
            WindowShowMode.Pinned;

        public override Font Font
        {
            get => 
                base.Font;
            set
            {
                // The value is assigned to the label first and then to the form, so both always
                // share one font.
                base.Font = this.lbText.Font = value;
            }
        }

        public string DisplayText
        {
            get => 
                this.lbText.Text;
            set
            {
                this.lbText.Text = value;
            }
        }
    }
}
