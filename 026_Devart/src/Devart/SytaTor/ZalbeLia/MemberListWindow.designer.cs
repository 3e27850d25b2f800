using System;
using System.Drawing;
using System.Windows.Forms;
namespace Devart.SytaTor.ZalbeLia {
	partial class MemberListWindow {
		private System.ComponentModel.IContainer components;
		private Devart.SytaTor.ZalbeLia.TreeTableControl lbSuggestionBox;
		private Devart.Shell.Controls.LinkLabel lbNotification;
		private System.Windows.Forms.StatusStrip ssToolStrip;
		private System.Windows.Forms.ToolStripStatusLabel slComparisonLink;

		#region Component Designer generated code

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) {
					components.Dispose();
				}
				if( _borderPen != null ) {
					_borderPen.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
      this.lbNotification = new Devart.Shell.Controls.LinkLabel();
      this.lbSuggestionBox = new Devart.SytaTor.ZalbeLia.TreeTableControl();
      this.ssToolStrip = new System.Windows.Forms.StatusStrip();
      this.slComparisonLink = new System.Windows.Forms.ToolStripStatusLabel();
      this.ssToolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbNotification
      // 
      this.lbNotification.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbNotification.BackColor = System.Drawing.SystemColors.Window;
      this.lbNotification.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbNotification.Location = new System.Drawing.Point(0, 0);
      this.lbNotification.Name = "lbNotification";
      this.lbNotification.Size = new System.Drawing.Size(185, 268);
      this.lbNotification.TabIndex = 2;
      this.lbNotification.TabStop = true;
      this.lbNotification.Text = "No Suggestions";
      this.lbNotification.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lbSuggestionBox
      // 
      this.lbSuggestionBox.AutoScroll = true;
      this.lbSuggestionBox.BackColor = System.Drawing.SystemColors.Window;
      this.lbSuggestionBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbSuggestionBox.Location = new System.Drawing.Point(0, 0);
      this.lbSuggestionBox.Name = "lbSuggestionBox";
      this.lbSuggestionBox.SelectionActive = false;
      this.lbSuggestionBox.ShowDeviderLine = true;
      this.lbSuggestionBox.SelectionKind = Devart.SytaTor.ZalbeLia.SelectionKind.Solid;
      this.lbSuggestionBox.Size = new System.Drawing.Size(185, 268);
      this.lbSuggestionBox.TabIndex = 0;
      this.lbSuggestionBox.DoubleClickOnItem += new System.EventHandler<Devart.SytaTor.ZalbeLia.TreeTableDoubleClickArgs>(this.OnDoubleClickOnItem);
      this.lbSuggestionBox.EnterPressed += new EventHandler(OnEnterPressed);
      this.lbSuggestionBox.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
      this.lbSuggestionBox.SelectionActiveChanged += new EventHandler(OnSelectionChanged);
      this.lbSuggestionBox.Scroll += new DevExpress.XtraEditors.XtraScrollEventHandler(this.OnScroll);
      // 
      // ssToolStrip
      // 
      this.ssToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.slComparisonLink});
      this.ssToolStrip.Location = new System.Drawing.Point(0, 246);
      this.ssToolStrip.Name = "ssToolStrip";
      this.ssToolStrip.Size = new System.Drawing.Size(185, 22);
      this.ssToolStrip.SizingGrip = false;
      this.ssToolStrip.TabIndex = 1;
      this.ssToolStrip.Visible = false;
      // 
      // slComparisonLink
      // 
      this.slComparisonLink.IsLink = true;
      this.slComparisonLink.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
      this.slComparisonLink.Name = "slComparisonLink";
      this.slComparisonLink.Size = new System.Drawing.Size(155, 17);
      this.slComparisonLink.Text = "Upgrade to Standard edition...";
      this.slComparisonLink.Click += new System.EventHandler(this.slComparisonLink_Click);
      this.slComparisonLink.Spring = true;
      this.slComparisonLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.slComparisonLink.LinkColor = Color.FromArgb( 255, 0x42, 0x6E, 0xFF );
      // 
      // MemberListWindow
      // 
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Padding = new System.Windows.Forms.Padding(2);
      this.ClientSize = new System.Drawing.Size(185, 268);
      this.Controls.Add(this.lbNotification);
      this.Controls.Add(this.lbSuggestionBox);
      this.Controls.Add(this.ssToolStrip);
      this.MinimumSize = new System.Drawing.Size(185, 250);
      this.ssToolStrip.ResumeLayout(false);
      this.ssToolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

		}

    private void InitializeResources()
    {
      this.lbNotification.Text = Devart.SytaTor.ZalbeLiaRes.MemberListWindow_lbNotification_Text;
      this.slComparisonLink.Text = Devart.SytaTor.ZalbeLiaRes.MemberListWindow_slComparisonLink_Text;
    }

		#endregion
	}
}
