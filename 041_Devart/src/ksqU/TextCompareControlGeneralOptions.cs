/*
 * Builds an options page for text-compare colors: five color editors that accept null, each with a
 * reset button, plus a live preview panel, placed in a two-column table. The editors and the
 * preview are bound to the same TextCompareOptionsViewModel properties through one MVVMContext, so
 * a color picked in an editor reaches the preview through the view model. LoadToControls opens an
 * option edit group and loads the view model from it. ApplyChanges then saves into that group and
 * commits it, while DiscardChanges closes it without committing. LoadToControls must therefore run
 * first. Editors show a "default" caption when their color matches the view model's default.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.TextComparer;
using Devart.Shell;
using Devart.Shell.UI.Forms.Options;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;

using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;

namespace ksqU
{
	[TextEditorOptionPageCategory]
	[OptionPage(
		Id = "InternalTextCompare",
		Order = 60,
		Category = "TextEditor",
		Name = "OptionsForm_TextCompare",
		Resource = typeof(Devart.SytaTor.CommonServicesSR),
		Feature = "TextCompareModule")]
	internal class TextCompareControlGeneralOptions: OptionPage
	{
		public TextCompareControlGeneralOptions()
		{
			Name = "TextCompareControlGeneralOptions";
			Dock = DockStyle.Fill;

			/*
			 * Layout
			 */
			DSeparator lbColors = new DSeparator(TextCompareRes.TextCompareControlGeneralOptions_lbColors_Text, DevExpress.Utils.HorzAlignment.Default)
			{
				Name = nameof(lbColors)
			};

			DLabelControl lbRemovedColor = new DLabelControl()
			{
				Name = nameof(lbRemovedColor),
				Text = TextCompareRes.TextCompareControlGeneralOptions_lbRemovedColor_Text
			};

			DColorEdit cbRemovedColor = new DColorEdit()
			{
				Name = nameof(cbRemovedColor)
			};
			// Null input is allowed, so an editor's value can be null rather than a Color;
			// CustomDisplayDefaultValue checks the type for this reason.
			cbRemovedColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			// The command binding below reaches this Undo button as Buttons[1], so it must stay
			// the second button in the collection; inserting another button before it would bind
			// the reset command to the wrong button. The same holds for the other four editors.
			cbRemovedColor.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Undo, TextCompareRes.TextCompareControlGeneralOptions_useDefault_ToolTip));
            cbRemovedColor.CustomDisplayText += CbRemovedColor_CustomDisplayText;

			DLabelControl lbAddedColor = new DLabelControl()
			{
				Name = nameof(lbAddedColor),
				Text = TextCompareRes.TextCompareControlGeneralOptions_lbAddedColor_Text
			};

			DColorEdit cbAddedColor = new DColorEdit()
			{
				Name = nameof(cbAddedColor)
			};
			cbAddedColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			cbAddedColor.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Undo, TextCompareRes.TextCompareControlGeneralOptions_useDefault_ToolTip));
			cbAddedColor.CustomDisplayText += CbAddedColor_CustomDisplayText;

			DLabelControl lbRemovedHighlightColor = new DLabelControl()
			{
				Name = nameof(lbRemovedHighlightColor),
				Text = TextCompareRes.TextCompareControlGeneralOptions_lbRemovedHighlightColor_Text
			};

			DColorEdit cbRemovedHighlightColor = new DColorEdit()
			{
				Name = nameof(cbRemovedHighlightColor)
			};
			cbRemovedHighlightColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			cbRemovedHighlightColor.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Undo, TextCompareRes.TextCompareControlGeneralOptions_useDefault_ToolTip));
			cbRemovedHighlightColor.CustomDisplayText += CbRemovedHighlightColor_CustomDisplayText;

			DLabelControl lbAddedHighlightColor = new DLabelControl()
			{
				Name = nameof(lbAddedHighlightColor),
				Text = TextCompareRes.TextCompareControlGeneralOptions_lbAddedHighlightColor_Text
			};

			DColorEdit cbAddedHighlightColor = new DColorEdit()
			{
				Name = nameof(cbAddedHighlightColor)
			};
			cbAddedHighlightColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			cbAddedHighlightColor.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Undo, TextCompareRes.TextCompareControlGeneralOptions_useDefault_ToolTip));
			cbAddedHighlightColor.CustomDisplayText += CbAddedHighlightColor_CustomDisplayText;

			DLabelControl lbSelectionColor = new DLabelControl()
			{
				Name = nameof(lbSelectionColor),
				Text = TextCompareRes.TextCompareControlGeneralOptions_lbSelectionColor_Text
			};

			DColorEdit cbSelectionColor = new DColorEdit()
			{
				Name = nameof(cbSelectionColor)
			};
			cbSelectionColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			cbSelectionColor.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Undo, TextCompareRes.TextCompareControlGeneralOptions_useDefault_ToolTip));
			cbSelectionColor.CustomDisplayText += CbSelectionColor_CustomDisplayText;

			DSeparator lbSample = new DSeparator(TextCompareRes.TextCompareControlGeneralOptions_lbSample_Text, DevExpress.Utils.HorzAlignment.Default)
			{
				Name = nameof(lbSample)
			};

			TextComparePreviewer pnSample = new TextComparePreviewer()
			{
				AutoScroll = true,
				Dock = DockStyle.Fill,
				Margin = Devart.Windows.Forms.Paddings.DefaultMargin,
				Name = nameof(pnSample)
            };

			DTableLayoutPanel tlpPage = new DTableLayoutPanel()
			{
				Name = nameof(tlpPage)
			};
			// Layout is suspended while the controls are added so the table is not re-laid out
			// after each Add; ResumeLayout(false) leaves the actual layout pass to happen later.
			tlpPage.SuspendLayout();
			// Two columns, with column 1 (the editors) given the 100 percent share of the width.
			tlpPage.InitColumnStyles(2, (1, new ColumnStyle(SizeType.Percent, 100F)));
			// Eight rows: the Colors separator, five color rows, the Sample separator, and row 7
			// for the preview, which takes the remaining height.
			tlpPage.InitRowStyles(8, (7, new RowStyle(SizeType.Percent, 100F)));

			// The separators and the preview span both columns; the span is set from ColumnCount,
			// so it follows any change to the column count.
			tlpPage.SetColumnSpan(lbColors, tlpPage.ColumnCount);
			tlpPage.Controls.Add(lbColors, 0, 0);
			tlpPage.Controls.Add(lbRemovedColor, 0, 1);
			tlpPage.Controls.Add(cbRemovedColor, 1, 1);
			tlpPage.Controls.Add(lbAddedColor, 0, 2);
			tlpPage.Controls.Add(cbAddedColor, 1, 2);
			tlpPage.Controls.Add(lbRemovedHighlightColor, 0, 3);
			tlpPage.Controls.Add(cbRemovedHighlightColor, 1, 3);
			tlpPage.Controls.Add(lbAddedHighlightColor, 0, 4);
			tlpPage.Controls.Add(cbAddedHighlightColor, 1, 4);
			tlpPage.Controls.Add(lbSelectionColor, 0, 5);
			tlpPage.Controls.Add(cbSelectionColor, 1, 5);
			tlpPage.SetColumnSpan(lbSample, tlpPage.ColumnCount);
			tlpPage.Controls.Add(lbSample.IndentTop(1), 0, 6);
			tlpPage.SetColumnSpan(pnSample, tlpPage.ColumnCount);
			tlpPage.Controls.Add(pnSample.IndentLeft(1), 0, 7);

			tlpPage.ResumeLayout(false);
			Controls.Add(tlpPage);

			/*
			 * Connect to ViewModel
			 */
			MVVMContext = new MVVMContext();
			// The view model type is set before OfType and the bindings, so the context knows
			// which view model to create and bind against.
			MVVMContext.ViewModelType = typeof(TextCompareOptionsViewModel);
			var fluentAPI = MVVMContext.OfType<TextCompareOptionsViewModel>();

			// Each editor's Color is bound to one view-model property, which also accepts nulls
			// from the editor.
			fluentAPI.SetBinding(cbRemovedColor, cb => cb.Color, vm => vm.RemovedLineColor);
			fluentAPI.SetBinding(cbAddedColor, cb => cb.Color, vm => vm.AddedLineColor);
			fluentAPI.SetBinding(cbRemovedHighlightColor, cb => cb.Color, vm => vm.RemovedBlockHighlightColor);
			fluentAPI.SetBinding(cbAddedHighlightColor, cb => cb.Color, vm => vm.AddedBlockHighlightColor);
			fluentAPI.SetBinding(cbSelectionColor, cb => cb.Color, vm => vm.SelectedLineColor);

			// The preview binds to the same five properties, so any editor change shows in the
			// sample with no extra event wiring.
			fluentAPI.SetBinding(pnSample, pn => pn.RemovedLineColor, vm => vm.RemovedLineColor);
			fluentAPI.SetBinding(pnSample, pn => pn.AddedLineColor, vm => vm.AddedLineColor);
			fluentAPI.SetBinding(pnSample, pn => pn.RemovedBlockHighlightColor, vm => vm.RemovedBlockHighlightColor);
			fluentAPI.SetBinding(pnSample, pn => pn.AddedBlockHighlightColor, vm => vm.AddedBlockHighlightColor);
			fluentAPI.SetBinding(pnSample, pn => pn.SelectedLineColor, vm => vm.SelectedLineColor);

			// Each Undo button runs the reset command for its own color, which sets that property
			// back to its default in the view model.
			fluentAPI.BindCommand(
				cbRemovedColor.Properties.Buttons[1],
				x => x.ResetRemovedLineColor);
			fluentAPI.BindCommand(
				cbAddedColor.Properties.Buttons[1],
				x => x.ResetAddedLineColor);
			fluentAPI.BindCommand(
				cbRemovedHighlightColor.Properties.Buttons[1],
				x => x.ResetRemovedBlockHighlightColor);
			fluentAPI.BindCommand(
				cbAddedHighlightColor.Properties.Buttons[1],
				x => x.ResetAddedBlockHighlightColor);
			fluentAPI.BindCommand(
				cbSelectionColor.Properties.Buttons[1],
				x => x.ResetSelectedLineColor);

			// The first delegate subscribes to StyleChanged and the second unsubscribes. The
			// returned handle is kept so Dispose can detach the page from the service.
			_disposableDoWhenCreated = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(
				o1 => o1.StyleChanged += OnVisualStyleChanged,
				o2 => o2.StyleChanged -= OnVisualStyleChanged);
		}

		protected override void Dispose(bool disposing)
		{
			// The handle is released only on explicit disposal; the null-conditional call covers a
			// handle that was never assigned.
			if (disposing)
				_disposableDoWhenCreated?.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Together with CustomResetPageDefault, this lets the page handle a reset itself in
		/// ResetPageToDefault.
		/// </summary>
		public override bool CanResetPageDefaults
		{
			get { return true; }
		}
		public override bool CustomResetPageDefault
		{
			get { return true; }
		}

		/// <summary>
		/// The view model is fetched from the context on every access rather than cached in a
		/// field.
		/// </summary>
		private TextCompareOptionsViewModel ViewModel => MVVMContext.GetViewModel<TextCompareOptionsViewModel>();

		public override void LoadToControls()
		{
			// The group name must match the one passed to FinishEditGroup in ApplyChanges and
			// DiscardChanges. The returned group is kept for Save.
			_optionGroup = ServiceManager.Options.StartEditGroup("InternaltextCompareControl");
			ViewModel.Load(_optionGroup);
		}

		public override void ApplyChanges()
		{
			// Saves into the group opened by LoadToControls; if LoadToControls has not run,
			// _optionGroup is still null here.
			ViewModel.Save(_optionGroup);
			ServiceManager.Options.FinishEditGroup("InternaltextCompareControl", true);
		}

		public override void DiscardChanges()
		{
			// Only the edit group is closed with false; the view model itself is left unchanged.
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup("InternaltextCompareControl", false);
		}

		/// <summary>
		/// The optionGroup argument is ignored; the reset acts only on the view model.
		/// </summary>
		public override void ResetPageToDefault(IOptionGroup optionGroup)
		{
			ViewModel.Reset();
		}
		private void OnVisualStyleChanged(object sender, EventArgs e)
		{
			// Asks the view model to refresh whenever the visual style changes; what gets updated
			// is up to the view model.
			ViewModel.Refresh();
		}

		/// <summary>
		/// The display text is replaced only when the value is a Color and the predicate accepts
		/// it. For example, if the removed-line editor holds the default removed-line color, it
		/// shows the Default caption instead of the color's own text.
		/// </summary>
		private void CustomDisplayDefaultValue(Func<Color, bool> isDefault, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			// The editors allow null input, so a value that is not a Color keeps its own display
			// text.
			if (e.Value is Color && isDefault((Color)e.Value))
				e.DisplayText = TextCompareRes.TextCompareControlGeneralOptions_Default;
		}

		/// <summary>
		/// The five handlers differ only in the view-model predicate they pass to
		/// CustomDisplayDefaultValue.
		/// </summary>
		private void CbRemovedColor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			CustomDisplayDefaultValue(ViewModel.IsDefaultRemovedLineColor, e);
		}

		private void CbAddedColor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			CustomDisplayDefaultValue(ViewModel.IsDefaultAddedLineColor, e);
		}

		private void CbRemovedHighlightColor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			CustomDisplayDefaultValue(ViewModel.IsDefaultRemovedBlockHighlightColor, e);
		}

		private void CbAddedHighlightColor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			CustomDisplayDefaultValue(ViewModel.IsDefaultAddedBlockHighlightColor, e);
		}

		private void CbSelectionColor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			CustomDisplayDefaultValue(ViewModel.IsDefaultSelectedLineColor, e);
		}

		/// <summary>
		/// Set by LoadToControls and read by ApplyChanges.
		/// </summary>
		private IOptionGroup _optionGroup;

		private readonly IDisposable _disposableDoWhenCreated;

		/// <summary>
		/// A field named after its type, created once in the constructor; every binding and the
		/// ViewModel property go through it.
		/// </summary>
		private readonly MVVMContext MVVMContext;
	}
}
