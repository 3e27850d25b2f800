using System.Windows.Forms;

namespace Devart.Shell
{
    internal class NavigationBar : Panel
    {
        private ComboBox m_cbMembers;
        private ComboBox m_cbTypes;

        public NavigationBar()
        {
            InitializeComponent();
        }

        public ComboBox CbTypes
        {
            get { return m_cbTypes; }
            private set { m_cbTypes = value; }
        }

        public ComboBox CbMembers
        {
            get { return m_cbMembers; }
            private set { m_cbMembers = value; }
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            SuspendLayout();
            var newWidth = Width / 2 - 3;
            CbTypes.Width = newWidth;
            CbMembers.Width = newWidth;
            CbMembers.Left = CbTypes.Left + newWidth + 6;
            ResumeLayout();
        }

        private void InitializeComponent()
        {
            m_cbMembers = new ComboBox();
            m_cbTypes = new ComboBox();
            this.SuspendLayout();
            // 
            // m_cbMembers
            // 
            this.m_cbMembers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cbMembers.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_cbMembers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbMembers.FormattingEnabled = true;
            this.m_cbMembers.Sorted = true;
            this.m_cbMembers.Location = new System.Drawing.Point(464, 2);
            this.m_cbMembers.Name = "CbMembers";
            this.m_cbMembers.Size = new System.Drawing.Size(440, 22);
            this.m_cbMembers.TabIndex = 2;
            // 
            // m_cbTypes
            // 
            this.m_cbTypes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.m_cbTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbTypes.FormattingEnabled = true;
            this.m_cbTypes.Sorted = true;
            this.m_cbTypes.Location = new System.Drawing.Point(0, 2);
            this.m_cbTypes.Name = "CbTypes";
            this.m_cbTypes.Size = new System.Drawing.Size(456, 22);
            this.m_cbTypes.TabIndex = 1;
            // 
            // NavigationBar
            // 
            this.Controls.Add(this.m_cbMembers);
            this.Controls.Add(this.m_cbTypes);
            this.TabIndex = 3;
            this.ResumeLayout(false);

        }
    }
}
