/*
 * Lays out a panel with two sorted, owner-drawn drop-down lists, types on the left and members on
 * the right, and keeps them splitting the panel width on resize.
 */
using System;
using System.Windows.Forms;

namespace Devart.Shell.UI
{
    /// <summary>
    /// Panel with type and member drop-down lists
    /// </summary>
    internal class JSONEditor : Panel
    {
        ComboBox m_typesCombobox;
        ComboBox m_membersCombobox;

        public JSONEditor()
        {
            InitializeComponent();
        }

        public ComboBox CbTypes
        {
            get { return m_typesCombobox; }
            private set { m_typesCombobox = value; }
        }

        public ComboBox CbMembers
        {
            get { return m_membersCombobox; }
            private set { m_membersCombobox = value; }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            this.SuspendLayout();
            // Each list gets half the width less 3 with a 6-pixel gap, e.g. a 900-pixel panel
            // gives two 447-pixel lists, members starting at 453.
            int width = this.Width / 2 - 3;

            CbTypes.Width = width;
            CbMembers.Width = width;
            CbMembers.Left = CbTypes.Left + width + 6;
            this.ResumeLayout();
        }

        private void InitializeComponent()
        {
            this.CbMembers = new System.Windows.Forms.ComboBox();
            this.CbTypes = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // CbMembers
            // 
            this.CbMembers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CbMembers.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.CbMembers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbMembers.FormattingEnabled = true;
            this.CbMembers.Sorted = true;
            this.CbMembers.Location = new System.Drawing.Point(464, 2);
            this.CbMembers.Name = "CbMembers";
            this.CbMembers.Size = new System.Drawing.Size(440, 22);
            this.CbMembers.TabIndex = 2;
            // 
            // CbTypes
            // 
            this.CbTypes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.CbTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbTypes.FormattingEnabled = true;
            this.CbTypes.Sorted = true;
            this.CbTypes.Location = new System.Drawing.Point(0, 2);
            this.CbTypes.Name = "CbTypes";
            this.CbTypes.Size = new System.Drawing.Size(456, 22);
            this.CbTypes.TabIndex = 1;
            // 
            // JSONEditor
            // 
            this.Controls.Add(this.CbMembers);
            this.Controls.Add(this.CbTypes);
            this.TabIndex = 3;

            this.ResumeLayout(false);
        }
    }
}
