/*
 * Implements a modal query builder dialog that combines a visual query designer, an object tree
 * for the current connection and a small SQL text editor, and keeps the designer and the text in
 * step. The static InsertQuery and DesignQuery entry points create the form, call Initialize with
 * the connection and the caller editor's script state, show the dialog, and on OK write the edited
 * query back into the caller's editor. Designer changes reach the text through the undo manager's
 * Changed event and RepresentText. Typed text reaches the designer when the editor loses focus and
 * ParseText runs. Execute runs the current text through the provider's SQL executor and shows any
 * returned tables in a read-only results dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.QueryBuilder
{
	internal class QueryBuilderForm : SizeableDialog, ICommandTarget
	{
		private System.Windows.Forms.Panel panelBottom;
		private DevExpress.XtraEditors.SimpleButton btExecute;
		private DevExpress.XtraEditors.SimpleButton btCancel;
		private DevExpress.XtraEditors.SimpleButton btOK;
		private System.Windows.Forms.Splitter splitVertical;
		private System.Windows.Forms.Splitter splitHorizontal;
		private System.Windows.Forms.Panel pnTextEditor;
		private System.ComponentModel.Container components = null;
		private IDataConnectionHierarchy dataConnectionHierarchy;
		private HierarchyControl hmQBuilder;
		private QueryBuilderControl queryBuilderControl;
		private ICodeEditor editor;
		/// <summary>
		/// Backs Modified. Typing sets it, RepresentText ORs in the designer's flag, and Initialize
		/// resets it last so that loading the initial query does not count as a change.
		/// </summary>
		private bool textModified = false;
		/// <summary>
		/// True while the editor holds typed text not yet parsed into the designer. editor_Leave
		/// parses only in that state, and ParseText, RepresentText and Cancel clear it.
		/// </summary>
		private bool suppressEvents = false;
		/// <summary>
		/// Set while editor_Leave is parsing so a nested Leave during that parse returns at once.
		/// </summary>
		private bool suppressEventsParsingEditorText = false;
		private Exception parsingException = null;
		private ISqlScriptState _scriptState;

		/// <summary>
		/// Makes the focus and error display in OnActivated happen only on the first activation.
		/// </summary>
		private bool needPerform = true;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public QueryBuilderForm()
		{
			this.LayoutInfo = Shell.Common.Utils.LayoutInfo.InitialSizeRaw 
				| Shell.Common.Utils.LayoutInfo.MinSizeRaw 
				| Shell.Common.Utils.LayoutInfo.MaximizeBox;

			// Localize must follow InitializeComponent so the resource strings replace the
			// designer texts, including the caption that Initialize later extends with the
			// connection name.
			InitializeComponent();
			Localize();

			// Every designer edit ends here, so RepresentText regenerates the editor text after
			// each change, undo or redo.
			queryBuilderControl.UndoManager.Changed
				+= new EventHandler(UndoManager_Changed);

			// The text editor is created at runtime rather than by the designer and fills
			// pnTextEditor below the diagram.
			editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Light);
			((IPropertyProvider)editor).SetProperty("Inplaced", true);
			Control control = (Control)editor;
			control.Parent = pnTextEditor;
			control.Dock = DockStyle.Fill;

			control.Leave += new EventHandler(editor_Leave);
			control.TextChanged += new EventHandler(editor_TextChanged);

			((Control)editor).Focus();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Handlers are detached before the editor control is disposed, and the field is
				// nulled so later code sees it as gone.
				if(editor != null)
				{
					((Control)editor).Leave -= new EventHandler(editor_Leave);

					((Control)editor).Dispose();
					editor = null;
				}

				if(queryBuilderControl != null)
				{
					queryBuilderControl.UndoManager.Changed
						-= new EventHandler(UndoManager_Changed);
				}

				dataConnectionHierarchy = null;

				if(components != null)
				{
					components.Dispose();
					components = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Return True if the query text was modified
		/// </summary>
		public bool Modified
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return textModified; }
		}

		/// <summary>
		/// Text of query
		/// </summary>
		public string QueryText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return editor.Text;
			}
		}

		/// <summary>
		/// Current help keyword depending on active control
		/// </summary>
		protected override string HelpKeyword
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Lookup order: with focus in the editor, the first keyword of its first
				// sub-context (refreshed if dirty), else the editor's own first keyword. With
				// focus in the tree, the explorer keyword. Otherwise, the highest-priority builder
				// context. An editor with no keywords yields an empty string and does not fall
				// through to the builder.
				if(((Control)editor).ContainsFocus && editor.HelpContext != null)
				{
					if(editor.HelpContext.HasSubContexts)
					{
						IHelpContext context = editor.HelpContext.SubContexts[0];

						if(context.IsDirty)
							context.Update();

						if(context.Keywords.Count > 0)
							return context.Keywords[0].Value;
					}

					if(editor.HelpContext.Keywords.Count > 0)
						return editor.HelpContext.Keywords[0].Value;
				}
				else if(hmQBuilder.ContainsFocus)
				{
					return Utils.DbHelpKeywords.Explorer;
				}
				else if(queryBuilderControl.HelpContext != null)
				{
					IHelpContext context = GetIHelpContextWithTopPriority(queryBuilderControl.HelpContext.SubContexts);

					if(context != null && context.Keywords.Count > 0)
						return context.Keywords[0].Value;
				}

				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void InsertQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor)
		{
			using(QueryBuilderForm dialog = new QueryBuilderForm())
			{
				// The dialog starts from empty text. On OK, only modified non-empty text is
				// inserted, as a replacement of the empty range at the caret.
				dialog.Initialize(
					connectionSupport, ((IDbSource)editor.Source).GetScriptState(((ITextEditor)editor).CaretPosition, TextAction.Any),
					"");

				if(dialog.ShowDialog(ServiceManager.Windows.DialogOwner)
					== DialogResult.OK && dialog.Modified)
				{
					string newText = dialog.QueryText;
					if(newText != "")
					{
						System.Drawing.Point caret = editor.CaretPosition;
						editor.ReplaceText(caret, caret, newText);
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void DesignQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor, bool useWholeText)
		{
			ServiceManager.Analytics.TrackFeature("QueryBuilderDialogWindow");

			using(QueryBuilderForm dialog = new QueryBuilderForm())
			{
				TextSpan textSpan = null;
				string text = null;
				bool addSemiColon = false;

				// The query comes from one of three sources: the whole document, the statement
				// under the caret when nothing is selected, or the selection.
				if(useWholeText)
				{
					//Use the query with no filtering
					text = editor.Text;
					// The span runs from the document start to the end of the last line. For 3
					// lines whose last has 10 characters, this gives (0, 0, 10, 2).
					textSpan = new TextSpan(0, 0, editor.GetLineLength(editor.LinesCount - 1), editor.LinesCount - 1);
				}
				else if(editor.Selection.IsEmpty)
				{
					IScriptContext context = ((IDbSource)editor.Source).TryGetScriptContext(
						editor.CaretPosition, TextAction.Select);

					if(context != null)
					{
						textSpan = context.TextSpan;
						text = ((IDbSource)editor.Source).GetText(context, false);
					}
				}
				else
				{
					text = editor.SelectedText;
					textSpan = new TextSpan(editor.Selection.Left, editor.Selection.Top, editor.Selection.Right, editor.Selection.Bottom);

					// True when the token source yields any comment or whitespace token for the
					// selection. A ";" is then appended to the text written back.
					addSemiColon
						= IsSimpleText(ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ITokenSourceProvider>(), text);
				}
				
				if(string.IsNullOrEmpty(text))
					text = string.Empty;

				// With nothing selected and no statement at the caret, the span is empty at the
				// caret, so on OK the query is inserted there.
				if(textSpan == null)
					textSpan = new TextSpan(editor.CaretPosition, editor.CaretPosition);

				// If Initialize returns false, the dialog is disposed without being shown.
				if(dialog.Initialize(connectionSupport, ((IDbSource)editor.Source).GetScriptState(((ITextEditor)editor).CaretPosition, TextAction.Any), text))
				{
					if(dialog.ShowDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK && dialog.Modified)
					{
						string newText = dialog.QueryText;
						if(addSemiColon)
							newText += ";";

						// The caller's editor is left untouched when the result equals the
						// original text, so a no-op edit adds nothing to its undo history.
						if(newText != text)
						{
							System.Drawing.Rectangle r = textSpan.ToRect();
							System.Drawing.Point p = new System.Drawing.Point(r.Right, r.Bottom);
							// Replaces the original range, from its top-left to (Right, Bottom),
							// with the new query. An empty caret span turns this into an insert.
							editor.ReplaceText(r.Location, p, newText);
						}
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool Initialize(IDataConnectionSupport connectionSupport, ISqlScriptState scriptState, string queryText)
		{
			// Stored before ParseText, which hands it to the builder control, and before
			// RepresentText, which reads its Database.
			_scriptState = scriptState;
			queryBuilderControl.ConnectionSupport = connectionSupport;

			ILanguageService languageService = ServiceManager.GetService<ILanguageService>();

			if(!ParseText(queryText))
				return false;
			RepresentText();

			// Resolves the provider's object hierarchy for this connection, limited to the object
			// types the builder accepts. The tree and the builder share this one instance.
			dataConnectionHierarchy = ServiceManager.GetContainer(connectionSupport.Provider).Resolve<IDataConnectionHierarchy>("SelectListObjectsHierarchy", connectionSupport, queryBuilderControl.SupportedObjectTypes);
			hmQBuilder.AddHierarchy(dataConnectionHierarchy);
			queryBuilderControl.DataConnectionHierarchy = dataConnectionHierarchy;

			// The dialog editor gets its own source. Copying AnsiQuotes and Database from the
			// caller's state makes its parsing match the caller's script.
			IDbSource source = (IDbSource)(object)languageService.CreateSource();
			editor.Source = source;
			ISqlScriptState state = source.GetScriptState(System.Drawing.Point.Empty, TextAction.Any);
			state.AnsiQuotes = scriptState.AnsiQuotes;
			state.Database = scriptState.Database;

			// Overrides the true set by RepresentText, so Execute starts disabled when no initial
			// query was given.
			btExecute.Enabled = !string.IsNullOrEmpty(queryText);

			textModified = false;
			// Localize set the caption to the resource title, so the result is that title followed
			// by the connection name.
			Text = Text + connectionSupport.DataConnection.Name;
			return true;
		}


		#region Event handled

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			((Control)editor).Focus();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			// Runs once. It focuses the editor and reports a pending parsing error after the
			// window is on screen, then clears it so it is shown only once.
			if(needPerform)
			{
				needPerform = false;
				((Control)editor).Focus();

				if(parsingException != null)
				{
					ServiceManager.Messages.ShowError(this, parsingException);
					parsingException = null;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnVisibleChanged(EventArgs e)
		{
			// Layout runs inside BeginUpdate/EndUpdate so the diagram is redrawn once instead of
			// after each shape moves. base.OnVisibleChanged is called on both branches.
			if(Visible && queryBuilderControl != null && queryBuilderControl.DiagramAdapter != null)
			{
				queryBuilderControl.DiagramAdapter.Diagram.ViewService.DrawService.BeginUpdate();
				try
				{
					base.OnVisibleChanged(e);
					queryBuilderControl.DiagramAdapter.PerformLayout(true);
				}
				finally
				{
					queryBuilderControl.DiagramAdapter.Diagram.ViewService.DrawService.EndUpdate();
				}
			}
			else
				base.OnVisibleChanged(e);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Parse query text
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ParseText(string text)
		{
			// Without ConnectionSupport nothing is parsed. The method returns true on every path
			// that does not throw.
			if(queryBuilderControl.ConnectionSupport != null)
			{
				// Start task.
				ServiceManager.Wait.Start();
				
				try
				{
					// Apply changes.
					queryBuilderControl.ScriptState = _scriptState;
					// Parse failures propagate as exceptions. The finally block still clears
					// suppressEvents, so failed text is not parsed again on the next Leave unless
					// it is edited.
					queryBuilderControl.ParseText(text);
				}
				finally
				{
					// Clean up.
					suppressEvents = false;

					// Stop task.
					ServiceManager.Wait.Stop();
				}
			}

			return true;
		}

		/// <summary>
		/// Get help context with top priority
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static IHelpContext GetIHelpContextWithTopPriority(IList<IHelpContext> helpContexts)
		{
			// Depth-first search for the context with the largest Priority, compared as integers;
			// sub-contexts can win over their parent. With priorities 1 and 3, where the 1 has a
			// sub-context of 4, the result is the sub-context. An empty list gives null.
			IHelpContext context = null;
			IHelpContext subContext = null;

			if(helpContexts.Count > 0)
			{
				for(int i = 0; i < helpContexts.Count; i++)
				{
					if(context == null || (int)helpContexts[i].Priority > (int)context.Priority)
						context = helpContexts[i];

					if(helpContexts[i].HasSubContexts)
					{
						subContext = GetIHelpContextWithTopPriority(helpContexts[i].SubContexts);

						if(subContext != null && (int)subContext.Priority > (int)context.Priority)
							context = subContext;
					}

					// Stops scanning the rest of the list as soon as the current best has
					// ControlDefault priority.
					if((int)context.Priority == (int)Priority.ControlDefault)
						break;
				}
			}
			return context;
		}

		/// <summary>
		/// Fill text editor controls after parsing
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RepresentText()
		{
			// Merges the designer's modified flag into textModified instead of overwriting it.
			textModified |= queryBuilderControl.Modified;
			// Regenerates the SQL from the designer model for the script's database.
			editor.Text = queryBuilderControl.GetStatementText(_scriptState.Database);
			// Clears the flag after assigning the text, so generated text (even if the assignment
			// raised TextChanged) is not treated as typed text to parse on Leave.
			suppressEvents = false;
			btExecute.Enabled = true;
		}

		/// <summary>
		/// Execute query
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void DoExecute(string queryText)
		{
			// Check operation.
			if (editor.Text == string.Empty)
			{
				// MessageException carries the user message shown for empty text.
				throw new MessageException(QueryBuilderSR.NothingToExecute);
			}

			// Prepare
			IList<System.Data.DataTable> dataTables = null;
			// Executes against the connection of the designer's root statement.
			IDataConnectionSupport dataConnectionSupport = queryBuilderControl.RootStatement.ConnectionSupport;
			try
			{
				// Perform operation.
				dataTables = ExecuteCommand(dataConnectionSupport, queryText);
				// Results are shown only when the first table has columns. Otherwise, the
				// statement is reported as executed.
				if (dataTables != null && dataTables[0].Columns.Count > 0)
				{
					// Modify.
					QueryResultsForm form = new QueryResultsForm();
					((IConnectable)form.DataView).ConnectionSupport = dataConnectionSupport;
					form.DataView.ReadOnly = true;
					form.DataTables = dataTables;
					// The results form now owns the tables. Nulling the local keeps the finally
					// block from disposing them while the form still shows them.
					dataTables = null;

					// Show result.
					form.ShowDialog(this);

					// Clean up.
					form.Dispose();
					// After the results close, Enter confirms the dialog instead of re-running
					// Execute.
					AcceptButton = btOK;
				}
				else
				{
					// Show operation success
					ServiceManager.Messages.ShowInformation(this, QueryBuilderSR.StatementExecutedSuccessfully);
				}
			}
			finally
			{
				// Disposes tables that were not handed to a results form, including when an
				// exception left them unclaimed.
				if (dataTables != null)
				{
					foreach (System.Data.DataTable dataTable in dataTables)
					{
						dataTable.Dispose();
					}
					dataTables = null;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool IsSimpleText(ITokenSourceProvider tokenSourceProvider, string text)
		{
			return TokenSourceExtensions.AsEnumerable(tokenSourceProvider.GetTokens(text, false))
				.Any(t => ((ICodeToken)t).Type == CodeToken.Comment || ((ICodeToken)t).Type == CodeToken.WhiteSpace);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Docking is laid out from the last added control back to the first. The button panel
		/// takes the bottom first, then the tree on the left and its splitter (Splitter docks left
		/// by default), then the editor panel and its splitter at the bottom, and the designer
		/// fills what remains.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.panelBottom = new System.Windows.Forms.Panel();
			this.btOK = new DevExpress.XtraEditors.SimpleButton();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			this.btExecute = new DevExpress.XtraEditors.SimpleButton();
			this.splitVertical = new System.Windows.Forms.Splitter();
			this.splitHorizontal = new System.Windows.Forms.Splitter();
			this.pnTextEditor = new System.Windows.Forms.Panel();
			this.queryBuilderControl = new Devart.SytaTor.QueryBuilder.QueryBuilderControl(true);
			this.hmQBuilder = new Devart.Shell.Controls.HierarchyControl();
			this.SuspendLayout();
			this.queryBuilderControl.SuspendLayout();
			this.panelBottom.SuspendLayout();
			// 
			// queryBuilderControl
			// 
			this.queryBuilderControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.queryBuilderControl.TabIndex = 1;
			// 
			// hmQBuilder
			// 
			this.hmQBuilder.Dock = System.Windows.Forms.DockStyle.Left;
			this.hmQBuilder.ReadOnly = true;
			this.hmQBuilder.MultipleSelect = true;
			this.hmQBuilder.Width = 192;
			this.hmQBuilder.TabIndex = 0;
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.btOK);
			this.panelBottom.Controls.Add(this.btCancel);
			this.panelBottom.Controls.Add(this.btExecute);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 423);
			this.panelBottom.Name = "pnBottomButtons";
			this.panelBottom.Size = new System.Drawing.Size(692, 43);
			this.panelBottom.TabIndex = 3;
			// 
			// btOK
			// 
			this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOK.Location = new System.Drawing.Point(524, 9);
			this.btOK.Name = "btOK";
			this.btOK.Size = new System.Drawing.Size(75, 24);
			this.btOK.TabIndex = 1;
			this.btOK.Text = "OK";
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(607, 9);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 24);
			this.btCancel.TabIndex = 2;
			this.btCancel.Click += new EventHandler(btCancel_Click);
			this.btCancel.Text = "Cancel";
			// 
			// btExecute
			// 
			this.btExecute.Location = new System.Drawing.Point(8, 9);
			this.btExecute.Name = "btExecute";
			this.btExecute.Size = new System.Drawing.Size(75, 24);
			this.btExecute.TabIndex = 0;
			this.btExecute.Click += new EventHandler(btExecute_Click);
			this.btExecute.Text = "Execute";
			// 
			// splitVertical
			// 
			this.splitVertical.Location = new System.Drawing.Point(192, 0);
			this.splitVertical.Name = "splitVertical";
			this.splitVertical.Size = new System.Drawing.Size(3, 423);
			this.splitVertical.TabIndex = 2;
			this.splitVertical.TabStop = false;
			// 
			// splitHorizontal
			// 
			this.splitHorizontal.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitHorizontal.Location = new System.Drawing.Point(0, 312);
			this.splitHorizontal.Name = "splitHorizontal";
			this.splitHorizontal.Size = new System.Drawing.Size(497, 4);
			this.splitHorizontal.TabIndex = 1;
			this.splitHorizontal.TabStop = false;
			// 
			// pnTextEditor
			// 
			this.pnTextEditor.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnTextEditor.Location = new System.Drawing.Point(0, 316);
			this.pnTextEditor.Name = "pnTextEditor";
			this.pnTextEditor.Size = new System.Drawing.Size(497, 107);
			this.pnTextEditor.TabIndex = 2;
			// 
			// QueryBuilderForm
			// 
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(692, 466);
			this.Controls.Add(this.queryBuilderControl);
			this.Controls.Add(this.splitHorizontal);
			this.Controls.Add(this.pnTextEditor);
			this.Controls.Add(this.splitVertical);
			this.Controls.Add(this.hmQBuilder);
			this.Controls.Add(this.panelBottom);
			this.MaximizeBox = true;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "QueryBuilderForm";
			this.Text = "Query Builder - ";
			this.panelBottom.ResumeLayout(false);
			this.queryBuilderControl.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void Localize()
		{
			btOK.Text = QueryBuilderRes.QueryBuilderForm_btOK_Text;
			btCancel.Text = QueryBuilderRes.QueryBuilderForm_btCancel_Text;
			btExecute.Text = QueryBuilderRes.QueryBuilderForm_btExecute_Text;
			// Overwrites the designer caption. Initialize later appends the connection name to
			// this text.
			Text = QueryBuilderRes.QueryBuilderForm_this_Text;
		}

		#endregion

		#region Events

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UndoManager_Changed(object sender, EventArgs e)
		{
			RepresentText();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void editor_Leave(object sender, EventArgs e)
		{
			// Skips the re-entrant Leave raised while this handler is already parsing.
			if (suppressEventsParsingEditorText) return;

			if (suppressEvents)
			{
				// Leaving the editor by clicking Cancel discards the typed text instead of parsing
				// it.
				if (btCancel == ActiveControl)
					return;

				try
				{
					// Parsing rebuilds the designer model from the typed SQL, which can raise the
					// undo manager's Changed event and so RepresentText.
					suppressEventsParsingEditorText = true;
					ParseText(editor.Text);
				}
				catch (ParsingFailException exc)
				{
					// convert exception to another type to prevent editor focusing
					throw new MessageException(exc.Message, exc);
				}
				finally
				{
					suppressEventsParsingEditorText = false;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void editor_TextChanged(object sender, EventArgs e)
		{
			// Any text change, typed or assigned, marks the query as modified and as needing a
			// parse. Execute stays enabled only while the editor has text.
			textModified = true;
			suppressEvents = true;
			btExecute.Enabled = !editor.IsEmpty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void btExecute_Click(object sender, EventArgs e)
		{
			// Executes the editor text as typed, even when it has not yet been parsed into the
			// designer.
			DoExecute(editor.Text);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IList<System.Data.DataTable> ExecuteCommand(IDataConnectionSupport selection, string query)
		{
			// Collects the tables delivered through the executor's ShowData event.
			ExecuteResult result = new ExecuteResult();

			IAsyncSqlOperation execute = ServiceManager.GetContainer(selection.Provider).Resolve<ISqlExecutor>();
			execute.Sql = query;
			// ParameterCheck and ForciblyShowParameters ask for parameter values before running.
			// OutputLevel None suppresses output-window logging.
			execute.ParameterCheck = true;
			execute.Moniker = this.Name;

			((IPropertyProvider)execute).SetProperty("OutputLevel", OutputLevel.None);
			((IPropertyProvider)execute).SetProperty("ForciblyShowParameters", true);

			execute.ConnectionSupport = selection;
			// A database from the script state is normalized by the provider's name converter
			// before being set. With no database, the executor keeps its own default.
			if(!string.IsNullOrEmpty(queryBuilderControl.RootStatement.Analyzer.ScriptState.Database))
				execute.Database = ServiceManager.GetContainer(queryBuilderControl.ConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>().NormalizeObjectName(queryBuilderControl.RootStatement.Analyzer.ScriptState.Database);
			execute.ShowData += new EventHandler<ShowDataEventArgs>(result.Execute_ShowData);

			((Shell.Common.AsyncOperation.AsyncOperation)execute).Invoke();

			// Returns whatever ShowData stored by the time Invoke returns, or null if the event
			// never fired.
			return result.dataTables;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void btCancel_Click(object sender, EventArgs e)
		{
			// Stops a tree refresh in progress and clears the pending-parse flag, so closing by
			// Cancel does not trigger a parse in editor_Leave.
			if (dataConnectionHierarchy != null)
				dataConnectionHierarchy.StopRefresh();

			suppressEvents = false;
		}

		#endregion

		#region Implementation of ICommandTarget

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Clipboard and undo keys are offered to the designer first.
			switch(keyData)
			{
				case Keys.Insert | Keys.Control:
				case Keys.C | Keys.Control:
					if(queryBuilderControl.CanCopy)
						queryBuilderControl.Copy();
					// Returns true (handled) only if the designer could copy. Otherwise, false
					// lets the key reach the focused control, such as the text editor.
					return queryBuilderControl.CanCopy;
				case Keys.Insert | Keys.Shift:
				case Keys.V | Keys.Control:
					if(queryBuilderControl.CanPaste)
						queryBuilderControl.Paste();
					return queryBuilderControl.CanPaste;
				case Keys.Delete | Keys.Shift:
				case Keys.X | Keys.Control:
					if(queryBuilderControl.CanCut)
						queryBuilderControl.Cut();
					return queryBuilderControl.CanCut;

				case Keys.Z | Keys.Control:
					// Undo and redo use the designer's history, and the key counts as handled only
					// when the call returns 0.
					return queryBuilderControl.UndoManager.UndoTo(null) == 0;

				case Keys.Y | Keys.Control:
				case Keys.Z | Keys.Shift | Keys.Control:
					return queryBuilderControl.UndoManager.RedoTo(null) == 0;
			}
			// Every other key follows the normal form processing.
			return base.ProcessCmdKey (ref msg, keyData);
		}

		public string ShortcutContext
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Returns "TextEditor" or "QueryBuilder" when that control is active, and an empty
				// string for anything else, such as the tree.
				if(ActiveControl == editor)
					return "TextEditor";
				else if(ActiveControl == queryBuilderControl)
					return "QueryBuilder";
				return string.Empty;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			// Routes the command to the target chosen by GetSupportedCommandTargets.
			return ServiceManager.Commands.InvokeCommand(
				command,
				instance,
				GetSupportedCommandTargets());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			// This form takes no handler registration; every call throws
			// InvalidOperationException.
			throw new InvalidOperationException();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			// Uses the same single target as InvokeCommand, so a command's enabled state follows
			// the active control.
			return ServiceManager.Commands.UpdateCommand(
				command,
				instance,
				GetSupportedCommandTargets());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private IList<ICommandTarget> GetSupportedCommandTargets()
		{
			List<ICommandTarget> result = new List<ICommandTarget>();

			// The list holds one target: the editor when it is the active control, otherwise the
			// designer.
			ICommandTarget w1 = ActiveControl == editor ? editor : (ICommandTarget)queryBuilderControl, w2 = w1;
			if (w2 != null) result.Add(w2);

			return result;
		}

		#endregion

		/// <summary>
		/// Holder for the executor's ShowData event. ExecuteCommand reads dataTables from it after
		/// Invoke.
		/// </summary>
		private sealed class ExecuteResult
		{
			public IList<System.Data.DataTable> dataTables;

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal void Execute_ShowData(object sender, ShowDataEventArgs e)
			{
				// Keeps only the most recent set of tables if the event fires more than once.
				dataTables = e.Tables;
			}
		}
	}
}
