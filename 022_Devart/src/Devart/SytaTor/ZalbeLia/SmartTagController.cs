/*
 * Drives a small non-focusable tag window that offers to expand text at the caret, such as a '*'
 * just typed, and replaces that text when the user accepts with Tab. InnerPreviewEvent gives each
 * event a priority and ProcessEvent handles it; inserted items and view-model updates reach
 * OnViewModelUpdated, which either hides the window or shows it through ProcessViewModel. The
 * current model lives in _viewModel. It is replaced on each update, cleared whenever the window
 * becomes hidden, and read by Accept and the caption code. A model with incomplete info first gets
 * a loading caption. The repository then loads the missing data asynchronously, and the model is
 * rebuilt from its declaration path or context before the final caption is set.
 */
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.SmartTag;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public class SmartTagController : ControllerBase
	{
		/// <summary>
		/// Codes compared with _viewModel.TagType; they pick the caption texts, and the asterisk
		/// code also makes a caret move hide a visible window.
		/// </summary>
		private const int TagTypeAsterisk = 1;
		private const int TagTypeInsertStatement = 2;
		private const int TagTypeUpdateStatement = 3;
		private const int TagTypeRoutineBody = 4;
		private const int TagTypeExecStatement = 5;

		private readonly SmartTagWindow _window;
		/// <summary>
		/// True only while ReplaceHostText is editing the host, so caret moves caused by that edit
		/// get priority 0 in InnerPreviewEvent.
		/// </summary>
		private bool _autoUpdatingText;
		/// <summary>
		/// Set from the inserted item's WithCharTyped flag and cleared after every CharTyped event;
		/// while set, OnEnter leaves the window open.
		/// </summary>
		private bool _invokedFromTypingModule;
		private SmartTagViewModel _viewModel;
		private readonly SmartTagViewModelProvider vmProvider;

		public SmartTagController(IIocContainer container, IZalbeLiaWindowHost host,
			IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			// The result is cast to the concrete provider type, so the named registration must
			// supply a SmartTagViewModelProvider or the cast throws.
			vmProvider = (SmartTagViewModelProvider)container.Resolve<IZalbeLiaViewModelProvider>(
				                     "SmartTagViewModelProvider", environment, host.Lines);
			_window = new SmartTagWindow(container)
			{
				ShowMode = WindowShowMode.NonFocusable,
				Font = Options.GetValue("Font") as Font
			};
			// Hiding the window must clear the view model, so the handler is attached here and
			// detached in Dispose.
			SetupWindow(true);
		}

		protected override ILayoutWindow Window
		{
			get { return _window; }
		}

		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.SmartTag; }
		}

		/// <summary>
		/// Returns true when the event was consumed here; CharTyped and Enter return whether the
		/// char is whitespace, Undo and Redo hide the window but return false, and any other id
		/// goes to the base class.
		/// </summary>
		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			Tracer.WriteInfoLine($@"ZalbeLia (Enter SmartTag): process event {eventArgs.EventId}");
			try
			{
				switch (eventArgs.EventId)
				{
					case "ItemInserted":
						if (eventArgs is InsertItemEventArgs e)
						{
							_invokedFromTypingModule = e.WithCharTyped;
							OnItemInserted(e);
						}
						return true;
					case "Tab":
						Accept();
						eventArgs.Handled = true;
						return true;
					case "ViewModelUpdated":
						var vmArgs = (ViewModelUpdatedArgs)eventArgs;
						OnViewModelUpdated(vmArgs.GetViewModel<SmartTagViewModel>(), eventArgs.EventId);
						return true;
					case "CharTyped":
						// The item-insertion flag covers only this one typed char, so it is reset
						// right after OnEnter has used it.
						var result = OnEnter((ZalbeLiaEventArgs<char>)eventArgs);
						_invokedFromTypingModule = false;
						return result;
					case "Enter":
						return OnEnter((ZalbeLiaEventArgs<char>)eventArgs);
					case "Undo":
					case "Redo":
						HideWindow();
						return false;
				}
				return base.ProcessEvent(eventArgs);
			}
			finally
			{
				Tracer.WriteInfoLine($@"ZalbeLia (Leave SmartTag): process event {eventArgs.EventId}");
			}
		}

		/// <summary>
		/// The next model comes from the declaration item the member list just inserted, or else
		/// from the current model's path and context; with neither, nothing happens.
		/// </summary>
		private void OnItemInserted(InsertItemEventArgs a)
		{
			DeclarationPath path;
			EntireContext context;

			// The member list's declaration item carries the path of the declaration it inserted.
			var item = a?.Item as Internal.DeclarationCompletionItem;
			if (item != null)
			{
				path = item.GetPath();
				context = a.ViewModel.ContextInfo.Context;
			}
			else if (_viewModel != null)
			{
				path = _viewModel.DeclarationPath;
				context = _viewModel.Context;
			}
			else
				return;
			var newVm = vmProvider.GetViewModelByPath(path, context, host.CaretPosition);
			OnViewModelUpdated(newVm, eventArgs: "ItemInserted");
		}

		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
		{
			if (_window.Visible)
				HideWindow();
			return base.OnDeleteSymbols(eventArgs);
		}

		/// <summary>
		/// Returns this controller's priority for the event: Tab, CharTyped and Enter get 500 only
		/// while the window is visible, and caret moves get 0 while this controller edits the text
		/// or the host is read-only.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "ItemInserted":
					return 500;
				case "Tab":
					return _window.Visible ? 500 : 0;
				case "CaretPositionChanged":
					return _autoUpdatingText || host.ReadOnly ? 0 : 100;
				case "ViewModelUpdated":
					return 500;
				case "Undo":
				case "Redo":
					return 500; // __ window visibility will be changed
				case "CharTyped":
				case "Enter":
					return _window.Visible ? 500 : 0;
				default:
					return base.InnerPreviewEvent(eventArgs);
			}
		}

		/// <summary>
		/// A visible window showing an asterisk tag is hidden; a hidden window starts a view-model
		/// update when the host is active and the char left of the caret is '*', and otherwise any
		/// pending update for this controller is stopped.
		/// </summary>
		private void UpdateWindow()
		{
			if (_window.Visible)
			{
				if (_viewModel.TagType == TagTypeAsterisk)
				{
					HideWindow();
					return;
				}
			}
			else
			{
				if (host.IsActive && CharOnPreviousPositionIsStar())
				{
					StartUpdateViewModel(host.CaretPosition);
					return;
				}

				hostManager.StopUpdateViewModel(this);
			}
		}

		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			UpdateWindow();
			return false;
		}

		/// <summary>
		/// Offset, buffer and keepScrollPos are ignored; only the start-to-end range is replaced,
		/// through the flagged ReplaceHostText.
		/// </summary>
		protected override void ReplaceText(Point start, Point end, string text, int offset, int buffer, bool keepScrollPos)
		{
			ReplaceHostText(start, end, text);
		}

		/// <summary>
		/// Insert and update statements share the asterisk's column-loading text; unknown types
		/// give an empty caption.
		/// </summary>
		protected virtual string GetLoadingDisplayText(int type)
		{
			switch (type)
			{
				case TagTypeAsterisk:
					return ZalbeLiaSR.SmartTagWindow_lbText_LoadingColumns;
				case TagTypeInsertStatement:
					return ZalbeLiaSR.SmartTagWindow_lbText_LoadingColumns;
				case TagTypeUpdateStatement:
					return ZalbeLiaSR.SmartTagWindow_lbText_LoadingColumns;
				case TagTypeRoutineBody:
					return ZalbeLiaSR.SmartTagWindow_lbText_LoadingExpandRoutineBody;
				case TagTypeExecStatement:
					return ZalbeLiaSR.SmartTagWindow_lbText_LoadingExpandExecStatement;
				default:
					return string.Empty;
			}
		}

		protected virtual string GetDisplayText(int type)
		{
			switch (type)
			{
				case TagTypeAsterisk:
					return ZalbeLiaSR.SmartTagWindow_lbText_ExpandAsterix;
				case TagTypeInsertStatement:
					return ZalbeLiaSR.SmartTagWindow_lbText_ExpandInsertStatement;
				case TagTypeUpdateStatement:
					return ZalbeLiaSR.SmartTagWindow_lbText_ExpandUpdateStatement;
				case TagTypeRoutineBody:
					return ZalbeLiaSR.SmartTagWindow_lbText_ExpandRoutineBody;
				case TagTypeExecStatement:
					return ZalbeLiaSR.SmartTagWindow_lbText_ExpandExecStatement;
				default:
					return string.Empty;
			}
		}

		protected virtual void PerformAction()
		{
			ReplaceText(_viewModel.ReplacePosition.Start, _viewModel.ReplacePosition.End, _viewModel.Text);
		}

		/// <summary>
		/// E.g. ' ' returns true and 'a' returns false; the window is hidden unless the char
		/// arrived with an item insertion.
		/// </summary>
		private bool OnEnter(ZalbeLiaEventArgs<char> a)
		{
			if (Window.Visible && !_invokedFromTypingModule)
				HideWindow();
			return char.IsWhiteSpace(a.Data);
		}

		/// <summary>
		/// A null model or an inactive host hides the window; otherwise the window is shown when
		/// the model is acceptable or still waiting for data, and hidden if neither holds.
		/// </summary>
		private void OnViewModelUpdated(SmartTagViewModel newViewModel, string eventArgs)
		{
			_viewModel = newViewModel;

			if (_viewModel == null || !host.IsActive)
			{
				HideWindow();
				return;
			}
			if (_viewModel.IsAcceptable() || _viewModel.IncompleteInfo?.IsIncomplete == true)
				ProcessViewModel(eventArgs);
			else
				HideWindow();
		}

		/// <summary>
		/// Complete models only show the window; incomplete ones show a loading caption, wait for
		/// the repository, and then continue.
		/// </summary>
		private async void ProcessViewModel(string eventArgs)
		{
			var isIncomplete = _viewModel.IncompleteInfo?.IsIncomplete ?? false;
			UpdateWindow(isIncomplete);
			if (!isIncomplete)
				return;

			// The hash identifies the model across the await; if the window was hidden meanwhile,
			// _viewModel is null, and if a new model arrived the hash differs, so the loaded
			// result is dropped.
			var hash = _viewModel.GetHashCode();

			await ServiceManager.GetService<IDeclarationRepository>().LoadUp(_viewModel.IncompleteInfo);

			var model = _viewModel;
			if (model?.GetHashCode() == hash)
				ContinueProcessViewModel(eventArgs);
		}

		/// <summary>
		/// The caption changes from loading to final text only if the rebuilt model survives
		/// UpdateViewModel.
		/// </summary>
		private void ContinueProcessViewModel(string eventArgs)
		{
			UpdateViewModel(eventArgs);
			if (!(_viewModel is null))
				UpdateWindowText(false);
		}

		/// <summary>
		/// Only a hidden window gets a new caption before it is shown; a visible one keeps the
		/// caption it has.
		/// </summary>
		private void UpdateWindow(bool showLoading)
		{
			if (!_window.Visible)
			{
				UpdateWindowText(showLoading);
				ShowWindow();
			}
		}

		private void UpdateWindowText(bool showLoading)
		{
			_window.Caption = showLoading ? GetLoadingDisplayText(_viewModel.TagType) : GetDisplayText(_viewModel.TagType);
		}

		/// <summary>
		/// E.g. on line "SELECT *" with caret X=8, index 7 holds '*' and the result is true; X=0
		/// gives index -1 and false.
		/// </summary>
		private bool CharOnPreviousPositionIsStar()
		{
			var position = host.CaretPosition;
			var line = host.GetLine(position.Y);
			var index = position.X - 1;
			return !string.IsNullOrEmpty(line) && index >= 0 && index < line.Length && line[index] == '*';
		}

		/// <summary>
		/// Text is replaced only for an acceptable model, but the window is hidden either way.
		/// </summary>
		private void Accept()
		{
			if (_viewModel.IsAcceptable())
				PerformAction();
			HideWindow();
		}

		/// <summary>
		/// The flag is reset in finally so that a failing replace does not leave caret moves
		/// ignored.
		/// </summary>
		private void ReplaceHostText(Point start, Point end, string text)
		{
			_autoUpdatingText = true;
			try
			{
				host.ReplaceText(start, end, text);
			}
			finally
			{
				_autoUpdatingText = false;
			}
		}

		private void SetupWindow(bool add)
		{
			if (add)
				_window.VisibleChanged += OnWindowVisibleChanged;
			else
				_window.VisibleChanged -= OnWindowVisibleChanged;
		}

		/// <summary>
		/// Clearing the model here makes a ProcessViewModel still waiting on the repository find
		/// null and stop.
		/// </summary>
		private void OnWindowVisibleChanged(object sender, EventArgs e)
		{
			if (!_window.Visible)
			{
				CheckDelayOption();
				_viewModel = null;
			}
		}

		/// <summary>
		/// Rebuilds from the declaration path when there is one, else from context at the current
		/// caret; only a null result or one that still has IncompleteInfo goes back through
		/// OnViewModelUpdated.
		/// </summary>
		private void UpdateViewModel(string eventArgs)
		{
			_viewModel = _viewModel.DeclarationPath != null
				? vmProvider.GetViewModelByPath(_viewModel.DeclarationPath, _viewModel.Context, host.CaretPosition) 
				: vmProvider.GetViewModel(_viewModel.Context, host.CaretPosition);
			if (_viewModel == null || _viewModel.IncompleteInfo != null)
				OnViewModelUpdated(_viewModel, eventArgs);
		}

		public override void Dispose()
		{
			base.Dispose();
			SetupWindow(false);
		}
	}
}
