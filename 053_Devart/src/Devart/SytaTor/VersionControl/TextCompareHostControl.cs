/*
 * Hosts a text compare control in a panel beneath a one-row caption bar. The bar holds word wrap
 * and line number toggle buttons, source and target labels around an equality picture, a detach
 * button and an expand/collapse button. Initialize must be called to attach the compare control
 * and the parent split container. It subscribes to the control's PropertyChanged so the toggle
 * buttons follow changes made elsewhere. Collapsing hides everything but the caption and pins the
 * parent's Panel2 to the caption height, saving the user's splitter position so expanding can
 * restore it.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.SytaTor.VersionControl
{
	public class TextCompareHostControl : UserControl
	{	
		#region Fields

		/// <summary>
		/// Kinds shown on btExpandCollapse: RestoreButtonKind while collapsed, MaximizeButtonKind
		/// while expanded.
		/// </summary>
		private const ButtonPredefines RestoreButtonKind = (ButtonPredefines)(-2);
		private const ButtonPredefines MaximizeButtonKind = (ButtonPredefines)(-1);

		/// <summary>
		/// Splitter position saved on collapse and put back on expand; it stays 0 until a collapse
		/// happens with a split container attached.
		/// </summary>
		private int userSplitterPosition;
		private bool detachable;
		private SplitContainerControl splitContainer;

		private System.ComponentModel.IContainer components = null;
		private TableLayoutPanel tlpMain;
		private TransparentButton btWordWrap;
		private TransparentButton btShowLineNumbers;
		private LabelControl lbSource;
		private LabelControl lbTarget;
		private TransparentButton btExpandCollapse;
		private Panel pnComparer;
		private TransparentButton btnDetach;
		private PictureBox pbEquality;

		#endregion

		#region Constructors and destructors

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public TextCompareHostControl()
		{
#pragma warning disable 0162

			InitializeComponent();

#pragma warning restore 0162

			// splitContainer is still null here, so SetCollapsedState only updates this control's
			// own buttons and panel, and btnDetach ends up hidden.
			this.Detachable = false;
			this.SetCollapsedState(false);

			// Button images are loaded only when an image repository service is registered; the
			// tooltips below are set either way.
			if (ServiceManager.GetService<IImageRepository>() != null)
			{
				this.btnDetach.Image = ServiceManager.Images.GetImage(2142);
				this.btShowLineNumbers.Image = ServiceManager.Images.GetImage(219);
				this.btWordWrap.Image = ServiceManager.Images.GetImage(3203);
			}

			this.btWordWrap.ToolTip = SourceControlSR.WordWrapCmdTooltip;
			this.btShowLineNumbers.ToolTip = SourceControlSR.ShowLineNumbersCmdTooltip;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Indicates whether caption can be detached.
		/// </summary>
		public bool Detachable
		{
			get { return this.detachable; }
			// Visibility follows the value directly here, while SetCollapsedState also requires
			// the control to be expanded.
			set
			{
				this.detachable = value;
				this.btnDetach.Visible = value;
			}
		}

		/// <summary>
		/// Gets or sets value displayed in the source caption.
		/// </summary>
		public string SourceCaption
		{
			get { return this.lbSource.Text; }
			set { this.lbSource.Text = value; }
		}

		/// <summary>
		/// Gets or sets value displayed in the target caption.
		/// </summary>
		public string TargetCaption
		{
			get { return this.lbTarget.Text; }
			set { this.lbTarget.Text = value; }
		}

		/// <summary>
		/// Gets or sets the equality image.
		/// </summary>
		public System.Drawing.Image EqualityImage 
		{
			get { return this.pbEquality.Image; }
			set { this.pbEquality.Image = value; }
		}

		/// <summary>
		/// Gets or sets image displayed in the source caption.
		/// </summary>
		public System.Drawing.Image SourceImage
		{
			get { return this.lbSource.Appearance.Image; }
			set { this.lbSource.Appearance.Image = value; }
		}

		/// <summary>
		/// Gets or sets image displayed in the target label caption.
		/// </summary>
		public System.Drawing.Image TargetImage
		{
			get { return this.lbTarget.Appearance.Image; }
			set { this.lbTarget.Appearance.Image = value; }
		}

		private int sourceImageIndex = -1, targetImageIndex = -1;

		/// <summary>
		/// Gets or sets the studio's image id shown in the source caption (-1: none).
		/// </summary>
		public int SourceImageIndex
		{
			get { return this.sourceImageIndex; }
			// A negative index clears the image; any other value is looked up by id through
			// ServiceManager.Images.
			set { this.sourceImageIndex = value; SourceImage = value < 0 ? null : ServiceManager.Images.GetImage(value); }
		}

		/// <summary>
		/// Gets or sets the studio's image id shown in the target caption (-1: none).
		/// </summary>
		public int TargetImageIndex
		{
			get { return this.targetImageIndex; }
			set { this.targetImageIndex = value; TargetImage = value < 0 ? null : ServiceManager.Images.GetImage(value); }
		}

		/// <summary>
		/// Gets <see cref="ITextCompareControl"/> object.
		/// </summary>
		public ITextCompareControl CompareControl { get; private set; }

		/// <summary>
		/// Gets collapse state.
		/// </summary>
		public bool Collapsed { get; private set; }

		#endregion

		#region Events Handler

		/// <summary>
		/// Handles the Click event of the button control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void btnExpandCollapse_Click(object sender, EventArgs e)
		{
			this.SetCollapsedState(!this.Collapsed);
		}

		private void btWordWrap_Click(object sender, EventArgs e)
		{
			// Requires Initialize to have run, since CompareControl is null before that; button
			// and control are toggled separately.
			this.btWordWrap.Pushed = !this.btWordWrap.Pushed;
			this.CompareControl.WordWrap = !this.CompareControl.WordWrap;
		}

		private void btShowLineNumbers_Click(object sender, EventArgs e)
		{
			this.btShowLineNumbers.Pushed = !this.btShowLineNumbers.Pushed;
			this.CompareControl.ShowLineNumbers = !this.CompareControl.ShowLineNumbers;
		}

		/// <summary>
		/// Keeps the toggle buttons' pushed state in step with the compare control; other property
		/// changes are ignored.
		/// </summary>
		private void CompareControl_PropertyChanged(TextCompareControlProperties property)
		{
			switch (property)
			{
				case TextCompareControlProperties.ShowLineNumbers:
					this.btShowLineNumbers.Pushed = this.CompareControl.ShowLineNumbers;
					break;
				case TextCompareControlProperties.WordWrap:
					this.btWordWrap.Pushed = this.CompareControl.WordWrap;
					break;
			}
		}
		#endregion

		#region Overrided methods

		/// <summary>
		/// components holds only designer-registered components; child controls are disposed by the
		/// base class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();

			base.Dispose(disposing);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initializes the host control.
		/// </summary>
		/// <param name="compareControl">A <see cref="ITextCompareControl"/> object.</param>
		/// <param name="parentSplitContainer">A parent <see cref="SplitContainerControl"/> object.</param>
		public void Initialize(ITextCompareControl compareControl, SplitContainerControl parentSplitContainer)
		{
			Guard.ArgumentNotNull(compareControl, "compareControl");
			Guard.ArgumentNotNull(parentSplitContainer, "parentSplitContainer");

			// Detaches from a previous compare control so re-initialising does not leave the old
			// one driving these buttons.
			if (this.CompareControl != null)
				this.CompareControl.PropertyChanged -= CompareControl_PropertyChanged;
			
			this.CompareControl = compareControl;
			this.splitContainer = parentSplitContainer;

			// The panel holds one compare control at a time; the cast requires the interface
			// implementer to be a WinForms Control.
			this.pnComparer.Controls.Clear();
			this.pnComparer.Controls.Add((Control)compareControl);

			this.pnComparer.Visible = false;
			// Panel2 cannot be shrunk below the caption row's preferred height, the same height
			// used when collapsing.
			this.splitContainer.Panel2.MinSize = this.tlpMain.GetPreferredSize(System.Drawing.Size.Empty).Height;
			this.pnComparer.Visible = true;

			// Buttons are seeded from the control's current state before subscribing, so they
			// match even if no event is raised.
			this.btWordWrap.Pushed = compareControl.WordWrap;
			this.btShowLineNumbers.Pushed = compareControl.ShowLineNumbers;
			this.CompareControl.PropertyChanged += CompareControl_PropertyChanged;
		}

		/// <summary>
		/// Sets control collapse state <see cref="Collapsed"/>.
		/// </summary>
		/// <param name="collapsed">Indicates whether control collapsed or expanded.</param>
		private void SetCollapsedState(bool collapsed)
		{
			this.Collapsed = collapsed;
			this.btExpandCollapse.Kind = this.Collapsed ? RestoreButtonKind : MaximizeButtonKind;
			this.btExpandCollapse.ToolTip = this.Collapsed ? ControlsSR.ExpandToolbarToolTip : ControlsSR.CollapseToolbarToolTip;
			
			// The detach button shows only when expanded and Detachable is true.
			this.btnDetach.Visible = !this.Collapsed && this.Detachable;

			this.btWordWrap.Visible = this.btShowLineNumbers.Visible = this.pnComparer.Visible = !this.Collapsed;

			if (this.splitContainer != null)
			{
				// Suspending layout applies the fixed panel, position and lock changes in one
				// layout pass.
				this.splitContainer.SuspendLayout();

				// Fixing Panel2 while collapsed keeps it at caption height when the container
				// resizes; None lets both panels resize when expanded.
				this.splitContainer.FixedPanel = this.Collapsed ? SplitFixedPanel.Panel2 : SplitFixedPanel.None;
				if (this.Collapsed)
				{
					// Example: the splitter sits at 300, collapse saves 300 and moves it to the
					// caption height, and expand sets it back to 300. The save must come before
					// the overwrite.
					this.userSplitterPosition = this.splitContainer.SplitterPosition;
					this.splitContainer.SplitterPosition = this.tlpMain.GetPreferredSize(System.Drawing.Size.Empty).Height;
				}
				else
					this.splitContainer.SplitterPosition = this.userSplitterPosition;

				// Stops the user dragging the splitter while collapsed.
				this.splitContainer.IsSplitterFixed = this.Collapsed;

				this.splitContainer.ResumeLayout();
			}
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// The caption row is 28 pixels high and docked to the top, and pnComparer fills the rest.
		/// pnComparer is added before tlpMain so the top-docked caption claims its row first.
		/// </summary>
		private void InitializeComponent()
		{
			this.tlpMain = new TableLayoutPanel();
			this.btnDetach = new TransparentButton();
			this.btWordWrap = new TransparentButton();
			this.btShowLineNumbers = new TransparentButton();
			this.lbSource = new LabelControl();
			this.pbEquality = new PictureBox();
			this.lbTarget = new LabelControl();
			this.btExpandCollapse = new TransparentButton();
			this.pnComparer = new Panel();
			this.tlpMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbEquality)).BeginInit();
			this.SuspendLayout();
			// 
			// tlpMain
			// 
			this.tlpMain.ColumnCount = 7;
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 28F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 28F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle());
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 28F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 28F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.tlpMain.Controls.Add(this.btnDetach, 5, 0);
			this.tlpMain.Controls.Add(this.btWordWrap, 0, 0);
			this.tlpMain.Controls.Add(this.btShowLineNumbers, 1, 0);
			this.tlpMain.Controls.Add(this.lbSource, 2, 0);
			this.tlpMain.Controls.Add(this.pbEquality, 3, 0);
			this.tlpMain.Controls.Add(this.lbTarget, 4, 0);
			this.tlpMain.Controls.Add(this.btExpandCollapse, 6, 0);
			this.tlpMain.Dock = DockStyle.Top;
			this.tlpMain.Location = new System.Drawing.Point(0, 0);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 1;
			this.tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
			this.tlpMain.Size = new System.Drawing.Size(400, 28);
			this.tlpMain.TabIndex = 0;
			// 
			// btnDetach
			// 
			this.btnDetach.AllowFocus = false;
			this.btnDetach.Anchor = AnchorStyles.Right;
			this.btnDetach.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.None;
			this.btnDetach.ImageLocation = ImageLocation.MiddleCenter;
			this.btnDetach.Kind = ButtonPredefines.Glyph;
			this.btnDetach.Location = new System.Drawing.Point(348, 2);
			this.btnDetach.Margin = new Padding(4, 0, 0, 0);
			this.btnDetach.Name = "btnDetach";
			this.btnDetach.Pushed = false;
			this.btnDetach.Size = new System.Drawing.Size(24, 24);
			this.btnDetach.TabIndex = 10;
			this.btnDetach.TabStop = false;
			this.btnDetach.TextColor = System.Drawing.Color.Empty;
			this.btnDetach.Transparent = true;
			// 
			// btWordWrap
			// 
			this.btWordWrap.AllowFocus = false;
			this.btWordWrap.Anchor = AnchorStyles.Left;
			this.btWordWrap.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.None;
			this.btWordWrap.Kind = ButtonPredefines.Glyph;
			this.btWordWrap.Location = new System.Drawing.Point(0, 2);
			this.btWordWrap.Margin = new Padding(0, 0, 4, 0);
			this.btWordWrap.Name = "btWordWrap";
			this.btWordWrap.Pushed = false;
			this.btWordWrap.Size = new System.Drawing.Size(24, 24);
			this.btWordWrap.TabIndex = 0;
			this.btWordWrap.TabStop = false;
			this.btWordWrap.TextColor = System.Drawing.Color.Empty;
			this.btWordWrap.Transparent = true;
			this.btWordWrap.Click += new EventHandler(this.btWordWrap_Click);
			// 
			// btShowLineNumbers
			// 
			this.btShowLineNumbers.AllowFocus = false;
			this.btShowLineNumbers.Anchor = AnchorStyles.Left;
			this.btShowLineNumbers.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.None;
			this.btShowLineNumbers.Kind = ButtonPredefines.Glyph;
			this.btShowLineNumbers.Location = new System.Drawing.Point(28, 2);
			this.btShowLineNumbers.Margin = new Padding(0, 0, 4, 0);
			this.btShowLineNumbers.Name = "btShowLineNumbers";
			this.btShowLineNumbers.Pushed = false;
			this.btShowLineNumbers.Size = new System.Drawing.Size(24, 24);
			this.btShowLineNumbers.TabIndex = 1;
			this.btShowLineNumbers.TabStop = false;
			this.btShowLineNumbers.TextColor = System.Drawing.Color.Empty;
			this.btShowLineNumbers.Transparent = true;
			this.btShowLineNumbers.Click += new EventHandler(this.btShowLineNumbers_Click);
			// 
			// lbSource
			// 
			this.lbSource.AllowHtmlString = true;
			this.lbSource.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lbSource.Appearance.TextOptions.HAlignment = HorzAlignment.Far;
			this.lbSource.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
			this.lbSource.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.lbSource.AutoSizeMode = LabelAutoSizeMode.None;
			this.lbSource.Dock = DockStyle.Fill;
			this.lbSource.ImageAlignToText = ImageAlignToText.RightCenter;
			this.lbSource.Location = new System.Drawing.Point(60, 4);
			this.lbSource.Margin = new Padding(4);
			this.lbSource.Name = "lbSource";
			this.lbSource.Size = new System.Drawing.Size(120, 20);
			this.lbSource.TabIndex = 3;
			// 
			// pbEquality
			// 
			this.pbEquality.Anchor = AnchorStyles.Left;
			this.pbEquality.Location = new System.Drawing.Point(188, 2);
			this.pbEquality.Margin = new Padding(4, 0, 4, 0);
			this.pbEquality.Name = "pbEquality";
			this.pbEquality.Size = new System.Drawing.Size(24, 24);
			this.pbEquality.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pbEquality.TabIndex = 5;
			this.pbEquality.TabStop = false;
			// 
			// lbTarget
			// 
			this.lbTarget.AllowHtmlString = true;
			this.lbTarget.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lbTarget.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
			this.lbTarget.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
			this.lbTarget.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.lbTarget.AutoSizeMode = LabelAutoSizeMode.None;
			this.lbTarget.Dock = DockStyle.Fill;
			this.lbTarget.ImageAlignToText = ImageAlignToText.LeftCenter;
			this.lbTarget.Location = new System.Drawing.Point(220, 4);
			this.lbTarget.Margin = new Padding(4);
			this.lbTarget.Name = "lbTarget";
			this.lbTarget.Size = new System.Drawing.Size(120, 20);
			this.lbTarget.TabIndex = 7;
			// 
			// btExpandCollapse
			// 
			this.btExpandCollapse.AllowFocus = false;
			this.btExpandCollapse.Anchor = AnchorStyles.Right;
			this.btExpandCollapse.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.None;
			this.btExpandCollapse.ImageLocation = ImageLocation.MiddleCenter;
			this.btExpandCollapse.Kind = ButtonPredefines.Glyph;
			this.btExpandCollapse.Location = new System.Drawing.Point(376, 2);
			this.btExpandCollapse.Margin = new Padding(4, 0, 0, 0);
			this.btExpandCollapse.Name = "btExpandCollapse";
			this.btExpandCollapse.Pushed = false;
			this.btExpandCollapse.Size = new System.Drawing.Size(24, 24);
			this.btExpandCollapse.TabIndex = 8;
			this.btExpandCollapse.TabStop = false;
			this.btExpandCollapse.TextColor = System.Drawing.Color.Empty;
			this.btExpandCollapse.Transparent = true;
			this.btExpandCollapse.Click += new EventHandler(this.btnExpandCollapse_Click);
			// 
			// pnComparer
			// 
			this.pnComparer.Dock = DockStyle.Fill;
			this.pnComparer.Location = new System.Drawing.Point(0, 28);
			this.pnComparer.Margin = new Padding(0);
			this.pnComparer.Name = "pnComparer";
			this.pnComparer.Size = new System.Drawing.Size(400, 172);
			this.pnComparer.TabIndex = 9;
			// 
			// TextCompareHostControl
			// 
			this.Controls.Add(this.pnComparer);
			this.Controls.Add(this.tlpMain);
			this.Name = "TextCompareHostControl";
			this.Size = new System.Drawing.Size(400, 200);
			this.tlpMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbEquality)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
