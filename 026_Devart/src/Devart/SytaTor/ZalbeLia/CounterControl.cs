/*
 * Shows a text label between two pressable image panels inside a flow panel, and re-raises clicks
 * on those panels as PrevItemClick and NextItemClick with this control as the sender. The
 * constructor builds the child controls first and then loads the arrow bitmaps from embedded
 * resources, replacing the null images set during layout. Text and Font are passed through to the
 * label.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Reflection;

	public class CounterControl : System.Windows.Forms.UserControl
	{
		public event EventHandler NextItemClick;
		public event EventHandler PrevItemClick;
		private System.ComponentModel.IContainer components;
		private App.FlowPanels.BufferedFlowPanel flowLayoutPanel;
		private DevExpress.XtraEditors.LabelControl spinnerLabel;
		private App.ImagePanels.PressableImagePanel prev;
		private App.ImagePanels.PressableImagePanel next;

		public CounterControl()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because the image panels it fills are created
			// there.
			this.InitializeImages();
		}

		/// <summary>
		/// Hides Control.Text so that reads and writes go to the inner label instead of the user
		/// control.
		/// </summary>
		public new string Text
		{
			get
			{
				return ((Control)spinnerLabel).Text;
			}
			set
			{
				((Control)spinnerLabel).Text = value;
			}
		}

		protected override void OnFontChanged(System.EventArgs e)
		{
			// After the base handling, the label is given this control's font so the label text
			// follows font changes.
			base.OnFontChanged(e);
			((Control)spinnerLabel).Font = this.Font;
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.flowLayoutPanel = new App.FlowPanels.BufferedFlowPanel();
			this.prev = new App.ImagePanels.PressableImagePanel();
			this.spinnerLabel = new DevExpress.XtraEditors.LabelControl();
			this.next = new App.ImagePanels.PressableImagePanel();
			flowLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// flowLayoutPanel
			// 
			flowLayoutPanel.AutoSize = true;
			flowLayoutPanel.Controls.Add(prev);
			flowLayoutPanel.Controls.Add(spinnerLabel);
			flowLayoutPanel.Controls.Add(next);
			flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
			flowLayoutPanel.Name = "flowLayoutPanel";
			flowLayoutPanel.Size = new System.Drawing.Size(47, 13);
			flowLayoutPanel.TabIndex = 0;
			// 
			// prev
			// 
			this.prev.SetImage(null);
			this.prev.Location = new System.Drawing.Point(3, 3);
			this.prev.SetPressedImage(null);
			this.prev.Name = "prev";
			this.prev.Size = new System.Drawing.Size(0, 0);
			this.prev.TabIndex = 1;
			this.prev.Activated += new System.EventHandler(this.prev_Click);
			// 
			// spinnerLabel
			// 
			((Control)spinnerLabel).AutoSize = true;
			((Control)spinnerLabel).Location = new System.Drawing.Point(6, 0);
			((Control)spinnerLabel).Margin = new System.Windows.Forms.Padding(0);
			((Control)spinnerLabel).Name = "label1";
			((Control)spinnerLabel).Size = new System.Drawing.Size(35, 13);
			((Control)spinnerLabel).TabIndex = 0;
			// 
			// next
			// 
			this.next.SetImage(null);
			this.next.Location = new System.Drawing.Point(44, 3);
			this.next.SetPressedImage(null);
			this.next.Name = "next";
			this.next.Size = new System.Drawing.Size(0, 0);
			this.next.TabIndex = 2;
			this.next.Activated += new System.EventHandler(this.next_Click);
			// 
			// CounterControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(flowLayoutPanel);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "CounterControl";
			this.Size = new System.Drawing.Size(47, 13);
			flowLayoutPanel.ResumeLayout(false);
			flowLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Reads a manifest resource by its full name from the executing assembly, then makes white
		/// pixels transparent.
		/// </summary>
		private Image LoadBitmapFromResources(string name)
		{
			Bitmap image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
			image.MakeTransparent(Color.White);
			return image;
		}

		private void next_Click(object sender, EventArgs e)
		{
			// Passes this control as the sender instead of the panel, so subscribers see the
			// CounterControl.
			if(NextItemClick != null)
				NextItemClick(this, e);

		}

		private void prev_Click(object sender, EventArgs e)
		{
			if(PrevItemClick != null)
				PrevItemClick(this, e);
		}
		#endregion


		/// <summary>
		/// The next panel gets down-arrow images and the prev panel gets up-arrow images, each with
		/// a separate bitmap for the pressed state.
		/// </summary>
		private void InitializeImages()
		{
			this.next.SetImage(LoadBitmapFromResources("Images.DownArrow.bmp"));
			this.next.SetPressedImage(LoadBitmapFromResources("Images.DownArrowSkeleton.bmp"));
			
			this.prev.SetImage(LoadBitmapFromResources("Images.UpArrow.bmp"));
			this.prev.SetPressedImage(LoadBitmapFromResources("Images.UpArrowSkeleton.bmp"));
		}
		
	}

}
