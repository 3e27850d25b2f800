/*
 * Shows a centered "please wait" overlay on top of a parent control. Create adds a hidden instance
 * to the parent, names it after the type's full name and re-centers it on every parent resize.
 * Remove finds it by that name, unhooks the resize handler and disposes it. A spinner and the
 * wait, description and hyperlink labels sit in an auto-sizing table, and each label hides itself
 * when its text is empty. Colors come from the visual style service through the two skin color
 * keys and are reapplied whenever the style changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;
using Devart.Common;
using Devart.Shell;

namespace CodeEditorUi
{
	internal class WaitControl : DevExpress.XtraEditors.XtraUserControl
	{
		#region Appearance
		/// <summary>
		/// The setter copies the color to the labels and the spinner so they blend with the painted
		/// background.
		/// </summary>
		public override Color BackColor
		{
			set
			{
				base.BackColor = value;
				lbWait.BackColor = lbDescription.BackColor = loadingCircle.BackColor = value;
			}
		}
		public override Color ForeColor
		{
			set
			{
				base.ForeColor = value;
				lbWait.ForeColor = lbDescription.ForeColor = value;
			}
		}
		#endregion Appearance

		#region Fields
		/// <summary>
		/// Holds the last value given to SetVisibleRequested, even when the actual Visible change
		/// is still queued on the UI thread.
		/// </summary>
		private bool visibleRequested;
		private bool drawBorder;
		readonly Pen borderPen;
		/// <summary>
		/// Number of spaces placed between adjacent hyperlinks in SetButtons.
		/// </summary>
		const int hyperlinkWhiteSpace = 4;
		private Devart.Shell.SkinColors backColorKey;
		private Devart.Shell.SkinColors foreColorKey;
		private System.ComponentModel.IContainer components;
		private LoadingCircle loadingCircle;
		private TableLayoutPanel tlpLayout;
		private DevExpress.XtraEditors.LabelControl lbDescription;
		private DevExpress.XtraEditors.LabelControl lbWait;
		private DevExpress.XtraEditors.LabelControl lbButtons;
		#endregion Fields

		#region Constructors
		public WaitControl()
		{
			// The border is on by default.
			SetDrawBorder(true);

			backColorKey = Devart.Shell.SkinColors.WaitControlBackColor;
			foreColorKey = Devart.Shell.SkinColors.WaitControlForeColor;

			SetStyle(ControlStyles.Opaque | ControlStyles.Selectable, false);
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);

			InitializeComponent();

			InitializeTexts();

			//High DPI support
			loadingCircle.InnerCircleRadius = WinUtils.Scale(loadingCircle.InnerCircleRadius);
			loadingCircle.OuterCircleRadius = WinUtils.Scale(loadingCircle.OuterCircleRadius);
			loadingCircle.SpokeThickness = WinUtils.Scale(loadingCircle.SpokeThickness);

			// Created before Style runs so that Style can color it from the skin.
			borderPen = new Pen(SystemColors.ControlDark);

			var visualStyle = ServiceManager.VisualStyle;
			if (visualStyle != null)
			{
				Style(visualStyle);
				// Dispose removes this subscription, so the service does not keep a reference to a
				// disposed control.
				visualStyle.StyleChanged += new EventHandler(Style_StyleChanged);
			}
		}
		#endregion Constructors

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{

				// Hiding first stops the spinner through OnVisibleChanged.
				Visible = false;

				var visualStyle = ServiceManager.TryGetService<Devart.Shell.IVisualStyleService>();
				if (visualStyle != null)
				{
					visualStyle.StyleChanged -= new EventHandler(Style_StyleChanged);
				}

				borderPen.Dispose();

				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion Dispose

		#region Properties

		public override string Text
		{
			get { return GetWaitText(); }
			set { SetWaitText(value); }
		}
		#endregion Properties

		#region Methods
		public void AddHyperlinkClickHandler(DevExpress.Utils.HyperlinkClickEventHandler handler)
		{
			HyperlinkClick += handler;
		}
		public void RemoveHyperlinkClickHandler(DevExpress.Utils.HyperlinkClickEventHandler handler)
		{
			HyperlinkClick -= handler;
		}

		public string GetWaitText()
		{
			return lbWait.Text;
		}
		public void SetWaitText(string value)
		{
			// Null or empty text hides the label, so its table row collapses in the auto-sized
			// layout.
			lbWait.Visible = !String.IsNullOrEmpty(value);
			lbWait.Text = value;
		}

		public bool GetDrawBorder()
		{
			return drawBorder;
		}
		public void SetDrawBorder(bool value)
		{
			drawBorder = value;
		}

		public string GetDescription()
		{
			return lbDescription.Text;
		}
		public void SetDescription(string value)
		{
			lbDescription.Visible = !String.IsNullOrEmpty(value);
			lbDescription.Text = value;
		}

		/// <summary>
		/// Example: {"Cancel","Retry"} becomes &lt;href="Cancel"&gt;Cancel&lt;/href&gt; followed by
		/// four spaces and &lt;href="Retry"&gt;Retry&lt;/href&gt;. The link target equals its
		/// caption. A null array leaves the label unchanged, and an empty array hides it.
		/// </summary>
		public void SetButtons(string[] hyperlinks)
		{
			if (hyperlinks != null)
			{
				var builder = new System.Text.StringBuilder(hyperlinks.Length * 10);
				foreach (var link in hyperlinks)
				{
					if (builder.Length > 0) builder.Append(new string(' ',hyperlinkWhiteSpace));
					builder.AppendFormat("<href=\"{0}\">{0}</href>", link);
				}
				lbButtons.Text = builder.ToString();
				lbButtons.Visible = lbButtons.Text.Trim().Length > 0;
			}
		}

		public bool GetVisibleRequested()
		{
			return visibleRequested;
		}
		/// <summary>
		/// The flag is set at once, but off the UI thread the Visible change is posted with
		/// BeginInvoke and happens later.
		/// </summary>
		public void SetVisibleRequested(bool value)
		{
			visibleRequested = value;

			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(() => { Visible = value; }));
			}
			else
			{
				Visible = value;
			}
		}

		public static WaitControl Create(Control parent, string waitText, string descr)
		{

			WaitControl ctl = new WaitControl();
			ctl.SetWaitText(waitText);

			ctl.SetDescription(descr);
			// The handler is attached before the control is added, and Remove detaches it with a
			// new delegate to the same method.
			parent.SizeChanged += new System.EventHandler(ctl.parent_SizeChanged);
			ctl.Visible = false;
			ctl.Name = typeof(WaitControl).FullName;
			parent.Controls.Add(ctl);
			// Centers at once; Parent is only set after Controls.Add above, which
			// parent_SizeChanged relies on.
			ctl.parent_SizeChanged(parent, EventArgs.Empty);
			return ctl;
		}


		public static void Remove(Control parent)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");

			string controlName = typeof(WaitControl).FullName;
			// Relies on the Name that Create assigned, so only instances made by Create are found.
			if (parent.Controls.ContainsKey(controlName))
			{
				WaitControl ctl = (WaitControl)parent.Controls[controlName];
				ctl.Visible = false;
				parent.SizeChanged -= new EventHandler(ctl.parent_SizeChanged);
				parent.Controls.Remove(ctl);
				ctl.Dispose(true);
			}
		}

		public static WaitControl CreateWithText(Control parent, string waitText)
		{
			return Create(parent, waitText, String.Empty);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// The spinner animates only while the control is shown.
			loadingCircle.Active = Visible;
			base.OnVisibleChanged(e);
			if (Visible)
			{
				this.BringToFront();
				using (var g = this.CreateGraphics())
				{
					// Paints immediately with the control's own Graphics instead of waiting for a
					// queued repaint.
					OnPaintBackground(new PaintEventArgs(g, this.Bounds));
					OnPaint(new PaintEventArgs(g, this.Bounds));

					// This is a hack to update text size. We can't use Refresh() due to performance reasons.
					UnsafeNativeMethods.SendMessage(lbWait.Handle, Win32Constants.WM_PAINT, 0, 0);
					UnsafeNativeMethods.SendMessage(lbDescription.Handle, Win32Constants.WM_PAINT, 0, 0);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush brush = new SolidBrush(this.BackColor))
			{
				e.Graphics.FillRectangle(brush, 0, 0, Width, Height);
			}
			if (GetDrawBorder())
			{
				// Width-1 and Height-1 keep the one-pixel outline inside the client area.
				e.Graphics.DrawRectangle(borderPen, 0, 0, this.Width - 1, this.Height - 1);
			}
		}


		public SkinColors GetBackColorKey()
		{
			return backColorKey;
		}
		public void SetBackColorKey(SkinColors value)
		{
			// Restyles only on a real change, and Style returns early when no style service
			// exists.
			if (backColorKey != value)
			{
				backColorKey = value;
				Style(ServiceManager.VisualStyle);
			}
		}

		public SkinColors GetForeColorKey()
		{
			return foreColorKey;
		}
		public void SetForeColorKey(SkinColors value)
		{
			if (foreColorKey != value)
			{
				foreColorKey = value;
				Style(ServiceManager.VisualStyle);
			}
		}
		#endregion Methods

		#region Events
		private event DevExpress.Utils.HyperlinkClickEventHandler HyperlinkClick;

		void parent_SizeChanged(object sender, EventArgs e)
		{
			// Example: parent client width 400 and control width 145 give Left = 127, since
			// integer division drops the half pixel.
			Left = (Parent.ClientSize.Width - Width) / 2;
			Top = (Parent.ClientSize.Height - Height) / 2;
		}
		void Style_StyleChanged(object sender, EventArgs e)
		{
			Style((IVisualStyleService)sender);
		}
		void Style(IVisualStyleService visualStyle)
		{
			if (visualStyle == null)
				return;

			if (borderPen != null)
				borderPen.Color = visualStyle.GetColor(Devart.Shell.SkinColors.ControlBorder);
			// These go through the overrides above, so the child labels are recolored too.
			ForeColor = visualStyle.GetColor(foreColorKey);
			BackColor = visualStyle.GetColor(backColorKey);

		}
		void lbButtons_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
		{
			// Both lbButtons and lbDescription route their hyperlink clicks here, so subscribers
			// receive clicks from either label.
			HyperlinkClick?.Invoke(sender, e);
		}
		#endregion Events

		#region Component Designer generated code
		/// <summary>
		/// The spinner sits in column 0. Column 1 holds the wait text, the description and the
		/// buttons in rows 0 to 2.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbButtons = new DevExpress.XtraEditors.LabelControl();
			this.lbWait = new DevExpress.XtraEditors.LabelControl();
			this.lbDescription = new DevExpress.XtraEditors.LabelControl();
			this.tlpLayout = new TableLayoutPanel();
			this.loadingCircle = new LoadingCircle();
			this.tlpLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// lbButtons
			// 
			this.lbButtons.AllowHtmlString = true;
			this.lbButtons.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.lbButtons.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbButtons.Location = new Point(184, 55);
			this.lbButtons.Margin = new Padding(0, 8, 0, 0);
			this.lbButtons.Name = "lbButtons";
			this.lbButtons.Size = new Size(0, 13);
			this.lbButtons.TabIndex = 1;
			this.lbButtons.Visible = false;
			this.lbButtons.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.lbButtons_HyperlinkClick);
			// 
			// lbWait
			// 
			this.lbWait.Anchor = AnchorStyles.Left;
			this.lbWait.Appearance.Font = new Font("Tahoma", 14.25F);
			this.lbWait.Appearance.Options.UseFont = true;
			this.lbWait.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbWait.Location = new Point(34, 3);
			this.lbWait.Margin = new Padding(0);
			this.lbWait.Name = "lbWait";
			this.lbWait.Size = new Size(95, 23);
			this.lbWait.TabIndex = 0;
			this.lbWait.Text = "Please Wait";
			// 
			// lbDescription
			// 
			this.lbDescription.AllowHtmlString = true;
			this.lbDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.lbDescription.Location = new Point(34, 34);
			this.lbDescription.Margin = new Padding(0, 4, 0, 0);
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Size = new Size(0, 13);
			this.lbDescription.TabIndex = 1;
			this.lbDescription.Visible = false;
			this.lbDescription.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.lbButtons_HyperlinkClick);
			// 
			// tlpLayout
			// 
			this.tlpLayout.AutoSize = true;
			this.tlpLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle());
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpLayout.Controls.Add(this.loadingCircle, 0, 0);
			this.tlpLayout.Controls.Add(this.lbDescription, 1, 1);
			this.tlpLayout.Controls.Add(this.lbWait, 1, 0);
			this.tlpLayout.Controls.Add(this.lbButtons, 1, 2);
			this.tlpLayout.Location = new Point(8, 8);
			this.tlpLayout.Margin = new Padding(0);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 3;
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.Size = new Size(129, 30);
			this.tlpLayout.TabIndex = 3;
			// 
			// loadingCircle
			// 
			this.loadingCircle.Active = true;
			this.loadingCircle.InnerCircleRadius = 8;
			this.loadingCircle.Location = new Point(0, 0);
			this.loadingCircle.Margin = new Padding(0, 0, 4, 0);
			this.loadingCircle.Name = "loadingCircle";
			this.loadingCircle.NumberSpoke = 24;
			this.loadingCircle.OuterCircleRadius = 9;
			this.loadingCircle.RotationSpeed = 60;
			this.loadingCircle.Size = new Size(30, 30);
			this.loadingCircle.SpokeThickness = 4;
			this.loadingCircle.StylePreset = LoadingCircle.StylePresets.IE7;
			this.loadingCircle.TabIndex = 2;
			// 
			// WaitControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.tlpLayout);
			this.Cursor = Cursors.WaitCursor;
			this.Margin = new Padding(0);
			this.Name = "WaitControl";
			this.Padding = new Padding(8);
			this.Size = new Size(145, 46);
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Replaces the designer's default caption with the localized resource string.
		/// </summary>
		private void InitializeTexts()
		{
			lbWait.Text = ControlsRes.WaitControl_lbWait_Text;
		}
		#endregion Component Designer generated code
	}
}
