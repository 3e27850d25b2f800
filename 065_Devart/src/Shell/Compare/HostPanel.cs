/*
 * Panel built from three docked children, a side panel on the left or right, a top strip and a
 * filling body, which callers get through read-only properties.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Object = System.Object;

namespace Devart.Shell.Compare
{
	public class HostPanel : FixedPanel
	{
		private FixedPanel clientPanel;
		private FixedPanel bodyPanel;
		private FixedPanel topPanel;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HostPanel(bool leftSided)
		{
			InitializeComponent(leftSided);
		}

		public Panel SidePanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return clientPanel;
			}
		}

		public Panel BodyPanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return bodyPanel;
			}
		}

		public Panel TopPanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return topPanel;
			}
		}

		/// <summary>
		/// Docking is laid out from the last-added control backwards, so the side panel takes the
		/// full height first, the top strip spans the remaining width and the body fills the rest.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent(bool leftSided)
		{
			this.clientPanel = new FixedPanel();
		    this.topPanel = new FixedPanel();
			this.bodyPanel = new FixedPanel();
		    SuspendLayout();
			// 
			// clientPanel
			// 
			this.clientPanel.AutoSize = true;
			this.clientPanel.Dock = leftSided ? DockStyle.Left : DockStyle.Right;
			this.clientPanel.Location = new Point(0, 0);
			this.clientPanel.Name = "SidePanel";
			this.clientPanel.Size = new Size(0, 372);
			this.clientPanel.TabIndex = 0;
			// 
			// topPanel
			// 
			this.topPanel.AutoSize = true;
			this.topPanel.Dock = DockStyle.Top;
			this.topPanel.Location = new Point(0, 0);
			this.topPanel.Name = "TopPanel";
			this.topPanel.Size = new Size(383, 0);
			this.topPanel.TabIndex = 1;
			// 
			// bodyPanel
			// 
			this.bodyPanel.BackColor = SystemColors.Window;
			this.bodyPanel.Dock = DockStyle.Fill;
			this.bodyPanel.Location = new Point(0, 0);
			this.bodyPanel.Name = "BodyPanel";
			this.bodyPanel.Size = new Size(383, 372);
			this.bodyPanel.TabIndex = 2;
			// 
			// HostPanel
			// 
			this.Controls.Add(this.bodyPanel);
			this.Controls.Add(this.topPanel);
			this.Controls.Add(this.clientPanel);
			this.ResumeLayout(false);
		}
	}
}
