/*
 * Wraps a hosted tool window in a Visual Studio tool-window pane and routes shell traffic to it.
 * Initialize looks up the IToolWindow whose GUID matches this pane's runtime type. Window hands
 * back the control that IToolWindow hosts, and OnToolWindowCreated copies the caption and hooks
 * frame closing. Keyboard messages, OLE commands and Find requests are passed to the hosted
 * control or the command service. For find, the pane first delegates to an editor pane's
 * IVsFindTarget. If there is none, it drives an ISearchable and keeps its own search state between
 * calls.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System;
using System.Windows.Forms;
using Devart.Shell;
using System.ComponentModel;
using Devart.Shell.Interfaces;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IOLEWindowService = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Devart.Shell.Vs
{
	using TextSpan = Microsoft.VisualStudio.TextManager.Interop.TextSpan;
	public class VsToolWindowPane : ToolWindowPane, IOleCommandTarget, IVsFindTarget
	{
		/// <summary>
		/// Set only in Initialize. Stays null if no registered tool window matches this type's
		/// GUID, and most members then fall back to defaults.
		/// </summary>
		protected IToolWindow toolWindow;
		private const int WM_CONTEXTMENU = 0x007B;

		[DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "GetKeyState")]
		public static extern ushort GetKeyState(int virtKey);

		/// <summary>
		/// When true, PreProcessMessage swallows every WM_CONTEXTMENU before anything else sees it.
		/// </summary>
		protected bool blockContextMenu = true;

		public VsToolWindowPane() : base(null)
		{
		}

		protected override void Initialize()
		{
			// The lookup key is the GUID of the runtime type, so each derived pane class finds its
			// own tool window.
			toolWindow = (IToolWindow)ServiceManager.Windows.FindToolWindow(this.GetType().GUID);
			base.Initialize();
		}

		/// <summary>
		/// A new empty Control is returned on every call when there is no tool window, no hosted
		/// control, or HostedControl throws. Callers casting it to ITextSearchProvider then get
		/// null.
		/// </summary>
		public override IWin32Window Window
		{
			get
			{
				if (toolWindow != null)
				{
					try
					{
						Control c = toolWindow.HostedControl;
						if (c != null)
							return c;
					}
					catch
					{
					}
				}
				return new Control();
			}
		}

		public override void OnToolWindowCreated()
		{
			base.OnToolWindowCreated();
			if (toolWindow != null)
			{
				base.Caption = toolWindow.Caption;
				// The getter's value is read first, Frame is assigned once, and then the old value
				// is put back, so SelectedObject ends unchanged.
				object selectedObject = ((ISelectedObjectsContainer)toolWindow).SelectedObject;
				((ISelectedObjectsContainer)toolWindow).SelectedObject = this.Frame;
				((ISelectedObjectsContainer)toolWindow).SelectedObject = selectedObject;
				selectedObject = null;
				// The notifier is stored as a frame property so that frame closing reaches
				// OnFrameClosing. It is only registered when toolWindow is non-null, which the
				// handler relies on.
				WindowFrameNotifier h = new WindowFrameNotifier();
				h.AddCloseHandler(new EventHandler<CancelEventArgs>(OnFrameClosing));
				((IVsWindowFrame)this.Frame).SetProperty(-3011, h);
			}
		}

		/// <summary>
		/// The close is cancelled only when the hosted control implements IToolWindowControl and
		/// its OnToolWindowClosing returns false. Other controls never block closing.
		/// </summary>
		void OnFrameClosing(object sender, CancelEventArgs e)
		{
			IToolWindowControl c = toolWindow.HostedControl as IToolWindowControl;
			if (c != null)
			{
				e.Cancel = !c.OnToolWindowClosing();
			}
		}

		protected override bool PreProcessMessage(ref Message m)
		{
			if ((int)m.Msg == WM_CONTEXTMENU && blockContextMenu)
				return true;
			// A 0x0100 message carrying Tab while any Control key's high state bit is set returns
			// false before the base pane can handle it.
			if ((int)m.Msg == 0x0100 && (int)m.WParam == (int)Keys.Tab)
			{
				if ((GetKeyState((int)Keys.ControlKey) & 0x8000) != 0 || (GetKeyState((int)Keys.LControlKey) & 0x8000) != 0 || (GetKeyState((int)Keys.RControlKey) & 0x8000) != 0)
				{
					return false;
				}
			}
			if (base.PreProcessMessage(ref m))
				return true;
			// Escape reaches the hosted control only after the base pane has declined the message.
			if ((int)m.Msg == 0x0100 && (int)m.WParam == (int)Keys.Escape)
			{
				if (toolWindow != null)
				{
					Control c = toolWindow.HostedControl;
					if (c != null)
					{
						return c.PreProcessMessage(ref m);
					}
				}
			}
			return false;
		}

		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			// Stays the result when there is no command service or no created hosted control that
			// is an ICommandTarget.
			int hResult = unchecked((int)0x80040004);

			IVsCommandService vsCommandService = ServiceManager.Commands as IVsCommandService;
			if (vsCommandService != null)
			{
				ICommandTarget ct = null;
				// The hosted control is only queried once it has been created, so these calls do
				// not create it; a null toolWindow leaves no command target.
				if (toolWindow != null && toolWindow.IsControlCreated)
					ct = toolWindow.HostedControl as ICommandTarget;
				if (ct != null)
					hResult = vsCommandService.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, ct, null);
			}

			return hResult;
		}

		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			// Same defaulting as QueryStatus; Exec only runs once the hosted control exists and is
			// an ICommandTarget.
			int hResult = unchecked((int)0x80040004);

			IVsCommandService vsCommandService = ServiceManager.Commands as IVsCommandService;
			if (vsCommandService != null)
			{
				ICommandTarget ct = null;
				if (toolWindow != null && toolWindow.IsControlCreated)
					ct = toolWindow.HostedControl as ICommandTarget;
				if (ct != null)
					hResult = vsCommandService.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, ct, null);
			}

			return hResult;
		}

		/// <summary>
		/// Goes through the Window getter. When that getter falls back to a new empty Control, this
		/// returns null.
		/// </summary>
		private ISearchable _searchable()
		{
			ITextSearchProvider p = Window as ITextSearchProvider;
			if (p == null)
				return null;
			return p.SearchTarget as ISearchable;
		}

		/// <summary>
		/// Only a search target of type VsCoreEditorPane yields a delegate. Every IVsFindTarget
		/// member tries this first and uses the ISearchable path only when it returns null.
		/// </summary>
		private IVsFindTarget _findTarget()
		{
			ITextSearchProvider p = Window as ITextSearchProvider;
			if (p == null)
				return null;
			VsCoreEditorPane e = p.SearchTarget as VsCoreEditorPane;
			if (e != null)
				return e.DocView as IVsFindTarget;
			return null;
		}

		#region IVsFindTarget Members
		/// <summary>
		/// Text and options of the last search. Any change to either resets firstSearch, so the
		/// next call starts a full Find instead of FindNext.
		/// </summary>
		string sprevsearch;
		uint uprevopts;
		bool firstSearch = true;
		/// <summary>
		/// Options of the last full Find, reported back through GetFindState.
		/// </summary>
		FindReplaceOptions searchOptions;

		int IVsFindTarget.Find(string pszSearch, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out uint pResult)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.Find(pszSearch, grfOptions, fResetStartPoint, pHelper, out pResult);

			pResult = 0;
			ISearchable s = _searchable();
			if (s == null)
				return VSConstants.S_OK;
			if (sprevsearch != pszSearch || uprevopts != grfOptions)
			{
				sprevsearch = pszSearch;
				uprevopts = grfOptions;
				firstSearch = true;
			}
			bool found = false;
			// Example: Find("abc", 8, 1) runs a full Find with MatchCase. A repeat Find("abc", 8,
			// 0) calls FindNext. Find("abd", 8, 0) resets firstSearch and runs a full Find again.
			if (fResetStartPoint == 0 && !firstSearch)
				found = s.FindNext();
			else
			{
				uint uopt = grfOptions;
				FindReplaceOptions opt = FindReplaceOptions.None;
				// Each find option bit from the shell is mapped to the matching FindReplaceOptions
				// flag; the shell's bits with no such flag (highlighting, MRU, replace UI, preserve
				// case, prompt on replace) are not passed on.
				if ((uopt & 0x8u) != 0)
					opt = opt | FindReplaceOptions.MatchCase;
				if ((uopt & 0x1u) != 0)
					opt = opt | FindReplaceOptions.WholeWord;
				if ((uopt & 0x200u) != 0)
					opt = opt | FindReplaceOptions.Backward;
				if ((uopt & 0x2u) != 0)
					opt = opt | FindReplaceOptions.NoMessages;
				FindReplaceParameters parameters = new FindReplaceParameters();
				parameters.Pattern = pszSearch;
				parameters.Options = searchOptions = opt;
				Regex r = null;
				if ((uopt & 0x2000u) != 0)
				{
					r = new Regex(pszSearch);
					parameters.PatternType = FindReplacePattern.RegExp;
				}
				found = s.Find(parameters);
				firstSearch = false;
			}
			// pResult is 1 on a match and 0 otherwise, while the return value is S_OK in both
			// cases.
			if (found)
				pResult = 1;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// A fixed set of option bits is always advertised. Further bits are added for each
		/// operation flagged in SupportedOperations, and pfImage reports no image.
		/// </summary>
		int IVsFindTarget.GetCapabilities(bool[] pfImage, uint[] pgrfOptions)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.GetCapabilities(pfImage, pgrfOptions);

			ISearchable s = _searchable();
			if (s == null)
				return VSConstants.E_NOTIMPL;
			FindReplaceOperations findreplaceOpers = s.SupportedOperations;
			uint opts = 0x7Fu;
			opts = opts | 0x30500u;
			opts = opts | 0x3000u;
			if ((findreplaceOpers & FindReplaceOperations.Find) != 0)
				opts = opts | 0x100000u;
			if ((findreplaceOpers & FindReplaceOperations.Replace) != 0)
				opts = opts | 0x200000u;
			if ((findreplaceOpers & FindReplaceOperations.ReplaceAll) != 0)
				opts = opts | 0xC00000u;
			if ((findreplaceOpers & FindReplaceOperations.SetFindState) != 0)
				opts = opts | 0x80000u;
			if (pfImage != null)
				pfImage[0] = false;
			if (pgrfOptions != null)
				pgrfOptions[0] = opts;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// GetCurrentSpan, GetSearchImage, MarkSpan and NavigateTo work only through a delegated
		/// editor target and otherwise return E_NOTIMPL.
		/// </summary>
		int IVsFindTarget.GetCurrentSpan(TextSpan[] pts)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.GetCurrentSpan(pts);
			return VSConstants.E_NOTIMPL;
		}

		int IVsFindTarget.GetFindState(out object ppunk)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.GetFindState(out ppunk);
			ppunk = null;
			ISearchable s = _searchable();
			if (s == null)
				return VSConstants.E_NOTIMPL;
			FindStateInfo t = new FindStateInfo();
			t.FindTarget = s;
			t.Options = searchOptions;
			// Carries the local firstSearch flag, so a restored state reflects whether a full Find
			// is still pending.
			t.SearchLoopPredicate = firstSearch;
			t.SearchPattern = s.CurrentText;
			t.ViewMoniker = s.Moniker;
			t.WindowFrame = s.DocumentView;
			if (s.TargetSelection != null)
				t.WindowRect = s.TargetSelection.ScreenRect;
			ppunk = t;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Without a target selection an all-zero RECT is written. prc must be non-null with at
		/// least one element, because prc[0] is assigned without a check.
		/// </summary>
		int IVsFindTarget.GetMatchRect(RECT[] prc)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.GetMatchRect(prc);
			ISearchable s = _searchable();
			if (s == null)
				return VSConstants.E_NOTIMPL;
			RECT r = new RECT();
			if (s.TargetSelection != null)
			{
				r.top = s.TargetSelection.ScreenRect.Top;
				r.left = s.TargetSelection.ScreenRect.Left;
				r.bottom = s.TargetSelection.ScreenRect.Bottom;
				r.right = s.TargetSelection.ScreenRect.Right;
			}
			prc[0] = r;
			return VSConstants.S_OK;
		}

		int IVsFindTarget.GetProperty(uint propid, out object pvar)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.GetProperty(propid, out pvar);

			// Property 1 is answered as false even when there is no searchable. Unlisted ids after
			// the searchable check return S_OK with a null value.
			if (propid == 1u)
			{
				pvar = false;
				return VSConstants.S_OK;
			}
			pvar = null;
			ISearchable s = _searchable();
			if (s == null)
				return VSConstants.E_NOTIMPL;
			if (propid == 2u)
				pvar = string.Empty;
			else if (propid == 3u)
				pvar = s.CurrentText;
			else if (propid == 4u)
				pvar = s.CurrentText;
			else if (propid == 6u)
				pvar = true;
			return VSConstants.S_OK;
		}

		int IVsFindTarget.GetSearchImage(uint grfOptions, IVsTextSpanSet[] ppSpans, out IVsTextImage ppTextImage)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.GetSearchImage(grfOptions, ppSpans, out ppTextImage);
			ppTextImage = null;
			return VSConstants.E_NOTIMPL;
		}

		int IVsFindTarget.MarkSpan(TextSpan[] pts)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.MarkSpan(pts);
			return VSConstants.E_NOTIMPL;
		}

		int IVsFindTarget.NavigateTo(TextSpan[] pts)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.NavigateTo(pts);
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// With no delegated target, notifications are accepted and ignored.
		/// </summary>
		int IVsFindTarget.NotifyFindTarget(uint notification)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.NotifyFindTarget(notification);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Without an editor target nothing is replaced, and pfReplaced reports 0 with S_OK.
		/// </summary>
		int IVsFindTarget.Replace(string pszSearch, string pszReplace, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out int pfReplaced)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.Replace(pszSearch, pszReplace, grfOptions, fResetStartPoint, pHelper, out pfReplaced);
			pfReplaced = 0;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Find state passed in is ignored unless an editor target exists to take it.
		/// </summary>
		int IVsFindTarget.SetFindState(object pUnk)
		{
			IVsFindTarget ft = _findTarget();
			if (ft != null)
				return ft.SetFindState(pUnk);
			return VSConstants.S_OK;
		}

		#endregion
	}
}
