/*
 * Shows parameter info for a function call in a borderless topmost popup, with a loading state
 * while the data is fetched. ShowParameterInfoWindow takes a task that yields the view model,
 * shows an animated loading message, and drops the result if a newer task has replaced it.
 * UpdateParameterInfo then picks which overload to show, redraws the three labels and the "n of m"
 * counter, and starts a background reload while the model is marked incomplete. That reload goes
 * back through ShowParameterInfoWindow, so loading repeats until a complete model arrives. The
 * user cycles overloads with the counter buttons or by clicking the labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;
using Devart.Shell;
using DevExpress.XtraEditors;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

namespace Devart.SytaTor.ZalbeLia
{
	internal class ParameterInfoWindow : LayoutWindow
	{
		private ParameterInfoViewModel viewModel;
		/// <summary>
		/// Index into Functions of the overload on screen; it is reset to 0 when the window hides
		/// or the call's opening brace moves.
		/// </summary>
		private int functionIndex;
		/// <summary>
		/// Set once the user scrolls by hand, so CorrectFunctionIndex keeps that choice unless the
		/// overload has too few parameters.
		/// </summary>
		private bool _functionChanged;
		/// <summary>
		/// Counts loads still pending; the animator stops only when this returns to zero, and
		/// scrolling is ignored while it is above zero.
		/// </summary>
		private int showLoadIndicautorRefCount;
		/// <summary>
		/// Holds the latest task given to ShowParameterInfoWindow; an older task that finishes
		/// later fails the identity check and is discarded.
		/// </summary>
		private Task renderTask;
		private readonly Animator Animator = new Animator(null);
		private readonly ParameterInfoContentGenerator _ParameterInfoContentGenerator = new ParameterInfoContentGenerator();
		public ParameterInfoWindow(IIocContainer container, IZalbeLiaWindowHost host)
			:base(container, host)
		{
			InitializeComponent();

			Animator.FrameChanged += Animator_FrameChanged;
		}


		public override Font Font
		{
			get { return base.Font; }
			set
			{
				// Gives all four child controls the window's font so they measure and render
				// alike.
				base.Font = lbFunctionDeclaration.Font = lbFunctionDescription.Font = lbParameterDescription.Font = functionCounter.Font = value;
			}
		}

		public bool IsCounterShowed
		{
			// A null Functions list makes the comparison false, so the counter stays hidden.
			get { return Functions?.Count > 1; }
		}

		private IList<FunctionViewModel> Functions
		{
			get { return viewModel?.Functions; }
		}

		private bool IsIncomplete
		{
			get { return viewModel?.UpdateInfo.IncompleteInfo?.IsIncomplete == true; }
		}

		private int ParameterIndex
		{
			get { return viewModel.ParameterIndex; }
		}

		private bool IsParameterDefined
		{
			get { return viewModel.IsParameterDefined; }
		}

		#region Event handlers

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible)
			{
				// Clearing this makes any load still in flight count as stale when it completes,
				// since null never equals its task.
				renderTask = null;
				functionIndex = 0;
				_functionChanged = false;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}
		#endregion

		protected override ZalbeLiaWindowAccessibleObject CreateZalbeLiaWindowAccessibleObject()
		{
			return new ParameterInfoWindowAccessibleObject(this);
		}

		public event EventHandler<ParameterInfoViewModel> Updated;

		public async void ShowParameterInfoWindow(Task<ParameterInfoViewModel> getModelTask)
		{
			renderTask = getModelTask;
			// Paired with IndicatorLoaded in the finally block, so every call balances the ref
			// count even if the await throws.
			IndicatorLoading();

			try
			{
				if (!Visible)
					IsFunctionInfoNotExist(Animator.CurrentFrame, ZalbeLiaSR.LoadingNotification);

				var model = await getModelTask;
				// A newer call or hiding the window has replaced renderTask, so this result is
				// stale.
				if (renderTask != getModelTask)
					return;

				UpdateParameterInfo(model);
				Updated?.Invoke(this, model);
			}
			finally
			{
				IndicatorLoaded();
			}
		}

		public void UpdateParameterInfo(ParameterInfoViewModel viewModel)
		{
			// A different opening brace position means a different call, so the overload choice
			// starts again from the first overload; so does a model with fewer overloads.
			if (this.viewModel?.BracesRange.Start != viewModel?.BracesRange.Start || functionIndex >= (viewModel?.Functions?.Count ?? 0))
				functionIndex = 0;

			this.viewModel = viewModel;
			CorrectFunctionIndex();

			UpdateView();

			if (IsIncomplete)
				ShowParameterInfoWindow(UpdateParameterInfoViewModel(viewModel));
		}

		private void CorrectFunctionIndex()
		{
			if (Functions?.Count > 1)
			{
				var commasCount = viewModel.CommaLocations?.Count ?? 0;
				// With 2 commas the caret is in the third argument, so an overload needs at least
				// 3 parameters; with no commas it needs 1 only if a parameter is defined,
				// otherwise 0.
				var minParametersCount = commasCount + (commasCount > 0 || IsParameterDefined ? 1 : 0);
				if (!_functionChanged || Functions[functionIndex].Parameters.Count < minParametersCount)
				{
					for (int i = 0; i < Functions.Count; i++)
						if (Functions[i].Parameters.Count >= minParametersCount || i == Functions.Count - 1)
						{
							functionIndex = i;
							_functionChanged = false;
							break;
						}
				}
			}
		}

		private Task<ParameterInfoViewModel> UpdateParameterInfoViewModel(ParameterInfoViewModel viewModel)
		{
			// Runs the reload on the thread pool, passing the old model in as state.
			return Task.Factory.StartNew(state =>
			{
				var oldModel = (ParameterInfoViewModel)state;
				var oldData = oldModel.UpdateInfo;

				var repository = ServiceManager.GetService<IDeclarationRepository>();
				var version = repository.Version;
				repository.LoadUp(oldData.IncompleteInfo).Wait();
				// An unchanged version means the load added nothing; clearing the incomplete info
				// ends the reload loop by returning the old model as complete.
				if (repository.Version == version)
				{
					oldData.IncompleteInfo = IncompletesStorage.Empty;
					return oldModel;
				}


				// Otherwise the provider rebuilds the model from the saved context, and the new
				// model may still be incomplete.
				return (ParameterInfoViewModel) oldData.Provider.GetViewModel(oldData.UpdateContext);
			}, viewModel);
		}

		public void ScrollFunction(bool tableScrollDown = true)
		{
			if (showLoadIndicautorRefCount > 0)
				return;

			// if model is bad so scroll doesn't required
			if (viewModel?.IsValid ?? false)
			{
				_functionChanged = true;
				if (tableScrollDown)
				{
					// Wraps from the last overload to the first; the branch below wraps from the
					// first to the last.
					if (++functionIndex >= Functions.Count)
						functionIndex = 0;
				}
				else
				{
					if (--functionIndex < 0)
						functionIndex = Functions.Count - 1;
				}
			}

			// Passing false keeps the counter's current visibility.
			UpdateView(false);
		}

		private void UpdateView(bool showCounter = true)
		{
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();

            try
            {
				if (viewModel == null || !viewModel.IsValid)
				{
					IsFunctionInfoNotExist(ServiceManager.Images.GetImage(20), ZalbeLiaSR.DeclarationNotFound);
					return;
				}

				if (IsIncomplete)
				{
					IsFunctionInfoNotExist(Animator.CurrentFrame, ZalbeLiaSR.LoadingNotification);
					return;
				}

				Render(showCounter);
			}
			finally
			{
                tableLayoutPanel.ResumeLayout(true);
                ResumeLayout(true);
			}

		}

		/// <summary>
		/// Shows a single status line with an image; clearing the other labels hides them through
		/// LabelTextChanged.
		/// </summary>
		private void IsFunctionInfoNotExist(Image image, string message)
		{
			functionCounter.Visible = false;
			lbFunctionDeclaration.Appearance.Image = image;

			SetLabelText(lbFunctionDeclaration, message, 0.7);
			SetLabelText(lbFunctionDescription, string.Empty, 0.7);
			SetLabelText(lbParameterDescription, string.Empty, 0.7);
		}

		private void Render(bool showCounter)
		{
			if (showCounter)
				functionCounter.Visible = IsCounterShowed;
	
            // For example, the second of three overloads shows "2 of 3", formatted with the
            // invariant culture.
            functionCounter.Text = string.Format(CultureInfo.InvariantCulture, "{0} of {1}", functionIndex + 1, Functions.Count);
			lbFunctionDeclaration.Appearance.Image = null;

			var function = Functions[functionIndex];
			SetLabelText(lbFunctionDeclaration, _ParameterInfoContentGenerator.GetDeclarationText(function, ParameterIndex), 0.7);
			SetLabelText(lbFunctionDescription, function.Description, 0.7);
			SetLabelText(lbParameterDescription, _ParameterInfoContentGenerator.GetParameterDescription(function, ParameterIndex), 0.7);
		}

		private void IndicatorLoading()
		{
			showLoadIndicautorRefCount++;
			Animator.Start();
		}

		private void IndicatorLoaded()
		{
			showLoadIndicautorRefCount--;

			if (showLoadIndicautorRefCount == 0)
				Animator.Stop();
		}

		private void PrevFunctionClick(object sender, EventArgs e)
		{
			ScrollFunction(false);
		}

		private void NextFunctionClick(object sender, EventArgs e)
		{
			ScrollFunction();
		}
		private void ControlMouseDown(object sender, MouseEventArgs e)
		{
			ScrollFunction();
		}

		private void LabelTextChanged(object sender, EventArgs e)
		{
			// Each label hides itself when its text is empty, so the auto-sized layout shrinks
			// around the lines that remain.
			var label = sender as LabelControl;
			if (label != null)
				label.Visible = !string.IsNullOrEmpty(label.Text);
		}

		void Animator_FrameChanged(object sender, Image e)
		{
			// Only the declaration label repaints, because it carries the current animation frame
			// as its image while loading.
			lbFunctionDeclaration.Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// Drops the pending task so a load that completes after disposal is treated as
				// stale.
				renderTask = null;
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        internal CustomLabelControl lbFunctionDeclaration;
        internal CustomLabelControl lbFunctionDescription;
        internal CustomLabelControl lbParameterDescription;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private CounterControl functionCounter;

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.functionCounter = new Devart.SytaTor.ZalbeLia.CounterControl();
            this.lbFunctionDeclaration = new CustomLabelControl();
            this.lbFunctionDescription = new Devart.SytaTor.ZalbeLia.CustomLabelControl();
            this.lbParameterDescription = new Devart.SytaTor.ZalbeLia.CustomLabelControl();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbFunctionDeclaration
            // 
            this.lbFunctionDeclaration.AllowHtmlString = true;
            this.lbFunctionDeclaration.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.lbFunctionDeclaration.LookAndFeel.UseWindowsXPTheme = true;
            this.lbFunctionDeclaration.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbFunctionDeclaration.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lbFunctionDeclaration.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.lbFunctionDeclaration.Margin = new System.Windows.Forms.Padding(4, 2, 2, 2);
            this.lbFunctionDeclaration.Name = "lbFunctionDeclaration";
            this.lbFunctionDeclaration.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDown);
            // 
            // lbFunctionDescription
            // 
            this.lbFunctionDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.lbFunctionDescription.LookAndFeel.UseWindowsXPTheme = true;
            this.lbFunctionDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbFunctionDescription.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lbFunctionDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lbFunctionDescription.Margin = new System.Windows.Forms.Padding(4, 0, 2, 2);
            this.lbFunctionDescription.Name = "lbFunctionDescription";
            this.lbFunctionDescription.Visible = false;
            this.lbFunctionDescription.TextChanged += new System.EventHandler(this.LabelTextChanged);
            this.lbFunctionDescription.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDown);
            // 
            // lbParameterDescription
            // 
            this.lbParameterDescription.AllowHtmlString = true;
            this.lbParameterDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.lbParameterDescription.LookAndFeel.UseWindowsXPTheme = true;
            this.lbParameterDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbParameterDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lbParameterDescription.Margin = new System.Windows.Forms.Padding(3, 0, 2, 2);
            this.lbParameterDescription.Name = "lbParameterDescription";
            this.lbParameterDescription.Visible = false;
            this.lbParameterDescription.TextChanged += new System.EventHandler(this.LabelTextChanged);
            this.lbParameterDescription.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDown);
            // 
            // functionCounter
            // 
            this.functionCounter.AutoSize = true;
            this.functionCounter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.functionCounter.Margin = new System.Windows.Forms.Padding(4, 2, 2, 0);
            this.functionCounter.Visible = false;
            this.functionCounter.Name = "functionCounter";
            this.tableLayoutPanel.SetRowSpan(this.functionCounter, 3);
            this.functionCounter.NextItemClick += new System.EventHandler(this.NextFunctionClick);
            this.functionCounter.PrevItemClick += new System.EventHandler(this.PrevFunctionClick);
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Controls.Add(this.functionCounter, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.lbFunctionDeclaration, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.lbFunctionDescription, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.lbParameterDescription, 1, 2);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ControlMouseDown);
            // 
            // ParameterInfoWindow
            // 
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ParameterInfoWindow";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.TopMost = true;
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
