using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia.Highlight {
	public class HighlightController : IZalbeLiaController, IDisposable {
		private readonly IZalbeLiaWindowHost _host;
		private readonly IHostManager _hostManager;
		private readonly ITextHighlighter _textHighlighter;
		private readonly ZalbeLiaOptionGroup _zalbeLiaOptions;
		private readonly IOptionGroup _textOptions;
		/// <summary>
		/// Highlight types enabled by the options
		/// </summary>
		private HighlightType _highlightTypes;
		private bool _navigationEnabled;
		/// <summary>
		/// Spans holding the caret after the last marker update; while the caret stays inside all
		/// of them, a caret move does not refresh.
		/// </summary>
		private readonly List<HighlightSpan> _caretSpans = new List<HighlightSpan>(2);
		private bool _disposed;
		/// <summary>
		/// Highlight view models grouped by type
		/// </summary>
		private readonly HighlightViewModelStore _views;
		private Color _braceColor;
		private Color _referenceColor;
		private bool _textEdited;
		#region syntax pair
		private const string SYNTAXSPECIALSMARKER = "HighlightSyntaxMarker";
		private const string INSERTVALUESSYNTAXMARKER = "HighlightInsertValuesMarker";

		/// <summary>
		/// Token number of the opening parenthesis
		/// </summary>
		private readonly int _openParenthesisToken;
		private readonly int _closeParenthesisToken;
		/// <summary>
		/// Token number of the comma
		/// </summary>
		private readonly int _commaToken;
		#endregion syntax pair

		#region constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="HighlightController"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="host">The host.</param>
		/// <param name="hostManager">The host manager.</param>
		public HighlightController(IIocContainer container, IZalbeLiaWindowHost host, IHostManager hostManager) {
			_views = new HighlightViewModelStore();
			_host = host;
			_hostManager = hostManager;
			_textHighlighter = host.TextHighlighter;
			_zalbeLiaOptions = (ZalbeLiaOptionGroup)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
			_textOptions = ServiceManager.Options.GetOptionGroup("Text");
			var schema = container.Resolve<ISyntaxSchema>();
			_openParenthesisToken = schema.GetTokenNumber("(");
			_closeParenthesisToken = schema.GetTokenNumber(")");
			_commaToken = schema.GetTokenNumber(",");
			subscribeOnEvents(true);
			InitializeOptions();
		}
		#endregion

		/// <summary>
		/// Gets the feature.
		/// </summary>
		/// <value>The feature.</value>
		public ZalbeLiaFeature Feature {
			get { return ZalbeLiaFeature.Highlight; }
		}

		/// <summary>
		/// Gets a value indicating whether [supports plain text].
		/// </summary>
		/// <value><c>true</c> if [supports plain text]; otherwise, <c>false</c>.</value>
		public bool SupportPlainText {
			get { return true; }
		}

		/// <summary>
		/// Milliseconds to wait on the view model task before a progress dialog is shown.
		/// </summary>
		public int UpdateViewModelDelay { get { return 1000; } }

		/// <summary>
		/// Gets a value indicating whether highlighting is active.
		/// </summary>
		private bool IsActive() {
			// Highlighting runs only in the default host mode and with at least one type enabled
			// by the options.
			return _hostManager.Mode == CompletionMode.Default && _highlightTypes != HighlightType.None;
		}

		private bool IsHighlighting() {
			return IsActive() && !_disposed;
		}

		/// <summary>
		/// Subscribes to or unsubscribes from service events
		/// </summary>
		/// <param name="subscribe">true to subscribe, false to unsubscribe</param>
		private void subscribeOnEvents(bool subscribe) {
			if (subscribe) {
				ServiceManager.Options.OptionsChanged += this
				  .OnOptionsChanged;
				ServiceManager.VisualStyle.StyleChanged += this.OnStyleChanged;
			}
			else {
				ServiceManager.Options.OptionsChanged -= this
				  .OnOptionsChanged;
				ServiceManager.VisualStyle.StyleChanged -= this.OnStyleChanged;
			}
		}

		/// <summary>
		/// Reads the options and sets up the controller and its markers accordingly
		/// </summary>
		private void InitializeOptions() {
			ColoredElement braceMatching;
			ColoredElement highlightReferences;
			_highlightTypes = HighlightType.None;
			if (ServiceManager.Features.IsAvailable("HighlightOccurances")
			  && _zalbeLiaOptions.EnableHighlightOccurences) {
				// A single option turns on three types at once: references, syntax pairs and
				// insert-value pairs.
				_highlightTypes |= HighlightType.Occurrences | HighlightType.SyntaxPairs | HighlightType.InsertValues;
			}

			if (_textOptions.GetValue<bool>("BracketMatching")) {
				_highlightTypes |= HighlightType.Brackets;
			}

			_navigationEnabled = _zalbeLiaOptions.EnableNavigation;
			SortedList<string, ColoredElement> font_colors_options =
			  (SortedList<string, ColoredElement>)_textOptions.GetValue("FontColorsOptions");
			braceMatching = font_colors_options["BraceMatching"];
			highlightReferences = font_colors_options["HighlightReferences"];
			_braceColor = braceMatching.BackColor;
			_referenceColor = highlightReferences.BackColor;
			// Marker colour updates are batched so the editor repaints once.
			_textHighlighter.BeginUpdate();
			try {
				// Insert-value markers take the references colour and syntax markers take the
				// brace colour, matching the colour choice in AddMarkers.
				this._textHighlighter.GetMarkers("HighlightInsertValuesMarker").ForEach(delegate(IHighlightTextMarker marker) {
					((HighlightTextMarkerBase)marker).UpdateFrom(highlightReferences);
				});
				this._textHighlighter.GetMarkers("HighlightSyntaxMarker").ForEach(delegate(IHighlightTextMarker marker) {
					((HighlightTextMarkerBase)marker).UpdateFrom(braceMatching);
				});
			}
			finally {
				_textHighlighter.EndUpdate();
			}
		}

		/// <summary>
		/// Handles the OptionsChanged event of the ServiceManager.Options control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Devart.Shell.OptionsChangedEventArgs"/> instance containing the event data.</param>
		private void OnOptionsChanged(object sender, OptionsChangedEventArgs e) {
			if (_disposed) return;

			if (e.OptionGroup == _zalbeLiaOptions || e.OptionGroup == _textOptions) {
				InitializeOptions();
				// Changed options can alter the enabled types, so the view model is rebuilt at the
				// current caret.
				_hostManager.StartUpdateViewModel(this, _host.CaretPosition);
			}
		}

		/// <summary>
		/// Handles the StyleChanged event of the Manager.VisualStyle control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnStyleChanged(object sender, EventArgs e) {
			InitializeOptions();
		}

		#region IEditorModule Members

		/// <summary>
		/// Previews the event.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		/// <returns>The priority of event</returns>
		public int PreviewEvent(ZalbeLiaEventArgs eventArgs) {
			if (IsActive()) {
				switch (eventArgs.EventId) {
				case "TextReplaced":
				case "TextChanged":
				case "CharTyped":
				case "DeleteSymbols":
				case "Undo":
					return 100;
				case "ItemInserting":
					InsertingItemEventArgs insertingItemEventArgs = eventArgs as InsertingItemEventArgs;
					// Takes priority only when a code fragment is inserted; any other item returns
					// 0.
					return insertingItemEventArgs == null || !(insertingItemEventArgs.Item is ICodeFragment) ? 0 : 500;
				case "ViewModelUpdated":
					return 100;
				case "RefactorRename":
					return 500;
				case "GotoBrace":
				case "GoToSyntaxPair":
				case "GotoBraceExtend":
					// With navigation disabled these commands are left to other handlers.
					return _navigationEnabled ? 500 : 0;
				}
			}

			// Caret moves are always claimed, so the inactive state can still be handled in
			// ProcessEvent.
			return eventArgs.EventId == "CaretPositionChanged" ? 100 : 0;
		}

		/// <summary>
		/// Processes the event.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		/// <returns>
		/// True if event was processed by module and another modules mustn't do anything with it
		/// </returns>
		public bool ProcessEvent(ZalbeLiaEventArgs eventArgs) {
			Tracer.WriteInfoLine("ZalbeLia (Enter Highlight): process event " + eventArgs.EventId);
			try {
				switch (eventArgs.EventId) {
				case "TextReplaced":
				case "RefactorRename":
				case "ItemInserting":
					return ResetHighlights(eventArgs, false);
				case "TextChanged":
					return ResetHighlights(eventArgs, true);
				case "DeleteSymbols":
				case "CharTyped":
				case "Undo":
					// Marks that the next caret move comes from typing, so OnCaretPositionChanged
					// can skip the lookup.
					_textEdited = true;
					return false;
				case "CaretPositionChanged":
					return this.OnCaretPositionChanged((CaretPosChangedZalbeLiaArgs)eventArgs);
				case "ViewModelUpdated":
					return this.OnViewModelUpdated((ViewModelUpdatedArgs)eventArgs);
				case "GoToSyntaxPair":
					GoToSyntaxPair(HighlightType.SyntaxPairs | HighlightType.InsertValues | HighlightType.Brackets, eventArgs);
					return true;
				case "GotoBrace":
					GoToSyntaxPair(HighlightType.Brackets, eventArgs);
					return true;
				case "GotoBraceExtend":
					// Taken before navigation, so the selection runs from the old caret to the
					// pair, ordered start before end.
					Point syntaxPairPoint = _host.CaretPosition;
					GoToSyntaxPair(HighlightType.Brackets, eventArgs);
					Point caretPoint = _host.CaretPosition;
					_host.Selection = PointComparer.ComparePoints(syntaxPairPoint, caretPoint) < 0
					  ? new TextSpan(syntaxPairPoint, caretPoint).ToRect()
					  : new TextSpan(caretPoint, syntaxPairPoint).ToRect();
					return true;
				default:
					return false;
				}
			}
			finally {
				Tracer.WriteInfoLine("ZalbeLia (Leave Highlight): process event " + eventArgs.EventId);
			}
		}

		public void FillSettings(ContextHelperCreationSettings settings) {
		}

		/// <summary>
		/// Goes to syntax pair based on the specified caret point position.
		/// </summary>
		private void GoToSyntaxPair(HighlightType highlightType, ZalbeLiaEventArgs eventArgs) {
			eventArgs.Handled = true;
			HighlightViewModel container = FindHighlights(highlightType)?.FirstOrDefault();
			if (container == null)
				return;

			Point caret = this._host.CaretPosition;
			bool retrieveSkipped = true;
			// Skips fragments up to and including the first one holding the caret, then picks the
			// next. The &= latch stops skipping once a match is seen. When the caret is in the
			// last fragment or in none, it wraps to the first.
			HighlightSpan highlightSpan = container.Fragments
			  .SkipWhile(f => retrieveSkipped &= !f.ContainsPoint(caret))
			  .Skip(1).FirstOrDefault() ?? container.Fragments.First();
			_host.CaretPosition = highlightSpan.NavigateTo == NavigationTarget.ToBackEdge ? highlightSpan.End : highlightSpan.Start;
		}

		/// <summary>
		/// Kicks off viewmodel update task if necessary and searches for highlights under the current caret position.
		/// </summary>
		/// <param name="highlightType">Type of highlight entries to navigate through.</param>
		/// <returns>Enumerable object containing matches for the specified highlight entries.</returns>
		private IEnumerable<HighlightViewModel> FindHighlights(HighlightType highlightType) {
			Point caret_pos = _host.CaretPosition;// as we deal with viewmodel with invariant caret position
			IEnumerable<HighlightViewModel> res = _views.Find(caret_pos, highlightType);
			if (res != null)
				return res;

			UpdateViewModel();

			// Called a second time because UpdateViewModel may have filled the store.
			return _views.Find(caret_pos, highlightType);
		}

		private void UpdateViewModel() {
			Task<HighlightViewModel> UpdateViewModelTask = _hostManager.UpdateViewModelAsync<HighlightViewModel>(this, _host.CaretPosition);

			using (ProgressDialog progressDialog = new ProgressDialog(ZalbeLiaSR.NavigatingToSyntaxPair, true)) {
				// Blocks the UI thread for up to one second. Only slower updates show the
				// cancellable dialog, which the task continuation closes with OK unless the user
				// cancelled.
				if (!UpdateViewModelTask.Wait(UpdateViewModelDelay)) {
					progressDialog.Shown += delegate {
						UpdateViewModelTask.ContinueWith(a => {
							if (progressDialog.DialogResult != DialogResult.Cancel)
								progressDialog.DialogResult = DialogResult.OK;
						});
					};
					progressDialog.ShowDialog();
				}

				// Result is read only when the dialog was not cancelled. After a cancel the task
				// may still be running, so this check avoids blocking on it.
				if (progressDialog.DialogResult != DialogResult.Cancel && UpdateViewModelTask.Result != null)
					_views.Add(UpdateViewModelTask.Result);
			}
		}

		/// <summary>
		/// Checks the identity of the changes and updates the viewmodel if necessary.
		/// </summary>
		/// <param name="a">Caret position change data.</param>
		private bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs a) {
			// A move caused by the user's own edit is ignored; the text-change events already
			// reset the highlights.
			bool textModified = _textEdited && a.TextModified;
			_textEdited = false;
			if (textModified)
				return false;

			Point currentViewModelPoint = _host.CaretPosition;
			// With at least one caret span, no refresh happens while the caret stays inside all of
			// them.
			if (_caretSpans.Count > 0 && _caretSpans.All(s => s.ContainsPoint(currentViewModelPoint)))
				return false;

			_hostManager.StopUpdateViewModel(this);
			_caretSpans.Clear();
			// Keeps only the reference occurrences under the new caret, so some highlight shows
			// before the async update finishes.
			_views.NarrowReferences(currentViewModelPoint, _highlightTypes);
			UpdateMarkers();
			if (IsHighlighting())
				_hostManager.StartUpdateViewModel(this, _host.CaretPosition);

			return false;
		}

		private bool OnViewModelUpdated(ViewModelUpdatedArgs a) {
			if (IsHighlighting()) {
				HighlightViewModel viewModel = a.GetViewModel<HighlightViewModel>();
				if (viewModel != null)
					_views.Add(viewModel);

				UpdateMarkers();
			}

			return false;
		}

		private void UpdateMarkers() {
			_textHighlighter.BeginUpdate();
			try {
				ClearMarkers();
				// When highlighting is off, markers are still cleared, so a disabled feature
				// leaves no stale highlights.
				IEnumerable<HighlightViewModel> viewModels = IsHighlighting() ? _views.Find(_host.CaretPosition, _highlightTypes) : null;
				if (viewModels == null) {
					return;
				}

				foreach (HighlightViewModel model in viewModels) {
					foreach (HighlightSpan span in model.Fragments) {
						AddMarkers(span, model);
					}
				}
			}
			finally {
				_textHighlighter.EndUpdate();
			}
		}

		private void AddMarkers(HighlightSpan a, HighlightViewModel c) {
			HighlightIntensity highlightIntensity = a.Intensity;
			// Contains returning 0 means the caret is inside this span. Such spans are tracked for
			// caret moves, and their MediumSelected intensity is lowered to Medium.
			if (a.Contains(_host.CaretPosition) == 0) {
				_caretSpans.Add(a);
				if (highlightIntensity == HighlightIntensity.MediumSelected)
					highlightIntensity = HighlightIntensity.Medium;
			}

			Color color = c.Type == HighlightType.Brackets ? _braceColor : _referenceColor;
			string markerType = c.Type == HighlightType.InsertValues
			  ? INSERTVALUESSYNTAXMARKER
			  : SYNTAXSPECIALSMARKER;
			// One marker per part, since a single fragment can cover several separate text ranges.
			foreach (TextSpan textSpan in a.Parts) {
				var marker = new SpanHighlightMarker(markerType, textSpan, color) { Intensity = highlightIntensity };
				_textHighlighter.AddMarker(marker);
			}
		}

		#endregion

		#region private

		/// <summary>
		/// Recreates the tree of syntax elements.
		/// </summary>
		/// <param name="eventArgs">Event occurrence that triggered the update.</param>
		/// <param name="isDelayed">if set to <c>true</c> [is delayed].</param>
		/// <returns>Always false.</returns>
		private bool ResetHighlights(ZalbeLiaEventArgs eventArgs, bool isDelayed = false) {
			_hostManager.StopUpdateViewModel(this);
			_views.Clear();
			_caretSpans.Clear();
			_textHighlighter.BeginUpdate();
			try {
				if (isDelayed) {
					// A plain text change keeps insert-value markers and moves them along, so they
					// survive typing; other resets remove every marker.
					DisplaceInsertValuesMarkers(eventArgs);
				}
				else {
					ClearMarkers();
				}
			}
			finally {
				this._textHighlighter.EndUpdate();
			}
			// TextReplaced resets without scheduling a rebuild.
			if (IsHighlighting() && eventArgs.EventId != "TextReplaced") {
				_hostManager.StartUpdateViewModel(this, _host.CaretPosition);
			}

			return false;
		}

		private void DisplaceInsertValuesMarkers(ZalbeLiaEventArgs eventArgs) {
			_textHighlighter.RemoveMarkers(SYNTAXSPECIALSMARKER);
			IList<IHighlightTextMarker> highLightMarkers = _textHighlighter.GetVisibleMarkers(INSERTVALUESSYNTAXMARKER);
			if (highLightMarkers == null)
				return;

			bool displaced = false;
			TextChangedZalbeLiaArgs arg = eventArgs as TextChangedZalbeLiaArgs;
			if (arg != null) {
				// Shifting only works within one line; a change that alters the line count drops
				// the markers.
				if (arg.NewEndPoint.Y == arg.OldEndPoint.Y) // only continue if there was no enter pressed
				{
					int deltaX = arg.NewEndPoint.X - arg.OldEndPoint.X;
					Point modificationOrigin = arg.OldEndPoint;

					foreach (IHighlightTextMarker marker in highLightMarkers) {
						// The marker under the edit grows by deltaX. Later markers on the same
						// line are then shifted by deltaX, which depends on the markers being
						// listed in text order.
						if (displaced && marker.Span.Top == modificationOrigin.Y ||
						    marker.Span.Contains(modificationOrigin) == 0) {
							if (!displaceMarker(marker, deltaX, displaced))
								break;
							displaced = true;
						}
					}
				}
			}

			// When no marker held the edit point, or the update failed, all insert-value markers
			// are removed.
			if (!displaced)
				_textHighlighter.RemoveMarkers(INSERTVALUESSYNTAXMARKER);
		}

		private bool displaceMarker(IHighlightTextMarker marker, int deltaX, bool shift) {
			if (shift) {
				((HighlightTextMarkerBase)marker).Span = marker.Span.Shift(deltaX, 0);
				return true;
			}

			TextSpan displacedSpan = marker.Span.Increase(deltaX, 0);
			// The grown span must not be inverted and, unless empty, must not contain a comma
			// outside parentheses. Otherwise the pairing would no longer match and the walk stops.
			if (displacedSpan.Left <= displacedSpan.Right && (displacedSpan.IsEmpty || checkSpanDontCross(displacedSpan))) {
				((HighlightTextMarkerBase)marker).Span = displacedSpan;
				// Tracking the grown span keeps the caret move that follows from clearing the
				// highlight.
				_caretSpans.Add(new HighlightSpan(displacedSpan));
			} else {
				return false;
			}

			return true;
		}

		private bool checkSpanDontCross(TextSpan span) {
			var source = _host.EditorSource as IDbEditorSource;
			var tokenSource = source?.GetTokenSource(span.Start, span.End);
			// Without a token source the span cannot be checked, so it counts as crossing.
			if (tokenSource == null)
				return false;
			int checkup = 0;

			while (tokenSource.NextToken()) {
				int curType = tokenSource.CurrentToken.Type;
				if (curType == _openParenthesisToken)
					++checkup;
				else if (curType == _closeParenthesisToken)
					--checkup;
				else if (curType == _commaToken && checkup == 0)
					return false;
			}

			return true;
		}

		private void ClearMarkers() {
			_textHighlighter.RemoveMarkers(INSERTVALUESSYNTAXMARKER);
			_textHighlighter.RemoveMarkers(SYNTAXSPECIALSMARKER);
		}
		#endregion

		#region IDisposable Members

		public void Dispose() {
			_disposed = true;
			// Markers are removed before unsubscribing; _disposed also makes any late handler
			// calls return early.
			ClearMarkers();
			subscribeOnEvents(false);
		}
		#endregion

		#region Implementation of IEditorModule
		/// <summary>
		/// The delay is constant, so this event never fires and handlers are discarded.
		/// </summary>
		public event EventHandler UpdateViewModelDelayChanged { add { } remove { } }
		#endregion
	}
}
