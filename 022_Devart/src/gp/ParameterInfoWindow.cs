/*
 * Runs a borderless, topmost popup that shows a function declaration, its description and the
 * current parameter's description, with an "n of m" counter for cycling between overloads. A model
 * arrives either directly through SetParameterInfo or as a task passed to LoadParameterInfo.
 * SetParameterInfo picks an overload with SelectBestFunction and redraws through UpdateContent,
 * which shows either a notification or the chosen function. When the model reports incomplete
 * info, SetParameterInfo starts a further load through LoadIncompleteInfoAsync and feeds it back
 * into LoadParameterInfo. pendingTask makes only the newest load take effect, and loadingCount
 * keeps the loading animation running while any load is outstanding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;
using Devart.Shell;
namespace gp
{
	internal class ParameterInfoWindow : CZ1
	{
		public ParameterInfoWindow(IIocContainer container, IZalbeLiaWindowHost host) : base(container, host)
		{
			this.InitializeComponent();
			// Each frame change repaints lbFunctionDeclaration, the label that holds the
			// animator's image while the loading notification is shown.
			this.animator.FrameChanged += new EventHandler<Image>(this.animator_FrameChanged);
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				// Setting Font pushes the same value to all three labels and the counter in one
				// chained assignment, so they always render with the window's font.
				base.Font = (this.lbFunctionDeclaration.Font = (this.lbFunctionDescription.Font = (this.functionCounter.Font = (this.lbParameterDescription.Font = value))));
			}
		}

		/// <summary>
		/// This is false when there is no model, and true only when the model's list has two or
		/// more entries.
		/// </summary>
		public bool HasMultipleFunctions
		{
			get
			{
				IList<FunctionViewModel> list = this.Functions;
				return list != null && list.Count > 1;
			}
		}

		private IList<FunctionViewModel> Functions
		{
			get
			{
				ParameterInfoViewModel parameterInfo = this.viewModel;
				if (parameterInfo == null)
				{
					return null;
				}
				return parameterInfo.Functions;
			}
		}

		private bool IsIncomplete
		{
			get
			{
				// If there is no model or no IncompleteInfo, the null-propagating chain yields
				// null, which reads as false.
				bool? flag = this.viewModel?.UpdateInfo.IncompleteInfo?.IsIncomplete;
				return flag.GetValueOrDefault();
			}
		}

		/// <summary>
		/// This and IsParameterDefined read viewModel without a null check, so callers must only
		/// use them after a model is set.
		/// </summary>
		private int ParameterIndex
		{
			get
			{
				return this.viewModel.ParameterIndex;
			}
		}

		private bool IsParameterDefined
		{
			get
			{
				return this.viewModel.IsParameterDefined;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Clearing pendingTask on hide makes any load still in flight fail the check in
			// LoadParameterInfo, so its result is dropped. Resetting the index and the manual flag
			// makes the next showing start at the first overload.
			if (!base.Visible)
			{
				this.pendingTask = null;
				this.functionIndex = 0;
				this.functionSelectedManually = false;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.Invalidate();
		}

		protected override Kra CreateZalbeLiaWindowAccessibleObject()
		{
			return new TXB(this);
		}

		public event EventHandler<ParameterInfoViewModel> ParameterInfoUpdated;

		/// <summary>
		/// Every call increments loadingCount, and the finally block decrements it even when the
		/// awaited task throws. Only the task passed most recently is ever applied.
		/// </summary>
		public async void LoadParameterInfo(Task<ParameterInfoViewModel> getModelTask)
		{
			this.pendingTask = getModelTask;
			this.BeginLoading();
			try
			{
				// While hidden, the labels are filled with the loading notification so that they
				// have content if the window is shown before the model arrives.
				if (!this.Visible)
				{
					this.ShowNotification(this.animator.CurrentFrame, ZalbeLiaSR.LoadingNotification);
				}
				ParameterInfoViewModel parameterInfo = await getModelTask;
				// Results are applied only for the newest request. For example, call A and then
				// call B: if A finishes after B, pendingTask is B, so A's model is discarded.
				if (this.pendingTask == getModelTask)
				{
					this.SetParameterInfo(parameterInfo);
					EventHandler<ParameterInfoViewModel> parameterInfoUpdated = this.ParameterInfoUpdated;
					if (parameterInfoUpdated != null)
					{
						parameterInfoUpdated(this, parameterInfo);
					}
				}
			}
			finally
			{
				this.EndLoading();
			}
		}

		public void SetParameterInfo(ParameterInfoViewModel parameterInfo)
		{
			Point? previousStart = this.viewModel?.BracesRange.Start;
			Point? newStart = parameterInfo?.BracesRange.Start;
			// The index resets to 0 when the braces start moves, meaning a different call site, or
			// when the index would be out of range. For example, index 2 with a new list of 2
			// functions gives 2 >= 2, which resets it to 0. A null model counts as 0 functions.
			if (previousStart != newStart || this.functionIndex >= (parameterInfo?.Functions?.Count ?? 0))
			{
				this.functionIndex = 0;
			}
			this.viewModel = parameterInfo;
			this.SelectBestFunction();
			this.UpdateContent(true);
			// The nested load goes through LoadParameterInfo again, which calls back into this
			// method. The cycle repeats for as long as the returned model still reports itself
			// incomplete.
			if (this.IsIncomplete)
			{
				this.LoadParameterInfo(this.LoadIncompleteInfoAsync(this.viewModel));
			}
		}

		/// <summary>
		/// Picks the first overload that has at least as many parameters as the arguments typed so
		/// far. If none qualifies, it falls back to the last overload. A choice made by the user is
		/// kept while it still fits. With 0 or 1 functions, functionIndex is left as it is.
		/// </summary>
		private void SelectBestFunction()
		{
			if (!(this.Functions?.Count > 1))
			{
				return;
			}
			int commaCount = this.viewModel.CommaLocations?.Count ?? 0;
			// The argument count is the number of commas plus one when there is a comma or a
			// defined parameter. For example, two commas give 3, and no commas with nothing
			// defined give 0.
			int parameterCount = commaCount + ((commaCount > 0 || this.IsParameterDefined) ? 1 : 0);
			if (this.functionSelectedManually && this.Functions[this.functionIndex].Parameters.Count >= parameterCount)
			{
				return;
			}
			for (int i = 0; i < this.Functions.Count; i++)
			{
				if (this.Functions[i].Parameters.Count >= parameterCount || i == this.Functions.Count - 1)
				{
					this.functionIndex = i;
					this.functionSelectedManually = false;
					break;
				}
			}
		}

		/// <summary>
		/// Runs through Task.Factory.StartNew with the model passed as state. If the repository's
		/// LoadUp result is empty, it marks IncompleteInfo as IncompletesStorage.Empty and returns
		/// the same model. Otherwise it rebuilds the model from the stored provider and
		/// UpdateContext.
		/// </summary>
		private Task<ParameterInfoViewModel> LoadIncompleteInfoAsync(ParameterInfoViewModel parameterInfo)
		{
			return Task.Factory.StartNew(delegate(object state)
			{
				ParameterInfoViewModel parameterInfoViewModel = (ParameterInfoViewModel)state;
				ParameterInfoUpdateViewModel updateInfo = parameterInfoViewModel.UpdateInfo;
				IDeclarationRepository service = ServiceManager.GetService<IDeclarationRepository>();
				if (service.LoadUp(updateInfo.IncompleteInfo).IsEmpty)
				{
					updateInfo.IncompleteInfo = IncompletesStorage.Empty;
					return parameterInfoViewModel;
				}
				return (ParameterInfoViewModel)updateInfo.Provider.GetViewModel(updateInfo.UpdateContext);
			}, parameterInfo);
		}

		/// <summary>
		/// Switching does nothing while a load is running. The index wraps around: with 3
		/// functions, "next" from 2 goes to 0 and "previous" from 0 goes to 2.
		/// </summary>
		public void SwitchFunction(bool next = true)
		{
			if (this.loadingCount > 0)
			{
				return;
			}
			if (this.viewModel != null && this.viewModel.IsValid)
			{
				this.functionSelectedManually = true;
				if (next)
				{
					this.functionIndex++;
					if (this.functionIndex >= this.Functions.Count)
					{
						this.functionIndex = 0;
					}
				}
				else
				{
					this.functionIndex--;
					if (this.functionIndex < 0)
					{
						this.functionIndex = this.Functions.Count - 1;
					}
				}
			}
			// Passing false keeps the counter's visibility as it is; only SetParameterInfo
			// recomputes it.
			this.UpdateContent(false);
		}

		private void UpdateContent(bool updateCounterVisibility)
		{
			// Layout is suspended on both the panel and the form so that the three label updates
			// are laid out once, and it is resumed in finally.
			this.tableLayoutPanel.SuspendLayout();
			base.SuspendLayout();
			try
			{
				// The checks run in a fixed order: a missing or invalid model shows "declaration
				// not found", then incomplete info shows loading, and only otherwise is the
				// function shown.
				if (this.viewModel == null || !this.viewModel.IsValid)
				{
					this.ShowNotification(ServiceManager.Images.GetImage(20), ZalbeLiaSR.DeclarationNotFound);
				}
				else if (this.IsIncomplete)
				{
					this.ShowNotification(this.animator.CurrentFrame, ZalbeLiaSR.LoadingNotification);
				}
				else
				{
					this.ShowFunction(updateCounterVisibility);
				}
			}
			finally
			{
				this.tableLayoutPanel.ResumeLayout(true);
				base.ResumeLayout(true);
			}
		}

		private void ShowNotification(Image image, string text)
		{
			this.functionCounter.Visible = false;
			this.lbFunctionDeclaration.Appearance.Image = image;
			this.BZd(this.lbFunctionDeclaration, text, 0.7);
			// Emptying the two description labels hides them through label_TextChanged, which
			// leaves only the notification row.
			this.BZd(this.lbFunctionDescription, string.Empty, 0.7);
			this.BZd(this.lbParameterDescription, string.Empty, 0.7);
		}

		private void ShowFunction(bool updateCounterVisibility)
		{
			if (updateCounterVisibility)
			{
				this.functionCounter.Visible = this.HasMultipleFunctions;
			}
			// The counter is 1-based. For example, index 0 of 3 functions shows "1 of 3".
			this.functionCounter.Text = string.Format(CultureInfo.InvariantCulture, "{0} of {1}", this.functionIndex + 1, this.Functions.Count);
			this.lbFunctionDeclaration.Appearance.Image = null;
			FunctionViewModel functionViewModel = this.Functions[this.functionIndex];
			this.BZd(this.lbFunctionDeclaration, this.contentGenerator.GetDeclarationText(functionViewModel, this.ParameterIndex), 0.7);
			this.BZd(this.lbFunctionDescription, functionViewModel.Description, 0.7);
			this.BZd(this.lbParameterDescription, this.contentGenerator.GetParameterDescription(functionViewModel, this.ParameterIndex), 0.7);
		}

		private void BeginLoading()
		{
			// Loads can nest, as when an outer load triggers an incomplete-info load, which raises
			// the count to 2. The animator stops only when the count returns to zero.
			this.loadingCount++;
			this.animator.Start();
		}

		private void EndLoading()
		{
			this.loadingCount--;
			if (this.loadingCount == 0)
			{
				this.animator.Stop();
			}
		}

		private void functionCounter_PrevItemClick(object sender, EventArgs e)
		{
			this.SwitchFunction(false);
		}

		private void functionCounter_NextItemClick(object sender, EventArgs e)
		{
			this.SwitchFunction(true);
		}

		/// <summary>
		/// A click on any label or on the panel cycles to the next overload.
		/// </summary>
		private void control_MouseDown(object sender, MouseEventArgs e)
		{
			this.SwitchFunction(true);
		}

		private void label_TextChanged(object sender, EventArgs e)
		{
			LabelControl labelControl = sender as LabelControl;
			if (labelControl == null)
			{
				return;
			}
			// A label with empty text hides itself, so its row collapses in the auto-sized table.
			labelControl.Visible = !string.IsNullOrEmpty(labelControl.Text);
		}

		private void animator_FrameChanged(object sender, Image frame)
		{
			this.lbFunctionDeclaration.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				// Dropping pendingTask makes a load that completes after disposal fail the check
				// in LoadParameterInfo.
				this.pendingTask = null;
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out a 2×3 table: the counter sits in column 0 spanning all three rows, and the
		/// declaration, description and parameter labels fill column 1 in rows 0–2.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new TableLayoutPanel();
			this.lbFunctionDeclaration = new CustomLabelControl();
			this.lbFunctionDescription = new CustomLabelControl();
			this.lbParameterDescription = new CustomLabelControl();
			this.functionCounter = new CounterControl();
			this.tableLayoutPanel.SuspendLayout();
			base.SuspendLayout();
			this.lbFunctionDeclaration.AllowHtmlString = true;
			this.lbFunctionDeclaration.LookAndFeel.Style = LookAndFeelStyle.Office2003;
			this.lbFunctionDeclaration.LookAndFeel.UseWindowsXPTheme = true;
			this.lbFunctionDeclaration.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbFunctionDeclaration.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			this.lbFunctionDeclaration.ImageAlignToText = ImageAlignToText.LeftCenter;
			this.lbFunctionDeclaration.Margin = new Padding(4, 2, 2, 2);
			this.lbFunctionDeclaration.Name = "lbFunctionDeclaration";
			this.lbFunctionDeclaration.MouseDown += new MouseEventHandler(this.control_MouseDown);
			this.lbFunctionDescription.LookAndFeel.Style = LookAndFeelStyle.Office2003;
			this.lbFunctionDescription.LookAndFeel.UseWindowsXPTheme = true;
			this.lbFunctionDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbFunctionDescription.BorderStyle = BorderStyles.NoBorder;
			this.lbFunctionDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			this.lbFunctionDescription.Margin = new Padding(4, 0, 2, 2);
			this.lbFunctionDescription.Name = "lbFunctionDescription";
			this.lbFunctionDescription.Visible = false;
			this.lbFunctionDescription.TextChanged += new EventHandler(this.label_TextChanged);
			this.lbFunctionDescription.MouseDown += new MouseEventHandler(this.control_MouseDown);
			this.lbParameterDescription.AllowHtmlString = true;
			this.lbParameterDescription.LookAndFeel.Style = LookAndFeelStyle.Office2003;
			this.lbParameterDescription.LookAndFeel.UseWindowsXPTheme = true;
			this.lbParameterDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lbParameterDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			this.lbParameterDescription.Margin = new Padding(3, 0, 2, 2);
			this.lbParameterDescription.Name = "lbParameterDescription";
			this.lbParameterDescription.Visible = false;
			this.lbParameterDescription.TextChanged += new EventHandler(this.label_TextChanged);
			this.lbParameterDescription.MouseDown += new MouseEventHandler(this.control_MouseDown);
			this.functionCounter.AutoSize = true;
			this.functionCounter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.functionCounter.Margin = new Padding(4, 2, 2, 0);
			this.functionCounter.Visible = false;
			this.functionCounter.Name = "functionCounter";
			this.tableLayoutPanel.SetRowSpan(this.functionCounter, 3);
			this.functionCounter.NextItemClick += new EventHandler(this.functionCounter_NextItemClick);
			this.functionCounter.PrevItemClick += new EventHandler(this.functionCounter_PrevItemClick);
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.BackColor = Color.Transparent;
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.RowCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.Controls.Add(this.functionCounter, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.lbFunctionDeclaration, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.lbFunctionDescription, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.lbParameterDescription, 1, 2);
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.MouseDown += new MouseEventHandler(this.control_MouseDown);
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.BackColor = SystemColors.Window;
			base.Controls.Add(this.tableLayoutPanel);
			this.FormBorderStyle = FormBorderStyle.None;
			base.Name = "ParameterInfoWindow";
			base.Padding = new Padding(2);
			this.TopMost = true;
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private ParameterInfoViewModel viewModel;

		/// <summary>
		/// This is an index into Functions and is kept within its range by SetParameterInfo,
		/// SelectBestFunction and SwitchFunction.
		/// </summary>
		private int functionIndex;

		/// <summary>
		/// Set by SwitchFunction, and cleared by SelectBestFunction when it picks an overload
		/// itself and when the window is hidden.
		/// </summary>
		private bool functionSelectedManually;

		private int loadingCount;

		private Task pendingTask;

		private IContainer components;

		internal CustomLabelControl lbFunctionDeclaration;

		internal CustomLabelControl lbFunctionDescription;

		internal CustomLabelControl lbParameterDescription;

		private TableLayoutPanel tableLayoutPanel;

		private CounterControl functionCounter;

		private readonly Animator animator = new Animator(null);

		private readonly ParameterInfoContentGenerator contentGenerator = new ParameterInfoContentGenerator();
	}
}
