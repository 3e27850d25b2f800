/*
 * Drives a SQL editor's code-completion member list. It gives each editor event a priority in
 * InnerPreviewEvent and handles the events it claims in ProcessEvent. It refreshes the parse
 * context through the host manager, fills the list window from a data provider, and inserts the
 * chosen item as generated text. Typing passes through OnCharTyping, which auto-commits or
 * auto-formats, and then OnCharTyped, which shows, widens or resets the list. The shared
 * currentContext is set by context updates and read by many steps. Checking columns in tree views
 * builds a ColumnPickerModel that rewrites the picked-column text in place, while check events for
 * unloaded tables wait until the provider reports their members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Antlr.Runtime;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils.Options;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.Shell.Options;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Text;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Tree;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
	public class MemberListController: ObjectListController
	{
		/// <summary>
		/// Why the list is being shown. ListMembers comes from typing and shows only when items
		/// remain visible or data is loading. ForceListMembers and CompleteWord show even an empty
		/// list, and only CompleteWord may insert a single match directly.
		/// </summary>
		protected enum ShowReason
		{
			ListMembers,
			CompleteWord,
			ForceListMembers
		}

		public delegate void Action();

		/// <summary>
		/// Characters that end a word for auto-format. IsAutoFormatAccepted formats the preceding
		/// word only when one of these is typed: a ',' after a keyword qualifies, but another
		/// letter does not.
		/// </summary>
		private static string WordBorder = ";.,:'\"{}[]()?!@#$%^&*-+=|\\/<>\t\n ";
		private IIocContainer container;
		private ICompletionTextGenerator textGenerator;
		private MemberListContextHelper helper;
		private MemberListDataProvider dataProvider;
		private ColumnPickerModel columnPicker;
		private bool isItemPicking;
		private LocalOwners localOwners;
		private string autoCommitCharacters;
		private bool autoCommitOnTab;
		private bool autoCommitOnWS;
		private bool enableAutoCommit;
		private bool breakOnCommitFullyTypedWord;
		private bool needProcessCharacter;
		private List<CharInputPolicy> inputPolicies;
		/// <summary>
		/// Check events for table sources whose members were not yet loaded, keyed by declaration.
		/// OnDataProviderChanged replays an entry once that declaration shows up among the updated
		/// declarations. A second check of the same declaration overwrites the first, and the whole
		/// map is cleared on user actions and when the window hides.
		/// </summary>
		private Dictionary<IDeclaration, ItemCheckedEventArgs> checkEventsToProcess = new Dictionary<IDeclaration, ItemCheckedEventArgs>();
		/// <summary>
		/// Tokens waiting for case formatting until a parse finishes. FormatTokens formats only
		/// those whose position still yields an equal token, then empties the queue.
		/// </summary>
		private List<TokenToFormat> tokensToFormat = new List<TokenToFormat>();
		/// <summary>
		/// Tree paths of rows the user expanded, keyed by declaration, so a row can be expanded
		/// again when the provider later updates that declaration. Cleared on every
		/// UpdateDisplayData.
		/// </summary>
		private Dictionary<IDeclaration, TreePath> expandedPaths = new Dictionary<IDeclaration, TreePath>();
		/// <summary>
		/// Caret recorded in OnCharTyping before the character is inserted; DoAutoFormat uses it to
		/// find the word that was just finished.
		/// </summary>
		private Point previousCaretPosition;
		/// <summary>
		/// Only declarations of these kinds react to checkbox changes in the list.
		/// </summary>
		private readonly BitSet ItemCheckAvailableDeclarationType = DeclarationType.TableSource | DeclarationType.TableSourceMembers;

		/// <summary>
		/// The text generator defaults to the resolved NameGenerator and is wrapped in a
		/// RoutineCallGenerator when the "ConvertExecToScript" feature is registered.
		/// SubscribeEvents reads ListWindow, so the window must already exist when the constructor
		/// reaches it.
		/// </summary>
		public MemberListController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
				IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager, WindowShowMode.FocusOnly)
		{
			this.container = container;
			var nameCreator = container.Resolve<NameGenerator>();
			textGenerator = nameCreator;
			if (ServiceManager.Container.IsRegistered<IFeature>("ConvertExecToScript"))
			{
				textGenerator = new RoutineCallGenerator(container, nameCreator, Formatter);
			}
			dataProvider = new MemberListDataProvider(this.Container, nameCreator);
			InitializeAutoCommitPreferences();
			SubscribeEvents(true);
		}

		/// <summary>
		/// Without a selection the caret is used. With one, its top-left corner is used, so the
		/// context is computed at the start of the selected text.
		/// </summary>
		private Point ContextPosition
		{
			get
			{
				if (host.Selection == Rectangle.Empty)
				{
					return host.CaretPosition;
				}
				return host.Selection.Location;
			}
		}

		private SqlSyntaxSchema SyntaxSchema
		{
			get { return (SqlSyntaxSchema)hostManager.LanguageService.SyntaxSchema; }
		}

		private bool CheckAutoShow(char ch)
		{
			return Options.EnableAutoListMembers && StartCharCheck(ch);
		}

		/// <summary>
		/// Space, tab, '.', '(' and any character the schema marks as a signifier of kind 26 start
		/// an automatic list. The method is virtual so derived controllers can change the set.
		/// </summary>
		protected virtual bool StartCharCheck(char ch)
		{
			return ch == ' ' || ch == '\t' ||
				   ch == '.' || ch == '(' ||
				   hostManager.LanguageService.SyntaxSchema.GetIsSignifier(ch, 26);
		}

		/// <summary>
		/// True only when the list is visible, has an active selection and a syntax context exists.
		/// Otherwise typed characters never commit an item.
		/// </summary>
		private bool CanAutoCommit
		{
			get
			{
				var listWindow = ListWindow;
				return listWindow.Visible && listWindow.SelectionIsActive &&
				       currentContext != null && currentContext.SyntaxContext != null;
			}
		}

		private bool ColumnHasBeenPicked
		{
			get
			{
				return columnPicker != null;
			}
		}

		/// <summary>
		/// True while a picker exists and either a check is being processed (isItemPicking) or the
		/// current event was raised by an "Insert" or "Space" parent event. During that time caret
		/// moves, scrolling, selection changes and deletes do not hide the list.
		/// </summary>
		private bool ColumnPicking
		{
			get
			{
				if(ColumnHasBeenPicked)
				{
					if(isItemPicking)
						return true;
					var parentEvent = hostManager.EventsChain.GetParentEvent();
					return parentEvent != null &&
						(parentEvent.EventId == "Insert" ||
						parentEvent.EventId == "Space");
				}
				return false;
			}
		}
		private bool ContainsPickedItems
		{
			get
			{
				return ColumnHasBeenPicked && columnPicker.IsItemsPicked;
			}
		}

		private MemberListWindow ListWindow
		{
			get
			{
				return Window as MemberListWindow;
			}
		}

		private QuickInfoWindow HintWindow
		{
			get
			{
				return Hint as QuickInfoWindow;
			}
		}

		/// <summary>
		/// Removes from the configured commit characters any that the code context forbids. For
		/// example, configured "(.," with '(' forbidden leaves ".,", so typing '(' no longer
		/// commits. Space and tab are decided only by their own options, regardless of
		/// enableAutoCommit and of the forbidden list.
		/// </summary>
		private bool ExecuteAutoCommit(char character)
		{
			ICodeContext totalContext = null;
			string commitCharacters = autoCommitCharacters;
			if (currentContext != null)
			{
				totalContext = currentContext.CodeContext;
				if (totalContext != null && totalContext.ForbiddenAutoCommitCharacters != null)
				{
					List<char> characters = new List<char>(autoCommitCharacters.ToCharArray());
					characters.RemoveAll(c => totalContext.ForbiddenAutoCommitCharacters.IndexOf(c) >= 0);
					commitCharacters = new string(characters.ToArray());
				}
			}

			return (enableAutoCommit && commitCharacters.IndexOf(character) >= 0) ||
				(autoCommitOnWS && character == ' ') ||
				(autoCommitOnTab && character == '\t');

		}

		private bool IsWordBorderCharacter(char character)
		{
			return WordBorder.IndexOf(character) >= 0;
		}

		/// <summary>
		/// Any nonzero width or height counts as a selection; a zero-size rectangle at any location
		/// means there is none.
		/// </summary>
		public bool IsSelectionExists
		{
			get
			{
				Rectangle sel = host.Selection;
				return sel.Width != 0 || sel.Height != 0;
			}
		}

		protected virtual MemberListContextHelper CreateContextHelper()
		{
			return new MemberListContextHelper(this, NameConverter);
		}

		/// <summary>
		/// Adds and removes the same handler set, so Dispose can detach exactly what the
		/// constructor attached. The options handler sits on a global object and would otherwise
		/// keep this controller referenced.
		/// </summary>
		private void SubscribeEvents(bool subscribe)
		{
			MemberListWindow listWindow = ListWindow;
			if (subscribe)
			{
				dataProvider.Changed += OnDataProviderChanged;
				ServiceManager.Options.OptionsChanged += OnOptionsChanged;

				listWindow.ItemCheckedChanged += ListWindow_ItemCheckedChanged;
				listWindow.FiltrationFinished += ListWindow_FiltrationFinished;
				listWindow.BeforeExpand += ListWindow_BeforeExpand;
				listWindow.BeforeCollapse += ListWindow_BeforeCollapse;
			}
			else
			{
				dataProvider.Changed -= OnDataProviderChanged;
				ServiceManager.Options.OptionsChanged -= OnOptionsChanged;

				listWindow.ItemCheckedChanged -= ListWindow_ItemCheckedChanged;
				listWindow.FiltrationFinished -= ListWindow_FiltrationFinished;
				listWindow.BeforeExpand -= ListWindow_BeforeExpand;
				listWindow.BeforeCollapse -= ListWindow_BeforeCollapse;
			}
		}

		/// <summary>
		/// With a selection, the rectangle runs from the context's display start to the selection's
		/// bottom-right, so the list is placed against the whole range that will be replaced.
		/// </summary>
		protected override Rectangle GetDisplayRect()
		{
			if(currentContext != null && currentContext.SyntaxContext != null && IsSelectionExists)
			{
				Point p = currentContext.SyntaxContext.DisplayStart;
				return Rectangle.FromLTRB(p.X, p.Y, host.Selection.Right, host.Selection.Bottom);
			}

			return base.GetDisplayRect();
		}

		/// <summary>
		/// Copies the auto-commit options into fields. OnOptionsChanged calls it again when this
		/// controller's option group changes.
		/// </summary>
		private void InitializeAutoCommitPreferences()
		{
			enableAutoCommit = Options.EnableAutoCommit;
			autoCommitCharacters = Options.CommitByCharacters;
			autoCommitOnTab = Options.CommitByTab;
			autoCommitOnWS = Options.CommitByWhitespace;
			breakOnCommitFullyTypedWord = Options.BreakOnCommitFullyTypedWord;
		}

		/// <summary>
		/// For a PhraseItem, only its Start part is inserted unless the user picked it manually.
		/// The window hides before "ItemInserting" is raised. That event carries the current column
		/// picker, so OnItemInserting can reformat picked columns instead of inserting the item.
		/// </summary>
		private void InsertItem(ICompletionItem item, InsertItemMode insertItemMode)
		{
			PhraseItem multipart = item as PhraseItem;
			if(multipart != null && insertItemMode != InsertItemMode.Manual)
			{
				item = multipart.Start;
			}

			Point indicatorStart = currentContext.SyntaxContext.Start;
			Point indicatorEnd = currentContext.SyntaxContext.End;
			InsertingItemEventArgs e = new InsertingItemEventArgs("ItemInserting", item, indicatorStart, indicatorEnd, insertItemMode);
			e.ColumnPicker = columnPicker;
			HideWindow();
			hostManager.DoEvent(e);
		}

		/// <summary>
		/// Requires the AutoFormat feature and the single-word option. When format-on-delimiter is
		/// on, signifier kinds 16 and 21 are left to that option. Beyond that, it accepts only a
		/// word-border character typed with no selection and no pending auto-commit, with both the
		/// caret and the character before it in the CodeViewWindow state. At column 0 there is no
		/// previous word, so it returns false.
		/// </summary>
		private bool IsAutoFormatAccepted(char typedChar)
		{
			if(!ServiceManager.Container.IsRegistered<IFeature>("AutoFormat"))
				return false;

			IOptionGroup settings = ServiceManager.Options.GetOptionGroup("FormattingGeneral");
			if(!settings.GetValue<bool>("AutoFormatSingleWord") ||
			   settings.GetValue<bool>("FormatOnDelimiter") &&
			   (this.SyntaxSchema.GetIsSignifier(typedChar, 16) || this.SyntaxSchema.GetIsSignifier(typedChar, 21)))
				return false;

			Point caretPosition = host.CaretPosition;
			if(caretPosition.X <= 0)
				return false;

			bool canAutoCommit = CanAutoCommit && ExecuteAutoCommit(typedChar);
			return !IsSelectionExists && !canAutoCommit && IsWordBorderCharacter(typedChar) &&
				host.GetStateByPosition(caretPosition) == ZalbeLiaTextState.CodeViewWindow &&
				host.GetStateByPosition(new Point(caretPosition.X - 1, caretPosition.Y)) == ZalbeLiaTextState.CodeViewWindow;
		}

		/// <summary>
		/// Sets needProcessCharacter, which later decides whether CharTyped is claimed. With the
		/// list hidden and the caret before a letter, as in "ab|cd", the character is processed
		/// only if a non-space precedes the caret ('b' here) and auto-format accepts it. Otherwise,
		/// whitespace typed while no list item is actively selected may cancel the list.
		/// </summary>
		private bool RequiresFurtherProcessing(char typedChar)
		{
			needProcessCharacter = true;
			MemberListWindow listWindow = ListWindow;
			string currentLine = host.GetLine(host.CaretPosition.Y);
			if(!listWindow.Visible)
			{
				if(host.CaretPosition.X < currentLine.Length && Char.IsLetter(currentLine[host.CaretPosition.X]))
				{
					int prevPos = host.CaretPosition.X - 1;
					needProcessCharacter = prevPos >= 0 && !Char.IsWhiteSpace(currentLine[prevPos]) &&
										   IsAutoFormatAccepted(typedChar);
					return needProcessCharacter;
				}
			}
			if(!listWindow.SelectionIsActive && Char.IsWhiteSpace(typedChar))
				CancelMemberList(currentLine, false);
			return needProcessCharacter;
		}

		/// <summary>
		/// Stops context updates and clears needProcessCharacter when the caret is at line start or
		/// right after whitespace, such as when a second space is typed. CharTyped is then skipped.
		/// forceHideWindow hides the window without stopping updates.
		/// </summary>
		private void CancelMemberList(string currentLine, bool forceHideWindow)
		{
			int prevPos = host.CaretPosition.X - 1;
			bool needHide = (prevPos < 0 || (prevPos < currentLine.Length && (Char.IsWhiteSpace(currentLine[prevPos]))));
			if(needHide)
			{
				hostManager.StopUpdateContext(this);
				needProcessCharacter = false;
			}
			if(needHide || forceHideWindow)
			{
				HideWindow();
			}
		}

		private bool CommitByCharDenied(char typedChar)
		{
			return typedChar == '\t' && !autoCommitOnTab || typedChar == ' ' && !autoCommitOnWS;
		}

		/// <summary>
		/// Returns 0 to decline the key. Otherwise it returns 500 when raisePriority is set (Tab or
		/// Enter with a visible list) and 100 otherwise. Input is claimed only when further
		/// processing is needed and either auto-commit or auto-format applies.
		/// </summary>
		private int PreviewKeyEvent(ZalbeLiaEventArgs eventArgs, bool raisePriority)
		{
			char ch = ((ZalbeLiaEventArgs<char>) eventArgs).Data;
			bool processInput = RequiresFurtherProcessing(ch) && (CanAutoCommit && ExecuteAutoCommit(ch) || IsAutoFormatAccepted(ch));
			if(!processInput)
				return 0;
			return raisePriority ? 500 : 100;
		}

		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.MemberList; }
		}

		public override IContextHelper ContextHelper
		{
			get
			{
				// The helper is created lazily through the virtual CreateContextHelper on first
				// access.
				if (helper == null)
					helper = CreateContextHelper();

				return helper;
			}
		}

		/// <summary>
		/// With the option on, returns true when the typed filter equals the selected item's text
		/// ignoring case, such as filter "from" and item "FROM". Code fragments never qualify.
		/// Enter then both inserts the item and lets the line break through.
		/// </summary>
		private bool NeedTypeBreak(ICompletionItem selectedItem)
		{
			bool needTypeBreak = !(selectedItem is ICodeFragment) && breakOnCommitFullyTypedWord;
			if(needTypeBreak)
			{
				IMemberListContext syntaxContext = currentContext != null ? currentContext.SyntaxContext as MemberListContext : null;
				needTypeBreak = syntaxContext != null && !String.IsNullOrEmpty(syntaxContext.Filter) &&
						 syntaxContext.Filter.Equals(selectedItem.Text, StringComparison.CurrentCultureIgnoreCase);
			}
			return needTypeBreak;
		}

		/// <summary>
		/// Returns a priority for each event id, where 0 means not interested. While formatting is
		/// in progress, caret, typing and delete events are declined so text replaced by formatting
		/// does not drive list updates. Tab and Enter defer to the base class first and use the key
		/// logic only when it declines.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			string id = eventArgs.EventId;
			switch(id)
			{
				case "RefreshSuggestions":
					if(Window.Visible)
						return 500;
					break;
				case "CaretPositionChanged":
					return FormatInProgress ? 0 : base.InnerPreviewEvent(eventArgs);
				case "CompleteWord":
				case "MemberList":
					return hostManager.Mode == CompletionMode.Renaming ? 0 : 500;
				case "ItemInserting":
					return currentContext == null ? 0 : 100;
				case "ContextUpdated":
				case "TextChanged":
					return 100;
				case "Tab":
				case "Enter":
					int retValue = base.InnerPreviewEvent(eventArgs);
					return retValue != 0 ? retValue : PreviewKeyEvent(eventArgs, Window.Visible);
				case "CharTyping":
					return FormatInProgress || host.ReadOnly ? 0 : PreviewKeyEvent(eventArgs, false);
				case "CharTyped":
					// Claimed only if RequiresFurtherProcessing left needProcessCharacter set
					// during CharTyping.
					return FormatInProgress || !needProcessCharacter ? 0 : 200;
				case "DeleteSymbols":
					return FormatInProgress ? 0 : 200;
			}
			return base.InnerPreviewEvent(eventArgs);
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch(eventArgs.EventId)
			{
				case "RefreshSuggestions":
					HideWindow();
					return true;

				case "CompleteWord":
					return OnCompleteWord(eventArgs);

				case "MemberList":
					return OnMemberList(eventArgs);

				case "ItemInserting":
					return OnItemInserting((InsertingItemEventArgs) eventArgs);

				case "ContextUpdated":
					return OnContextUpdated(eventArgs);

				case "TextChanged":
					return OnTextChanged(eventArgs);

				// Mirrors the preview. If the base class claimed the key it processes it;
				// otherwise the key goes through OnCharTyping with auto-format enabled.
				case "Tab":
				case "Enter":
					return base.InnerPreviewEvent(eventArgs) != 0
						? base.ProcessEvent(eventArgs)
						: OnCharTyping((ZalbeLiaEventArgs<char>)eventArgs, true);

				case "CharTyping":
					return OnCharTyping((ZalbeLiaEventArgs<char>)eventArgs, false);

				case "CharTyped":
					return OnCharTyped((ZalbeLiaEventArgs<char>)eventArgs);

				default:
					return base.ProcessEvent(eventArgs);
			}
		}

		private bool OnCompleteWord(ZalbeLiaEventArgs eventArgs)
		{
			ListMembers(ShowReason.CompleteWord);
			eventArgs.Handled = true;
			return true;
		}

		private bool OnMemberList(ZalbeLiaEventArgs eventArgs)
		{
			ListMembers(ShowReason.ForceListMembers);
			eventArgs.Handled = true;
			return true;
		}

		/// <summary>
		/// Consumes the first pending policy that matches the typed character. BlockAndMove also
		/// puts the caret one column past the policy position. The character is blocked unless the
		/// behaviour is BlockIfLast and other policies remain. With no match, the existing Handled
		/// value is returned unchanged.
		/// </summary>
		private bool ProcessCharPolicy(ZalbeLiaEventArgs<char> eventArgs)
		{
			if(inputPolicies != null)
			{
				int index = inputPolicies.FindIndex(item => item.Character == eventArgs.Data);
				if(index >= 0)
				{
					CharInputPolicy policy = inputPolicies[index];
					if(policy.Behaviour == CharBehaviour.BlockAndMove)
						host.CaretPosition = policy.Position + new Size(1, 0);
					inputPolicies.RemoveAt(index);
					eventArgs.Handled = policy.Behaviour != CharBehaviour.BlockIfLast ||
										inputPolicies.Count == 0;
				}
			}
			return eventArgs.Handled;
		}

		/// <summary>
		/// Finds the token that ends at the caret recorded before typing, ignoring hidden and
		/// delimiter tokens. When a context update is pending, or a non-reserved word was typed
		/// while the source is dirty, the token is queued. Without a pending update, a parse is
		/// started here to flush the queue. Reserved tokens in a clean source are formatted at
		/// once. Returns true when a token was formatted or queued.
		/// </summary>
		private bool DoAutoFormat(char typingChar, bool updateContextRequested)
		{
			if(!IsAutoFormatAccepted(typingChar))
				return false;
			Point position = previousCaretPosition;
			SqlToken tokenInfo = GetAutoFormatToken(position);
			if(tokenInfo == null || SyntaxSchema.IsHidden(tokenInfo.Type) || SyntaxSchema.IsDelimiter(tokenInfo.Type))
				return false;
			if(updateContextRequested || !SyntaxSchema.IsReserved(tokenInfo.Type) && host.CodeSource.IsDirty)
			{
				tokensToFormat.Add(new TokenToFormat(position, tokenInfo));
				if(!updateContextRequested)
					FormatAfterParse();
			}
			else
				FormatToken(tokenInfo, position);
			return true;
		}

		/// <summary>
		/// A queued token is skipped when the token now found at its point is not equal to it,
		/// because the text may have changed since it was queued.
		/// </summary>
		private void FormatTokens()
		{
			foreach(TokenToFormat tp in tokensToFormat.Where(f => f.Token == GetAutoFormatToken(f.Point)))
				FormatToken(tp.Token, tp.Point);
			tokensToFormat.Clear();
		}

		/// <summary>
		/// An unchanged word means no edit at all. The caret is restored in finally so the
		/// replacement does not move it, even if ReplaceText throws.
		/// </summary>
		private void FormatToken(SqlToken tokenInfo, Point position)
		{
			string caseOptionName = GetCaseOption(tokenInfo);
			string formattedWord = Formatter.FormatWord(tokenInfo.Text, caseOptionName);
			if(formattedWord == tokenInfo.Text)
				return;
			Point caretPosition = host.CaretPosition;
			try
			{
				host.ReplaceText(tokenInfo.TextSpan.Start, tokenInfo.TextSpan.End, formattedWord);
			}
			finally
			{
				host.CaretPosition = caretPosition;
			}
		}

		/// <summary>
		/// A parse failure is swallowed. The queued tokens then stay until the next FormatTokens
		/// call from OnContextUpdated.
		/// </summary>
		private async void FormatAfterParse()
		{
			try
			{
				await host.CodeSource.ParseAsync();
				FormatTokens();
			}
			catch(UnableToParseException)
			{
			}
		}

		/// <summary>
		/// Data types are tested before functions and keywords, so a token matching several kinds
		/// gets the data-type case. Any other token gets an empty option name.
		/// </summary>
		private string GetCaseOption(ICodeToken tokenInfo)
		{
			int tokenType = ((SqlToken) tokenInfo).RealType;
			if (SyntaxSchema.IsDataType(tokenType))
				return "TextCase_DataType";
			if (SyntaxSchema.IsFunction(tokenType, false))
				return "TextCase_Builtin";
			if (SyntaxSchema.IsKeyword(tokenType))
				return "TextCase_Keyword";
			return string.Empty;
		}

		/// <summary>
		/// Returns the previous token only when it lies on one line, has text and starts left of
		/// the position. For "select|" at column 6 with the token starting at 0 it qualifies; with
		/// the caret at the token's start it does not. A position past the line end yields null.
		/// </summary>
		private SqlToken GetAutoFormatToken(Point caretPosition)
		{
			string currentLine = host.GetLine(caretPosition.Y);
			if(currentLine == null || caretPosition.X > currentLine.Length)
				return null;
			ICodeToken criteria = GetPrevToken(caretPosition);
			if(criteria == null || criteria.TextSpan == null || criteria.TextSpan.End.Y != criteria.TextSpan.Start.Y)
				return null;
			if(string.IsNullOrEmpty(criteria.Text) || caretPosition.X - criteria.TextSpan.Start.X <= 0)
				return null;
			return (SqlToken) criteria;
		}

		/// <summary>
		/// Records the caret, then lets a character policy consume the character. The selected item
		/// is committed when the list can auto-commit and either Tab or Enter arrives with a code
		/// fragment selected, or a commit character arrives while data is not loading. Otherwise
		/// Tab and Enter try auto-format. The result reports whether the character committed an
		/// item.
		/// </summary>
		private bool OnCharTyping(ZalbeLiaEventArgs<char> eventArgs, bool autoFormat)
		{
			previousCaretPosition = host.CaretPosition;
			if(ProcessCharPolicy(eventArgs))
				return true;
			bool completionResult = CanAutoCommit && (autoFormat && (ListWindow.SelectedItem is ICodeFragment) ||
							 (!dataProvider.IsLoading && ExecuteAutoCommit(eventArgs.Data)));
			if(completionResult)
			{
				DoAutoCommit(eventArgs);
			}
			else if(autoFormat)
			{
				DoAutoFormat(eventArgs.Data, false);
			}
			return completionResult;
		}

		/// <summary>
		/// A quote character is marked handled and stored as the syntax context's EndQuote before
		/// insertion. A tab is marked handled and uses Tab mode. Any other character stays
		/// unhandled and inserts in CharTyping mode.
		/// </summary>
		private void DoAutoCommit(ZalbeLiaEventArgs<char> eventArgs)
		{
			InsertItemMode insertMode = InsertItemMode.CharTyping;
			QuoteKind kind = NameConverter.GetQuoteKind(eventArgs.Data);
			if(kind != QuoteKind.None)
			{
				eventArgs.Handled = true;
				((MemberListContext)currentContext.SyntaxContext).EndQuote = kind;
			}
			else if(eventArgs.Data == '\t')
			{
				insertMode = InsertItemMode.Tab;
				eventArgs.Handled = true;
			}
			InsertItem(ListWindow.SelectedItem, insertMode);
		}

		/// <summary>
		/// With the list visible, picked columns end the list. Otherwise, when TryEnlargeContext
		/// succeeds the window hides and, for a start character, a fresh context update begins;
		/// when it fails the list is refreshed in place. With the list hidden, a start character
		/// begins an update, except a tab over a selection. Other characters may reset the context.
		/// Auto-format runs last and queues its token when an update was started.
		/// </summary>
		private bool OnCharTyped(ZalbeLiaEventArgs<char> eventArgs)
		{
			bool result = Window.Visible;
			char typedChar = eventArgs.Data;
			bool startContextUpdating = false;
			if(result)
			{
				if(ContainsPickedItems)
				{
					HideWindow();
					hostManager.StopUpdateContext(this);
				}
				else if(hostManager.TryEnlargeContext(this, ContextPosition, out currentContext))
				{
					HideWindow();
					if(CheckAutoShow(typedChar))
					{
						hostManager.StartUpdateContext(this, ContextPosition);
						startContextUpdating = true;
					}
				}
				else
					ShowWindow(ShowReason.ListMembers);
			}
			else
			{
				if(CheckAutoShow(typedChar) &&
						!(typedChar == '\t' && !host.Selection.IsEmpty))
				{
					hostManager.StartUpdateContext(this, ContextPosition);
					startContextUpdating = true;
				}
				else
					ResetContext(NeedResetContext(typedChar));
			}
			if(DoAutoFormat(eventArgs.Data, startContextUpdating))
				return true;
			return result;
		}

		/// <summary>
		/// Without a member-list context it always resets. A typed start quote, or a kind-7
		/// signifier typed on an empty filter, keeps the context. Otherwise it resets when the
		/// filter is empty or the character is not a kind-25 signifier.
		/// </summary>
		private bool NeedResetContext(char typedChar)
		{
			IMemberListContext syntaxContext = (currentContext != null ? currentContext.SyntaxContext as IMemberListContext : null);
			if(syntaxContext == null)
				return true;
			bool isFilterEmpty = string.IsNullOrEmpty(syntaxContext.Filter);
			if(syntaxContext.IsStartQuoteTyped || (isFilterEmpty && hostManager.LanguageService.SyntaxSchema.GetIsSignifier(typedChar, 7)))
				return false;
			return (isFilterEmpty || !hostManager.LanguageService.SyntaxSchema.GetIsSignifier(typedChar, 25));
		}

		/// <summary>
		/// When the window is hidden, the base class handles the delete. Deletes are ignored while
		/// picking columns. After a pick they hide the list and reset the context; otherwise they
		/// re-check whether the context still holds.
		/// </summary>
		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
		{
			if(!Window.Visible)
			{
				return base.OnDeleteSymbols(eventArgs);
			}
			if(!ColumnPicking)
			{
				if(ColumnHasBeenPicked)
					HideWindowAndResetContext();
				else
					CheckContextChanged(eventArgs);
			}
			return true;
		}

		/// <summary>
		/// A one-character deletion (Size 1 by 0) tries to shrink the context synchronously. Larger
		/// deletions await a full context update, and a parse failure there hides the list. If the
		/// context did not survive, the list hides and resets; otherwise it is refiltered.
		/// </summary>
		private async void CheckContextChanged(ZalbeLiaEventArgs args)
		{
			ZalbeLiaEventArgs<Size> deleteWordArgs = args as ZalbeLiaEventArgs<Size>;
			bool contextSaved;
			if(deleteWordArgs != null && deleteWordArgs.Data.Height == 0 && deleteWordArgs.Data.Width == 1)
				contextSaved = !hostManager.TryCompressContext(this, ContextPosition, out currentContext);
			else
			{
				try
				{
					UpdateContextResult updateResult = await hostManager.UpdateContextAsync(this, ContextPosition);
					currentContext = updateResult.Context;
					contextSaved = !updateResult.ContextChanged;
				}
				catch(UnableToParseException)
				{
					HideWindowAndResetContext();
					return;
				}
			}
			if(!contextSaved)
				HideWindowAndResetContext();
			else
				UpdateDisplayData(false);
		}

		private void HideWindowAndResetContext()
		{
			HideWindow();
			ResetContext(true);
		}

		private GenerationSettings CreateGenerationSettings(InsertingItemEventArgs insertingEvent, ZalbeLiaEventArgs parentEvent)
		{
			// The generation settings read the current context, so there is nothing to build
			// without it.
			if(currentContext == null)
				throw new ArgumentNullException("CurrentContext can't be null");

			GenerationSettings settings = new GenerationSettings();
			CreateGeneralGenerationSettings(settings, insertingEvent.InsertItemMode, insertingEvent.Item, parentEvent);
			return settings;
		}

		/// <summary>
		/// Fills the named settings read by the text generator. FullName is true when the syntax
		/// context has no search criteria. Aliases are generated for table-source contexts except
		/// in CompleteWord mode. CharData is present only when a CharTyping event triggered the
		/// insert. The method is virtual so derived controllers can add or change keys.
		/// </summary>
		protected virtual void CreateGeneralGenerationSettings(GenerationSettings settings,
			InsertItemMode insertItemMode, ICompletionItem completionItem, ZalbeLiaEventArgs parentEvent)
		{
			settings["SyntaxContext"] = currentContext.SyntaxContext;
			settings["CodeContext"] = currentContext.CodeContext;
			settings["Environment"] = currentContext.Environment;
			settings["LocalOwners"] = localOwners;
			settings["DefaultOwners"] = currentContext.Environment.GetDefaultOwners(currentContext.Position);
			IMemberListContext syntaxContext = (IMemberListContext) currentContext.SyntaxContext;
			ICodeContext codeContext = currentContext.CodeContext;

			settings["FullName"] = syntaxContext.SearchCriteria == null || syntaxContext.SearchCriteria.Count == 0;
			settings["ValidateTableVariable"] = GetContextFlag(currentContext, "ValidateTableVariable");
			settings["AvaliableTypes"] = ZalbeLiaExtensionUtils.GetAvaliableTypes(codeContext);
			settings["InsertMode"] = insertItemMode;
			if(parentEvent != null && parentEvent.EventId == "CharTyping")
			{
				ZalbeLiaEventArgs<char> data = (ZalbeLiaEventArgs<char>) parentEvent;
				settings["CharData"] = data.Data;
			}
			settings["GenerateAlias"] = insertItemMode != InsertItemMode.CompleteWord && currentContext.CodeContext is TableSourceContext;
			settings["GenerateAsClause"] = true;
			settings["ForceQuote"] = ZalbeLiaExtensionUtils.NeedForceQuote(syntaxContext);
			settings["QuotesKind"] = ZalbeLiaExtensionUtils.GetQuotesKind(syntaxContext);
		}

		/// <summary>
		/// The replaced range starts at the display start. An end on another line is cut back to
		/// the context position, and a selection extends the range to its bottom-right. Non-routine
		/// results pass null to ResetCharPolicies, which clears pending policies. Routine results
		/// may install policies, request parameter info, or mark the parent event handled so the
		/// typed character is suppressed. "Invalid offset" argument errors are rethrown with the
		/// item type, declaration type, context type and text attached.
		/// </summary>
		private void InsertCompletionItem(InsertingItemEventArgs insertingArgs, InsertItemEventArgs insertArgs)
		{
			Point indicatorStart;
			Point indicatorEnd;
			ICompletionItem item = insertingArgs.Item;
			
			ZalbeLiaEventArgs parentEvent = hostManager.EventsChain.GetParentEvent();
			GenerationSettings settings = CreateGenerationSettings(insertingArgs, parentEvent);
			ResolveDeclaration(item as IDeclaration);
			CompletionResult result = textGenerator.Generate(item, settings);
			indicatorStart = currentContext.SyntaxContext.DisplayStart;
			indicatorEnd = currentContext.SyntaxContext.End;
			if(indicatorEnd.Y != indicatorStart.Y)
				indicatorEnd = currentContext.SyntaxContext.Position;
			if(IsSelectionExists)
				indicatorEnd = host.Selection.Location + host.Selection.Size;
			try
			{
				ReplaceText(indicatorStart, indicatorEnd, result);
				RoutineCallResult routineCallResult = result as RoutineCallResult;
				ResetCharPolicies(routineCallResult != null ? routineCallResult.Policies : null);
				if(routineCallResult != null)
				{
					if(routineCallResult.ShowParameters)
						hostManager.DoEvent(new ZalbeLiaEventArgs("ParameterInfo"));
					if(routineCallResult.CancelInput && parentEvent != null)
						parentEvent.Handled = true;
				}
			}
			catch(ArgumentException ex)
			{
				if(ex.Message.StartsWith("Invalid offset"))
				{
					string message = String.Format(System.Globalization.CultureInfo.CurrentCulture,
						"{0}\r\nInserting item ({1})", ex.Message, item.GetType().FullName);
					IDeclaration declaration = item as IDeclaration;
					if(declaration != null)
						message += "\r\nDeclaration: " + container.Resolve<IDeclarationRenderer>().GetTypeString(declaration.Type, false);
					if(currentContext != null && currentContext.CodeContext != null)
						message += "\r\nCurrent context: " + currentContext.CodeContext.GetType().FullName;
					message += "\r\nText: " + item.Text;
					throw new ArgumentException(message, ex);
				}
				throw;
			}

			// A line break follows only a manual insert whose filter already matched the item
			// fully. WithCharTyped marks inserts that came from a typed character.
			insertArgs.WithLineBreak = insertingArgs.InsertItemMode == InsertItemMode.Manual && NeedTypeBreak(insertingArgs.Item);
			insertArgs.WithCharTyped = insertingArgs.InsertItemMode == InsertItemMode.CharTyping;
		}

		/// <summary>
		/// A column is a table-source member whose parent, if any, is not an unnamed query.
		/// </summary>
		private bool IsColumnItem(ICompletionItem item)
		{
			IDeclaration declaration = item as IDeclaration;
			return declaration != null && (declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None
				&& (declaration.Parent == null || declaration.Parent.Type != DeclarationType.UnnamedQuery);
		}

		/// <summary>
		/// When columns were picked through checkboxes, their text is already in place, so it is
		/// reformatted instead of inserting the item.
		/// </summary>
		private bool OnItemInserting(InsertingItemEventArgs zalbeLiaEventArgs)
		{
			if(zalbeLiaEventArgs.ContainsPickedItems)
			{
				FormatPickedColumns(zalbeLiaEventArgs.ColumnPicker);
			}
			else
			{
				InsertItem(zalbeLiaEventArgs);
			}
			return false;
		}

		/// <summary>
		/// A pickable column starts picking through PickColumn instead of plain insertion. In both
		/// cases "ItemInserted" is raised afterwards with the context captured before the insert.
		/// </summary>
		private void InsertItem(InsertingItemEventArgs insertingArgs)
		{
			InsertItemEventArgs insertArgs = new InsertItemEventArgs("ItemInserted", insertingArgs.Item, currentContext);
			if(CanPickColumn(insertingArgs.Item))
			{
				PickColumn(insertingArgs.ColumnPicker, (Declaration)insertingArgs.Item, true);
			}
			else
			{
				InsertCompletionItem(insertingArgs, insertArgs);
			}
			hostManager.DoEvent(insertArgs);
		}

		/// <summary>
		/// Requires the ColumnPicker feature, a context flag that allows checking columns, no scope
		/// owners, a column item and an empty search criteria list.
		/// </summary>
		private bool CanPickColumn(ICompletionItem item)
		{
			if (ServiceManager.Container.IsRegistered<IFeature>("ColumnPicker") &&
				(currentContext.CodeContext.GetFlag("AllowCheckColumns") || currentContext.CodeContext.GetFlag("AllowCheckGroupedColumnsOnly")) &&
				(localOwners == null || !localOwners.HasScopeOwners) && IsColumnItem(item))
			{
				return currentContext.SyntaxContext.SearchCriteria.Count == 0;
			}
			return false;
		}

		/// <summary>
		/// With owners appended, the whole statement from its start to the picker end is
		/// reformatted; otherwise only the picker span is reformatted, starting from its column.
		/// The caret is kept as an offset shifted by the length change. For example, offset 40 with
		/// text growing from 25 to 31 characters becomes 46.
		/// </summary>
		private void FormatPickedColumns(ColumnPickerModel picker)
		{
			Point start = picker.TextSpan.Start;
			Point end = picker.TextSpan.End;
			string text1 = null;
			string text2 = null;
			int caretPosition = host.LineColumnToOffset(host.CaretPosition);
			if(picker.IsOwnersAppended)
			{
				start = currentContext.StatementSpan.Start;
				text1 = host.GetTextInRange(start, end);
				text2 = Formatter.FormatText(text1);
			}
			else
			{
				CodeFormatterSettings format_settings = new CodeFormatterSettings(this.Container, StartParseRule.StructuredQuery);
				format_settings.SetStartPosition(Point.Empty, ZalbeLiaExtensionUtils.CalcColumnIndex(host, start));
				text1 = host.GetTextInRange(start, end);
				text2 = Formatter.FormatText(text1, null, format_settings);
			}
			ReplaceText(start, end, text2, text2.Length, false);
			host.CaretPosition = host.OffsetToLineColumn(caretPosition + (text2.Length - text1.Length));
		}

		/// <summary>
		/// The list is shown only when the editor is active, the code context is non-empty and the
		/// caret lies inside the syntax context span (Contains returning 0). Queued auto-format
		/// tokens are flushed on every context update while AutoFormat is registered.
		/// </summary>
		private bool OnContextUpdated(ZalbeLiaEventArgs eventArgs)
		{
			currentContext = ((ContextUpdatedArgs) eventArgs).GetContext(Feature);
			ISyntaxContext syntaxContext = null;
			if(host.IsActive && currentContext.CodeContext != null &&
				!currentContext.CodeContext.IsEmpty)
			{
				syntaxContext = currentContext.SyntaxContext;
				if(syntaxContext != null && new TextSpan(syntaxContext.Start, syntaxContext.End).Contains(host.CaretPosition) == 0)
				{
					ShowWindow(ShowReason.ListMembers);
				}

			}
			if(ServiceManager.Container.IsRegistered<IFeature>("AutoFormat"))
				FormatTokens();
			return false;
		}

		private bool OnTextChanged(ZalbeLiaEventArgs eventArgs)
		{
			UpdateCharPolicies();
			return false;
		}

		/// <summary>
		/// Drops policies stamped with a different events-chain version, so a policy lives only
		/// while the version stays the same. The loop runs backwards so RemoveAt does not skip
		/// entries.
		/// </summary>
		private void UpdateCharPolicies()
		{
			if(inputPolicies != null && inputPolicies.Count > 0)
			{
				uint version = hostManager.EventsChain.Version;
				for(int index = inputPolicies.Count - 1; index >= 0; index--)
				{
					if(inputPolicies[index].Version != version)
						inputPolicies.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Replaces the list (null clears it) and stamps each policy with the caret and the current
		/// version. ProcessCharPolicy positions and UpdateCharPolicies expiry are then relative to
		/// the insertion point.
		/// </summary>
		private void ResetCharPolicies(List<CharInputPolicy> list)
		{
			this.inputPolicies = list;
			if(this.inputPolicies != null)
			{
				Point caretPosition = host.CaretPosition;
				uint version = hostManager.EventsChain.Version;
				foreach(CharInputPolicy policy in inputPolicies)
				{
					policy.Position = caretPosition;
					policy.Version = version;
				}
			}
		}

		protected override bool OnUserAction(ZalbeLiaEventArgs eventArgs)
		{
			UpdateCharPolicies();
			// A user action also discards check events still waiting for member loading.
			checkEventsToProcess.Clear();
			return base.OnUserAction(eventArgs);
		}

		protected override bool OnEnterMenu(ZalbeLiaEventArgs eventArgs)
		{
			UpdateCharPolicies();
			return base.OnEnterMenu(eventArgs);
		}

		protected override bool OnExitMenu(ZalbeLiaEventArgs eventArgs)
		{
			UpdateCharPolicies();
			return base.OnExitMenu(eventArgs);
		}

		protected override bool OnEscape(ZalbeLiaEventArgs eventArgs)
		{
			UpdateCharPolicies();
			return base.OnEscape(eventArgs);
		}

		protected override bool OnLostFocus(ZalbeLiaEventArgs eventArgs)
		{
			UpdateCharPolicies();
			return base.OnLostFocus(eventArgs);
		}

		/// <summary>
		/// The list hides when the caret leaves the syntax context, unless columns are being
		/// picked.
		/// </summary>
		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			base.OnCaretPositionChanged(args);
			if(Window.Visible && !ColumnPicking)
			{
				if(currentContext == null || !currentContext.SyntaxContext.Contains(ContextPosition))
					HideWindow();
			}
			UpdateCharPolicies();
			return false;
		}

		/// <summary>
		/// Validates the license first, then awaits a context update. If the display start's line
		/// is expanded, the context is computed again afterwards. A parse failure hides the list.
		/// </summary>
		private async void ListMembers(ShowReason reason)
		{
			ILicenseInfo licenseInfo = ServiceManager.Shell.ProductInfo as ILicenseInfo;
			if(licenseInfo != null)
				licenseInfo.ValidateLicense(true);
			try
			{
				UpdateContextResult result = await hostManager.UpdateContextAsync(this, ContextPosition);
				currentContext = result.Context;
				if(currentContext != null)
				{
					if(currentContext.SyntaxContext != null &&
						host.ExpandLine(currentContext.SyntaxContext.DisplayStart.Y, currentContext.SyntaxContext.DisplayStart.X))
					{
						result = await hostManager.UpdateContextAsync(this, ContextPosition);
						currentContext = result.Context;
					}
					ShowWindow(reason);
				}
			}
			catch(UnableToParseException)
			{
				HideWindow();
			}
		}

		/// <summary>
		/// The window is displayed only when UpdateDisplayData reports something to show. It
		/// returns false when a complete-word request inserted its single match directly.
		/// </summary>
		private void ShowWindow(ShowReason reason)
		{
			if (UpdateDisplayData(reason, false))
				ShowWindow(GetDisplayRect(), PositionType.TextRelative);
		}

		private bool UpdateDisplayData(bool force)
		{
			return UpdateDisplayData(ShowReason.ListMembers, force);
		}

		/// <summary>
		/// Inserts directly on a CompleteWord request when the filter is non-empty, exactly one
		/// filtered item is actively selected and there is no text selection. An example is "sel"
		/// matching only "SELECT".
		/// </summary>
		private bool TryCompleteWord(ShowReason reason)
		{
			IMemberListContext syntaxContext = currentContext.SyntaxContext as IMemberListContext;
			MemberListWindow listWindow = ListWindow;
			bool complete = reason == ShowReason.CompleteWord && syntaxContext != null && !string.IsNullOrEmpty(syntaxContext.Filter) &&
				listWindow.FilteredItemsCount == 1 && listWindow.SelectionIsActive && !IsSelectionExists;
			if (complete)
				InsertItem(listWindow.SelectedItem, InsertItemMode.CompleteWord);
			return complete;
		}

		private static bool GetContextFlag(EntireContext currentContext, string propertyName)
		{
			if(currentContext == null)
			{
				return false;
			}
			return ZalbeLiaExtensionUtils.GetFlag(currentContext.CodeContext, propertyName);
		}

		/// <summary>
		/// Only a context without search criteria gets a checkable or grouped view.
		/// AllowCheckColumns gives the expanded check view with scope owners and the hierarchical
		/// one without. AllowCheckGroupedColumnsOnly gives the simple check view, and grouping by
		/// tables with scope owners gives the expanded view. In select statements the simple check
		/// view becomes the hierarchical one.
		/// </summary>
		private static ListViewKind GetViewKind(EntireContext currentContext, LocalOwners localOwners)
		{
			IMemberListContext syntaxContext = currentContext.SyntaxContext as IMemberListContext;
			ListViewKind viewKind = ListViewKind.FlatView;
			if(syntaxContext.SearchCriteria.Count == 0)
			{
				if(GetContextFlag(currentContext, "AllowCheckColumns"))
				{
					viewKind = (localOwners != null && localOwners.HasScopeOwners) ? ListViewKind.CheckExpandedView : ListViewKind.CheckHierarchicalView;
				}
				else if(GetContextFlag(currentContext, "AllowCheckGroupedColumnsOnly"))
				{
					viewKind = ListViewKind.SimpleCheckView;
				}
				else if(localOwners != null && localOwners.HasScopeOwners && GetContextFlag(currentContext, "GroupColumnsByTables"))
				{
					viewKind = ListViewKind.ExpandedView;
				}
			}
			if(GetContextFlag(currentContext, "IsSelectStatement"))
			{
				if(viewKind == ListViewKind.SimpleCheckView)
					return ListViewKind.CheckHierarchicalView;
				else if(viewKind == ListViewKind.SimpleExpandedCheckView)
					return ListViewKind.CheckExpandedView;
			}
			return viewKind;
		}

		/// <summary>
		/// Resolves the declaration at the syntax start. For table sources and routines it also
		/// requests members and returns false when UpdateDeclarationMembers returns true. Callers
		/// then wait for OnDataProviderChanged: checks are queued and hints are skipped. A null
		/// declaration or missing context returns true.
		/// </summary>
		private bool ResolveDeclaration(IDeclaration declaration)
		{
			bool resolved = true;
			if(declaration != null && currentContext != null && currentContext.SyntaxContext != null)
			{
				dataProvider.ResolveDeclaration(declaration, environment, currentContext.SyntaxContext.Start);
				if((declaration.Type & DeclarationType.TableSource) != BitSet.Empty || (declaration.Type & DeclarationType.Routine) != BitSet.Empty)
				{
					resolved = !dataProvider.UpdateDeclarationMembers(declaration, environment, currentContext.SyntaxContext.Start);
				}
			}
			return resolved;
		}

		/// <summary>
		/// An unsupported context clears the list and still shows the window for forced or
		/// complete-word requests. Data is reloaded when forced, when the window has no source, or
		/// when the cache is stale; otherwise it is only refiltered. Forced and complete-word
		/// requests always show, while typing shows only with visible items or while loading.
		/// </summary>
		private bool UpdateDisplayData(ShowReason reason, bool force)
		{
			expandedPaths.Clear();
			IMemberListContext syntaxContext = currentContext.SyntaxContext as IMemberListContext;
			ICodeContext codeContext = currentContext.CodeContext;
			if(codeContext == null)
				return false;
			MemberListWindow listWindow = ListWindow;
			listWindow.ShowUnsupportedMessage = (!ZalbeLiaExtensionUtils.GetFlag(codeContext, "Supported"));
			if(listWindow.ShowUnsupportedMessage)
			{
				listWindow.ClearData();
				return reason != ShowReason.ListMembers;
			}
			if(force || !listWindow.HasDataSource || !dataProvider.IsCacheActual(environment, syntaxContext, codeContext))
			{
				IList data = dataProvider.GetList(currentContext, hostManager.Mode == CompletionMode.Default, out localOwners);
				ListViewKind viewKind = GetViewKind(currentContext, localOwners);
				listWindow.UpdateData(data, syntaxContext.Filter, dataProvider.IsLoading, viewKind);
			}
			else
			{
				listWindow.DoFiltering(syntaxContext.Filter);
			}
			if(TryCompleteWord(reason))
				return false;
			return (reason == ShowReason.ForceListMembers || reason == ShowReason.CompleteWord ||
					listWindow.VisibleItemsCount > 0 || dataProvider.IsLoading);
		}

		/// <summary>
		/// Selection is activated only when CanActivateItem allows it. With clause completion and
		/// an empty filter, a join condition in the first row gets selected.
		/// </summary>
		private void ListWindow_FiltrationFinished(object sender, FilterEventArgs e)
		{
			if(currentContext == null)
				return;
			IMemberListContext syntaxContext = currentContext.SyntaxContext as IMemberListContext;
			ICodeContext codeContext = currentContext.CodeContext;
			if(syntaxContext == null || codeContext == null) return;
			if(e.ActivateSelection && e.SelectedIndex >= 0)
			{
				e.ActivateSelection = CanActivateItem(e.FilteredRows[e.SelectedIndex].Item as ICompletionItem, codeContext, syntaxContext);
			}
			if(codeContext.GetFlag("SupportsClauseComplete") &&
				e.FilteredRows.Count > 0 && String.IsNullOrEmpty(e.NewFilter))
			{
				IDeclaration declaration = e.FilteredRows[0].Item as IDeclaration;
				if(declaration != null && declaration.Type == DeclarationType.JoinCondition)
				{
					e.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// The selection stays inactive when a declaration is expected and the option is off, when
		/// the context disallows auto-commit, when the filter is empty, while loading, or in a
		/// select statement with empty local owners and no search criteria. Commit characters are
		/// then typed normally, since CanAutoCommit needs an active selection.
		/// </summary>
		private bool CanActivateItem(ICompletionItem item, ICodeContext codeContext, IMemberListContext syntaxContext)
		{
			if(codeContext.GetFlag("DeclarationExpected") && !Options.SelectItemsWhenUserInputExpected)
				return false;
			if(!syntaxContext.CanAutoCommit || String.IsNullOrEmpty(syntaxContext.Filter) ||
				dataProvider.IsLoading || ((localOwners != null && localOwners.IsEmpty) &&
				codeContext.GetProperty<bool>("IsSelectStatement") && syntaxContext.SearchCriteria.Count == 0))
				return false;
			return true;
		}

		/// <summary>
		/// Records the row path for re-expansion after updates and starts resolving the
		/// declaration's members.
		/// </summary>
		private void ListWindow_BeforeExpand(object sender, TreeCancelEventArgs e)
		{
			IDeclaration declaration = e.Item as IDeclaration;
			if (declaration != null)
			{
				expandedPaths[declaration] = e.RowPath;
				ResolveDeclaration(declaration);
			}
		}

		private void ListWindow_BeforeCollapse(object sender, TreeCancelEventArgs e)
		{
			IDeclaration declaration = e.Item as IDeclaration;
			if(declaration != null)
				expandedPaths.Remove(declaration);
		}

		/// <summary>
		/// A full list reload is needed only for newly created declarations with all their content.
		/// </summary>
		private bool NeedUpdateList(DeclarationUpdateInfo updateInfo)
		{
			return updateInfo.Reason == DeclarationUpdateReason.Create && updateInfo.ContentType == DeclarationContentType.All;
		}

		/// <summary>
		/// Ignored while hidden. For each updated declaration other than owner-list updates, it
		/// re-expands the row the user had expanded and decides whether a reload is needed. It also
		/// checks whether the hint item, or the declaration it references, changed. A new scope
		/// forces a reload. Queued check events whose declaration was updated are replayed at the
		/// end.
		/// </summary>
		private void OnDataProviderChanged(object sender, ProviderChangedEventArgs e)
		{
			if (!Window.Visible)
				return;
			bool needUpdateHint = false;
			if (e.UpdatedDeclarations != null && currentContext != null)
			{
				bool needUpdateList = false;
				string back;
				currentContext.Environment.GetDefaultOwners(currentContext.Position).TryGetValue(DeclarationType.Database, out back);
				foreach (var updateInfo in e.UpdatedDeclarations)
				{
					if (updateInfo.ContentType == DeclarationContentType.OwnersList)
						continue;
					IDeclaration updated = updateInfo.Declaration;
					TreePath path;
					if(expandedPaths.TryGetValue(updated, out path))
						ListWindow.ExpandRow(path);
					needUpdateList |= NeedUpdateList(updateInfo);
					if(!needUpdateHint)
					{
						needUpdateHint = updated == hintItem;
						if (!needUpdateHint)
						{
							IDeclarationReference dr = hintItem as IDeclarationReference;
							if (dr != null)
								needUpdateHint = updated == dr.ReferencedDeclaration;
						}
					}
				}
				UpdateDisplayData(needUpdateList);
			}
			else if (e.AddedScope != null)
			{
				UpdateDisplayData(true);
			}
			if(needUpdateHint)
				ShowHint();
			foreach(var evt in checkEventsToProcess)
			{
				if(e.UpdatedDeclarations != null && e.UpdatedDeclarations.FirstOrDefault(s => s.Declaration == evt.Key) != null)
					ImmediateProcessCheckedItem(evt.Value);
			}
		}

		/// <summary>
		/// Runs its work through SytaTorUtils.DoOnce with the isItemPicking flag, which
		/// ColumnPicking also reads. It creates the picker on demand and syncs parent check states
		/// in tree views. A checked column is picked alone. A checked table updates its children
		/// and picks every column returned, doing nothing when none come back.
		/// </summary>
		private void ImmediateProcessCheckedItem(ItemCheckedEventArgs e)
		{
			SytaTorUtils.DoOnce(ref isItemPicking,
				() =>
				{
					Declaration d = e.Item as Declaration;
					CheckColumnPicker();
					MemberListWindow window = ListWindow;
					if ((window.CurrentViewKind == ListViewKind.CheckHierarchicalView || window.CurrentViewKind == ListViewKind.ExpandedView ||
						window.CurrentViewKind == ListViewKind.CheckExpandedView))
					{
						window.UpdateParentCheckState(e.InternalIndex);
					}
					if((d.Type & DeclarationType.TableSourceMembers) != DeclarationType.None)
					{
						PickColumn(columnPicker, d, e.IsChecked);
					}
					else
					{
						List<ICompletionItem> list = window.SetChildrenCheckState(e.InternalIndex, e.CheckState);
						if(list.Count == 0)
							return;
						IList<Declaration> columns = Algorithms.TypedAs<Declaration>(list);
						PickColumns(columnPicker, columns, e.IsChecked);
					}
				});
		}

		/// <summary>
		/// Reloads the commit preferences and drops the context so the next event computes a new
		/// one.
		/// </summary>
		private void OnOptionsChanged(object sender, OptionsChangedEventArgs args)
		{
			if (args.OptionGroup == Options)
			{
				InitializeAutoCommitPreferences();
				currentContext = null;
			}
		}

		protected override void OnTextOptionsChanged()
		{
			ListWindow.UpdateColorSchema();
			HintWindow.UpdateColorSchema();
		}

		/// <summary>
		/// An Enter that needs a type break stays unhandled, so the line break still happens after
		/// the insertion.
		/// </summary>
		protected override void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e)
		{
			e.Handled = e.EventId != "Enter" || !NeedTypeBreak(e.Data);
			InsertItem(e.Data, InsertItemMode.Manual);
		}

		/// <summary>
		/// Hiding clears the provider cache, the picker and the queued checks, so the next display
		/// starts picking afresh.
		/// </summary>
		protected override void OnWindowVisibleChanged(object sender, EventArgs e)
		{
			base.OnWindowVisibleChanged(sender, e);
			if(!Window.Visible)
			{
				dataProvider.Clear();
				columnPicker = null;
				checkEventsToProcess.Clear();
			}
		}

		/// <summary>
		/// A null selection resolves as true and shows the base hint. An unresolved table or
		/// routine shows no hint until OnDataProviderChanged reports it.
		/// </summary>
		protected override void ShowHint()
		{
			IDeclaration declaration = ListWindow.SelectedItem as IDeclaration;
			if(ResolveDeclaration(declaration))
				base.ShowHint();
		}

		protected override bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
		{
			return !ColumnPicking && base.OnScrollHost(eventArgs);
		}

		protected override bool OnSelectionChanged(ZalbeLiaEventArgs eventArgs)
		{
			return ColumnPicking ? false : base.OnSelectionChanged(eventArgs);
		}

		/// <summary>
		/// With a selection, the new picker's span is that selection, so picked columns replace the
		/// selected text.
		/// </summary>
		private void CheckColumnPicker()
		{
			if (columnPicker == null)
			{
				columnPicker = new ColumnPickerModel(textGenerator, currentContext, localOwners);
				if (IsSelectionExists)
					columnPicker.TextSpan = TextSpan.FromRectangle(host.Selection);
			}
		}

		/// <summary>
		/// A null model gets a temporary one that is not stored in columnPicker, as when InsertItem
		/// starts picking. The span returned by ReplaceText is kept so later picks edit the updated
		/// range.
		/// </summary>
		private void PickColumn(ColumnPickerModel model, Declaration column, bool pick)
		{
			if (model == null)
				model = new ColumnPickerModel(textGenerator, currentContext, localOwners);

			CompletionResult insertText = pick ? model.PickColumn(column) : model.UnpickColumn(column);
			model.TextSpan = ReplaceText(model.TextSpan, insertText, true);
		}

		private void PickColumns(ColumnPickerModel model, IList<Declaration> columns, bool pick)
		{
			CompletionResult insertText = pick ? model.PickColumns(columns) : model.UnpickColumns(columns);
			model.TextSpan = ReplaceText(model.TextSpan, insertText, true);
		}

		/// <summary>
		/// Checking freezes the window horizontally, and checking a table source expands its row.
		/// References are followed to their target declaration. Columns and already-resolved tables
		/// are processed now; others are queued until their members load. The freeze is released
		/// when nothing is picked.
		/// </summary>
		private void ListWindow_ItemCheckedChanged(object sender, ItemCheckedEventArgs e)
		{
			if(e.IsChecked)
				layoutManager.SetFreezeMode(Window, FreezeMode.FreezeX);
			IDeclarationReference declarationReference = e.Item as IDeclarationReference;
			IDeclaration declaration = declarationReference != null && declarationReference.ReferencedDeclaration != null ?
				declarationReference.ReferencedDeclaration : e.Item as IDeclaration;
			if((declaration.Type & ItemCheckAvailableDeclarationType) != DeclarationType.None)
			{
				if(e.IsChecked && (declaration.Type & DeclarationType.TableSource) != DeclarationType.None)
				{
					ListWindow.ExpandRow(e.InternalIndex);
				}
				if((declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None || ResolveDeclaration(declaration))
				{
					ImmediateProcessCheckedItem(e);
				}
				else
					checkEventsToProcess[declaration] = e;
			}
			if(!ContainsPickedItems)
				layoutManager.SetFreezeMode(Window, FreezeMode.None);
		}

		public override void Dispose()
		{
			// Handlers are detached after the base disposal, through the same method that attached
			// them.
			base.Dispose();
			SubscribeEvents(false);
		}

		/// <summary>
		/// Pairs a token queued for case formatting with the caret position it was found from.
		/// </summary>
		private class TokenToFormat
		{
			public Point Point { get; private set; }
			public SqlToken Token { get; private set; }

			public TokenToFormat(Point p, SqlToken token)
			{
				Point = p;
				Token = token;
			}
		}
	}
}
