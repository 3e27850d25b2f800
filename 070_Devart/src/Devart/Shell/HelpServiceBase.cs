/*
 * Tracks the help contexts of the active tool window and the active document, and on F1 shows help
 * for the highest-ranked F1 keyword among them. The constructor subscribes to window activation
 * and view-change events and registers the F1Help command handlers. Each window event rebuilds the
 * list of current contexts. On F1, dirty contexts are refreshed, and a flattened keyword list is
 * rebuilt and sorted by priority, then scanned from its end. Most IHelpService members here are
 * empty virtual hooks; subclasses supply the actual display through ShowHelpFromF1Keyword and the
 * others. Unload removes the event subscriptions.
 */
namespace Devart.Shell
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Devart.Shell.Common.Utils;
	using Devart.Shell.Common;

	/// <summary>
	/// Provides a basic implementation of the IHelpService.
	/// </summary>
	public class HelpServiceBase : IHelpService, IService
	{
		public HelpServiceBase()
		{
			// If no window service exists, no events are hooked, helpContexts stays empty and the
			// F1 update handler reports Ignored.
			this.windowService = ServiceManager.Windows;
			if (this.windowService != null) {
				this.windowService.WindowActivated += new Devart.Shell.WindowEventHandler(this.WindowService_WindowActivated);
				this.windowService.WindowDeactivated += new Devart.Shell.WindowEventHandler(this.WindowService_WindowDeactivated);
				this.windowService.WindowActiveViewChanged += new Devart.Shell.DocumentWindowEventHandler(this.WindowService_WindowActiveViewChanged);
			}

			ICommandTarget commandTarget = ServiceManager.Shell as ICommandTarget;
			if (commandTarget != null) {
				// The first handler runs the F1 lookup; the second only decides whether the
				// command is available.
				commandTarget.RegisterCommandHandlers("F1Help", "Standard", new CommandHandler(this.F1HelpCommandControllerBase_F1Help), new CommandHandler(this.F1HelpCommandControllerBase_F1HelpUpdate));
			}
		}

		/// <see cref="Devart.Shell.IService.Load" />.
		public void Load()
		{
		}

		/// <see cref="Devart.Shell.IService.Unload" />.
		public virtual void Unload()
		{
			// Removing freshly built delegates works because delegate equality compares target and
			// method, not instance identity.
			this.windowService = ServiceManager.Windows;
			if (this.windowService != null) {
				this.windowService.WindowActivated -= new Devart.Shell.WindowEventHandler(this.WindowService_WindowActivated);
				this.windowService.WindowDeactivated -= new Devart.Shell.WindowEventHandler(this.WindowService_WindowDeactivated);
				this.windowService.WindowActiveViewChanged -= new Devart.Shell.DocumentWindowEventHandler(this.WindowService_WindowActiveViewChanged);
			}
		}
		#region IHelpService Members

		/// <summary>
		/// Creates an empty help context
		/// </summary>
		/// <returns>New help context object</returns>
		public IHelpContext CreateEmptyHelpContext()
		{
			IHelpContext helpContext = new HelpContextBase();
			helpContext.Priority = HelpContextPriority.Low;
			return helpContext;
		}

		/// <see cref="Devart.Shell.IHelpService.AddKeywordMap" />.
		public virtual void AddKeywordMap(Hashtable keywordTable)
		{
		}

		/// <see cref="Devart.Shell.IHelpService.AddWebKeywordMap" />.
		public virtual void AddWebKeywordMap(Dictionary<string, string> keywordTable)
		{
		}

		/// <see cref="Devart.Shell.IHelpService.ShowHelpFromKeyword" />.
		public virtual void ShowHelpFromKeyword(string keyword)
		{
		}
		/// <see cref="Devart.Shell.IHelpService.GetUrlFromKeyword" />.
		public virtual string GetUrlFromKeyword(string keyword) {
			return null;
		}

		/// <see cref="Devart.Shell.IHelpService.ShowHelpFromF1Keyword" />.
		public virtual void ShowHelpFromF1Keyword(string keyword) {
		}

		/// <see cref="Devart.Shell.IHelpService.ShowHelpFromUrl" />.
		public virtual void ShowHelpFromUrl(string url)
		{
		}
		#endregion

		/// <summary>
		/// Shows help for the F1 keyword with the highest priority among the current help contexts.
		/// </summary>
		/// <returns>True if an F1 keyword was found and its help was shown</returns>
		protected virtual bool ShowF1ContextHelp() {
			// UpdateHelpContext is evaluated first, so dirty contexts are always refreshed; the
			// keyword list is rebuilt when any context, nested ones included, changed, or on the
			// first call.
			if (this.UpdateHelpContext(this.helpContexts) || this.helpKeywords == null) {
				this.CreateHelpKeywordsList(null);
			}

			// The list is sorted ascending by priority and then usage, so walking back from the
			// end meets the highest-priority keywords first and the first F1Keyword found wins.
			for(int i = this.helpKeywords.Count - 1; i >= 0; i--) {
				if (this.helpKeywords[i].Value.Usage == HelpKeywordUsage.F1Keyword) {
					this.ShowHelpFromF1Keyword(this.helpKeywords[i].Value.Value);
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Flattened (priority, keyword) pairs for all current contexts and their subcontexts, kept
		/// between F1 presses until some context becomes dirty.
		/// </summary>
		private List<KeyValuePair<HelpContextPriority, HelpKeyword>> helpKeywords;
		/// <summary>
		/// Created on the first top-level rebuild and reused for every later sort.
		/// </summary>
		private Comparison<KeyValuePair<HelpContextPriority, HelpKeyword>> keywordComparison;

		private List<IHelpContext> helpContexts = new List<IHelpContext>();

		private void UpdateHelpContexts()
		{
			// Contexts that are no longer active are reset to None so they carry no stale rank;
			// contexts still active get their priority set again below.
			foreach(IHelpContext helpContext in this.helpContexts) {
				helpContext.Priority = HelpContextPriority.None;
			}

			this.helpContexts.Clear();

			IToolWindow activeToolWindow = this.windowService.ActiveWindow as IToolWindow;
			if (activeToolWindow != null) {
				// A tool window context counts only if it has at least one keyword; otherwise a
				// fallback context from ServiceManager.Help, holding only the HelpContents F1
				// keyword, takes its place.
				if (activeToolWindow.HelpContext != null && activeToolWindow.HelpContext.Keywords.Count > 0) {
					activeToolWindow.HelpContext.Priority = HelpContextPriority.ActiveToolWindow;
					this.helpContexts.Add(activeToolWindow.HelpContext);
				}
				else {
					IHelpService helpService = ServiceManager.Help as IHelpService;
					if (helpService != null) {
						IHelpContext helpContext = helpService.CreateEmptyHelpContext();
						helpContext.Keywords.Add(new HelpKeyword(CommonHelpKeywords.HelpContents, HelpKeywordUsage.F1Keyword));
						helpContext.Priority = HelpContextPriority.ActiveToolWindow;
						this.helpContexts.Add(helpContext);
					}
				}
			}

			IDocumentWindow activeDocument = this.windowService.ActiveDocumentWindow;
			// Unlike the tool window case, the document context is added even when it has no
			// keywords.
			if (activeDocument != null && activeDocument.HelpContext != null) {
				activeDocument.HelpContext.Priority = HelpContextPriority.ActiveDocument;
				this.helpContexts.Add(activeDocument.HelpContext);
			}
		}

		private bool UpdateHelpContext(IList<IHelpContext> helpContexts) {
			bool updated = false;
			foreach(IHelpContext helpContext in helpContexts) {
				if (helpContext.IsDirty) {
					updated = true;
					helpContext.Update();
				}

				if (helpContext.HasSubContexts) {
					// Using |= rather than || means every sibling and subcontext is still visited
					// and updated once one dirty context has been found.
					updated |= this.UpdateHelpContext(helpContext.SubContexts);
				}
			}

			return updated;
		}

		/// <summary>
		/// Called with null for the top level, which clears the list and sorts it at the end;
		/// recursive calls pass the parent and append to the same list without clearing or sorting.
		/// </summary>
		private void CreateHelpKeywordsList(IHelpContext parent) {
			if (this.helpKeywords == null) {
				this.helpKeywords = new List<KeyValuePair<HelpContextPriority, HelpKeyword>>();
			}
			else if (parent == null) {
				this.helpKeywords.Clear();
			}

			IList<IHelpContext> helpContexts;
			if (parent != null) {
				helpContexts = parent.SubContexts;
			}
			else {
				helpContexts = this.helpContexts;
			}

			foreach(IHelpContext helpContext in helpContexts) {
				for(int i = 0; i < helpContext.Keywords.Count; i++) {
					HelpContextPriority priority;
					// A subcontext with priority None inherits its parent's priority, for example
					// a None child of an ActiveDocument context ranks its keywords as
					// ActiveDocument. Inheritance reaches only one level, and top-level contexts
					// keep their own value even when it is None.
					if (helpContext.Priority != HelpContextPriority.None || parent == null) {
						priority = helpContext.Priority;
					}
					else {
						priority = parent.Priority;
					}

					helpKeywords.Add(new KeyValuePair<HelpContextPriority, HelpKeyword>(priority, helpContext.Keywords[i]));
				}

				if (helpContext.HasSubContexts) {
					this.CreateHelpKeywordsList(helpContext);
				}
			}

			if (parent == null) {
				if (this.keywordComparison == null) {
					this.keywordComparison = new Comparison<KeyValuePair<HelpContextPriority, HelpKeyword>>(delegate(KeyValuePair<HelpContextPriority, HelpKeyword> x, KeyValuePair<HelpContextPriority, HelpKeyword> y)
					{
						// Orders pairs by the integer value of the priority and breaks ties by
						// keyword usage; List.Sort is unstable, so the relative order of fully
						// equal pairs is not kept.
						int res = (int)x.Key - (int)y.Key;
						if (res == 0) {
								res = (int)x.Value.Usage - (int)y.Value.Usage;
						}
						return res;
					});
				}
				this.helpKeywords.Sort(this.keywordComparison);
			}
		}
		private IWindowService windowService;
		private void WindowService_WindowDeactivated(IWindow sender) {
			this.UpdateHelpContexts();
		}

		private void WindowService_WindowActivated(IWindow sender) {
			this.UpdateHelpContexts();
		}

		private void WindowService_WindowActiveViewChanged(IDocumentWindow sender, IDocumentView oldActiveView, IDocumentView newActiveView) {
			this.UpdateHelpContexts();
		}

		private void F1HelpCommandControllerBase_F1Help(ICommand command, ref CommandStatus status, object param) {
			this.ShowF1ContextHelp();
		}

		private void F1HelpCommandControllerBase_F1HelpUpdate(ICommand command, ref CommandStatus status, object param) {
			// The status is changed only when there are no contexts; otherwise the command is
			// enabled and status is left as passed in.
			if (this.helpContexts.Count == 0) {
				status = CommandStatus.Ignored;
			}
			else {
				command.Enabled = true;
			}
		}
	}
}
