/*
 * Panel holding two owner-drawn, sorted drop-down lists side by side, exposed read-only through
 * CbTypes and CbMembers, which are resized on every size change to split the panel's width.
 */
using System.Windows.Forms;
using System.Drawing;

namespace IF
{
    internal class CodeChooser : Panel
    {
        private ComboBox cbTypes;
        private ComboBox cbMembers;

        public CodeChooser()
        {
            InitializeComponent();
        }

        public ComboBox CbTypes
        {
            get { return cbTypes; }
            private set { cbTypes = value; }
        }

        public ComboBox CbMembers
        {
            get { return cbMembers; }
            private set { cbMembers = value; }
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);

            this.SuspendLayout();

            // Each list gets half the width minus 3, leaving a 6-pixel gap: a width of 900 gives
            // 447 per list, and cbMembers starts at 0 + 447 + 6 = 453.
            int width = Width / 2 - 3;

            cbTypes.Width = width;
            cbMembers.Width = width;
            cbMembers.Left = cbTypes.Left + width + 6;

            this.ResumeLayout();
        }

        private void InitializeComponent()
        {
            cbMembers = new ComboBox();
            cbTypes = new ComboBox();
            this.SuspendLayout();
            // 
            // CbMembers
            // 
            cbMembers.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            cbMembers.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            cbMembers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cbMembers.FormattingEnabled = true;
            cbMembers.Sorted = true;
            cbMembers.Location = new Point(464, 2);
            cbMembers.Name = "CbMembers";
            cbMembers.Size = new Size(440, 22);
            cbMembers.TabIndex = 2;
            // 
            // CbTypes
            // 
            cbTypes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            cbTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cbTypes.FormattingEnabled = true;
            cbTypes.Sorted = true;
            cbTypes.Location = new Point(0, 2);
            cbTypes.Name = "CbTypes";
            cbTypes.Size = new Size(456, 22);
            cbTypes.TabIndex = 1;
            // 
            // CodeChooser
            // 
            this.Controls.Add(cbMembers);
            this.Controls.Add(cbTypes);
            this.TabIndex = 3;
            this.ResumeLayout(false);
        }
    }
}
