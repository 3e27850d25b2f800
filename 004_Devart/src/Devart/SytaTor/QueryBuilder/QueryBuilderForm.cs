/*
 * Hosts a modal dialog where a SQL statement is edited two ways: visually, in the query builder
 * control next to a read-only object tree, and as text in an embedded SQL editor. The result is
 * then written back into the calling code editor. The static entry points build the form, call
 * Initialize with the caller's script state and any existing query, and show it. On OK with the
 * modified flag set, they insert or replace text in the caller's editor. Inside the dialog,
 * undo-manager changes regenerate the text, and leaving the text editor after edits reparses it
 * into the builder; the textDirty, modified and parsing flags coordinate the two directions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Devart.Common;
using Devart.Ole.UndoManager;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.LanguageService;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// Implements ICommandTarget by forwarding commands to whichever of the text editor or builder
    /// control is active, and IShortcutContextProvider by naming that active pane.
    /// </summary>
    internal class QueryBuilderForm : SizeableDialog, ICommandTarget, IShortcutContextProvider
    {
        #region Private Fields
        /// <summary>
        /// Token type codes tested by SemicolonExists; a selection containing either kind gets a
        /// semicolon appended back to the edited text.
        /// </summary>
        private const int EndOfStatementTokenType = 27;
        private const int SemicolonTokenType = 26;

        private Panel pnBottomButtons;
        private SimpleButton btExecute;
        private SimpleButton btCancel;
        private SimpleButton btOK;
        private Splitter splitVertical;
        private Splitter splitHorizontal;
        private Panel pnTextEditor;
        private System.ComponentModel.Container components;
        private IDataConnectionHierarchy hierarchy;
        private Devart.SytaTor.UI.Tree.HierarchyControl hierarchyControl;
        private Devart.SytaTor.QueryBuilder.QueryBuilderControl queryBuilderControl;

        private ICodeEditor textEditor;

        /// <summary>
        /// Set when the embedded editor text changes and cleared after each parse or regeneration;
        /// while set, leaving the editor triggers a reparse.
        /// </summary>
        private bool textDirty;
        /// <summary>
        /// Tells callers whether to write the text back; it is reset at the end of Initialize so
        /// the initial parse and regeneration count as no change.
        /// </summary>
        private bool modified = false;
        /// <summary>
        /// Guards TextEditor_Leave against re-entry while a reparse started by focus loss is
        /// running.
        /// </summary>
        private bool parsing = false;
        /// <summary>
        /// Reported and cleared on the first activation, when the dialog is on screen.
        /// </summary>
        private Exception pendingError = null;
        /// <summary>
        /// Script state from the caller's position; its Database is used when generating statement
        /// text, and it is handed to the builder before parsing.
        /// </summary>
        private ISqlScriptState scriptState;
        private bool firstActivation = true;
        #endregion

        #region Constructors

        public QueryBuilderForm()
        {
            LayoutInfo = LayoutInfo.TaskbarButtonVisible | LayoutInfo.MaximizeEnabled | LayoutInfo.ResizeEnabled;

            InitializeComponent();
            ApplyResources();

            // Every change recorded by the builder's undo manager regenerates the SQL text,
            // keeping the text pane in step with the diagram.
            this.queryBuilderControl.GetUndoManager().Changed += new EventHandler(UndoManager_Changed);

            // The SQL editor is created through the shell's editor service and docked into
            // pnTextEditor; Leave drives reparsing and TextChanged marks the text dirty.
            textEditor = ServiceManager.TextEditors.CreateEditor(TextEditorType.SqlEditor) as ICodeEditor;
            (textEditor as IPropertyProvider).SetProperty("Inplaced", true);
            Control c = textEditor as Control;
            c.Parent = this.pnTextEditor;
            c.Dock = DockStyle.Fill;
            c.Leave += new EventHandler(TextEditor_Leave);
            c.TextChanged += new EventHandler(TextEditor_TextChanged);

            (textEditor as Control).Focus();
        }

        #endregion

        #region protected and public methods and properties

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The editor is detached, disposed and nulled, so a second Dispose call skips this
                // block.
                if (textEditor != null)
                {
                    (textEditor as Control).Leave -= new EventHandler(TextEditor_Leave);
                    (textEditor as IDisposable).Dispose();
                    textEditor = null;
                }

                if (queryBuilderControl != null)
                {
                    queryBuilderControl.GetUndoManager().Changed -= new EventHandler(UndoManager_Changed);
                }

                hierarchy = null;

                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }

            base.Dispose(disposing);
        }

        public bool IsModified()
        {
            return modified;
        }

        public string GetQueryText()
        {
            return textEditor.Text;
        }

        /// <summary>
        /// Chooses the help keyword by focus. In the text editor, the first keyword of its first
        /// sub-context (refreshed first if dirty) wins over the editor's own keywords. The object
        /// tree gives the explorer keyword. Otherwise the builder's highest-priority nested context
        /// is used. An empty string means no match.
        /// </summary>
        protected override string HelpKeyword
        {
            get
            {
                if (((Control)textEditor).ContainsFocus && textEditor.HelpContext != null)
                {
                    if (textEditor.HelpContext.HasSubContexts)
                    {
                        IHelpContext context = textEditor.HelpContext.SubContexts[0];
                        if (context.IsDirty)
                        {
                            // update 'kind of content' help context
                            context.Update();
                        }

                        if (context.Keywords.Count > 0)
                        {
                            return context.Keywords[0].Value;
                        }
                    }

                    if (textEditor.HelpContext.Keywords.Count > 0)
                    {
                        return textEditor.HelpContext.Keywords[0].Value;
                    }
                }
                else if (this.hierarchyControl.ContainsFocus)
                {
                    return DbHelpKeywords.Explorer;
                }
                else
                {
                    if (this.queryBuilderControl.HelpContext != null)
                    {
                        IHelpContext context = FindBestHelpContext(this.queryBuilderControl.HelpContext.SubContexts);
                        if (context != null && context.Keywords.Count > 0)
                        {
                            return context.Keywords[0].Value;
                        }
                    }
                }

                return "";
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            (textEditor as Control).Focus();
        }

        /// <summary>
        /// Only the first activation focuses the editor and shows any pending error, which is then
        /// cleared so it is reported once.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            if (firstActivation)
            {
                firstActivation = false;
                (textEditor as Control).Focus();

                if (pendingError != null)
                {
                    ServiceManager.Messages.ShowError(this, pendingError);
                    pendingError = null;
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // When the form becomes visible with a diagram, drawing is suspended around the base
            // handling and a forced layout; EndUpdate runs in finally even if the layout throws.
            if (this.Visible && this.queryBuilderControl != null && this.queryBuilderControl.GetDiagramView() != null)
            {
                this.queryBuilderControl.GetDiagramView().Diagram.ViewService.DrawService.BeginUpdate();
                try
                {
                    base.OnVisibleChanged(e);
                    this.queryBuilderControl.GetDiagramView().PerformLayout(true);
                }
                finally
                {
                    this.queryBuilderControl.GetDiagramView().Diagram.ViewService.DrawService.EndUpdate();
                }
            }
            else
            {
                base.OnVisibleChanged(e);
            }
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Opens the builder with no starting query, using the script state at the caret. On OK
        /// with changes and non-empty text, the query is inserted at the caret; start and end are
        /// the same point, so nothing is replaced.
        /// </summary>
        public static void InsertQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor)
        {
            using (QueryBuilderForm queryDesignerForm = new QueryBuilderForm())
            {
                queryDesignerForm.Initialize(connectionSupport, ((IDbSource)editor.EditorSource).GetScriptState(editor.CaretPosition, TextAction.PreferPrevious), "");
                if (queryDesignerForm.ShowDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK)
                {
                    if (queryDesignerForm.IsModified())
                    {
                        string queryString = queryDesignerForm.GetQueryText();

                        if (queryString != "")
                        {
                            Point pos = editor.CaretPosition;

                            editor.ReplaceText(pos, pos, queryString);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the text to edit in one of three ways: the whole document for a root-script
        /// design, the statement around the caret when nothing is selected, or the selection. After
        /// OK with changes, the result replaces that range only if it differs from the original
        /// text.
        /// </summary>
        public static void DesignQuery(IDataConnectionSupport connectionSupport, ICodeEditor editor, bool isDbRootScriptDesign)
        {
            ServiceManager.Analytics.TrackFeature("QueryBuilderDialogWindow");

            using (QueryBuilderForm queryDesignerForm = new QueryBuilderForm())
            {
                Devart.Shell.TextSpan selectionRange = null;
                string queryText = null;

                var sqlEditorSource = (IDbSource)editor.EditorSource;
                bool withSemicolon = false;

                if (isDbRootScriptDesign)
                {
                    queryText = editor.Text;
                    selectionRange = new Devart.Shell.TextSpan(0, 0, editor.GetLineLength(editor.LinesCount - 1), editor.LinesCount - 1);
                }
                else if (editor.Selection.IsEmpty)
                {
                    // A null context leaves both range and text null, which the fallbacks below
                    // turn into an empty query at the caret.
                    var currentScriptContext = sqlEditorSource.TryGetScriptContext(editor.CaretPosition, TextAction.PreferPrevious);
                    if (currentScriptContext != null)
                    {
                        selectionRange = currentScriptContext.TextSpan;
                        queryText = sqlEditorSource.GetText(currentScriptContext, false);
                    }
                }
                else
                {
                    queryText = editor.SelectedText;
                    selectionRange = new Devart.Shell.TextSpan(editor.Selection.Left, editor.Selection.Top, editor.Selection.Right, editor.Selection.Bottom);

                    // Only an explicit selection is checked, so the replacement keeps a
                    // terminating semicolon the user selected.
                    var tokenSources = ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ITokenSourceProvider>();
                    withSemicolon = SemicolonExists(tokenSources, queryText);
                }

                // Normalizes null to empty so Initialize and the later comparison with the result
                // always get a string.
                if (string.IsNullOrEmpty(queryText))
                {
                    queryText = string.Empty;
                }

                if (selectionRange == null)
                {
                    // With no statement context under the caret, the range is empty at the caret,
                    // so the designed query is inserted there.
                    selectionRange = new Devart.Shell.TextSpan(editor.CaretPosition, editor.CaretPosition);
                }

                // Initialize must succeed before the dialog is shown; if it returns false, nothing
                // is shown or written.
                if (queryDesignerForm.Initialize(connectionSupport, sqlEditorSource.GetScriptState(editor.CaretPosition, TextAction.PreferPrevious), queryText) 
                    && queryDesignerForm.ShowDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK)
                {
                    if (queryDesignerForm.IsModified())
                    {
                        string resText = queryDesignerForm.GetQueryText();

                        // Example: for the selection "SELECT a FROM t;", withSemicolon is set; a
                        // result of "SELECT a FROM t" becomes "SELECT a FROM t;", equals the
                        // original, and no edit is made.
                        if (withSemicolon)
                            resText += ";";

                        if (resText != queryText)
                        {
                            // The rectangle's Location is the start point and its Right and Bottom
                            // are the end column and line, matching the span built from the
                            // selection.
                            Rectangle selRange = selectionRange.ToRect();
                            Point end = new Point(selRange.Right, selRange.Bottom);

                            editor.ReplaceText(selRange.Location, end, resText);
                        }
                    }
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Must run before the dialog is shown. It stores the script state, binds the connection,
        /// and parses the query into the builder, then regenerates the text and attaches the object
        /// hierarchy. Last, it gives the text editor a fresh source whose state copies the caller's
        /// quoting mode and database. Returns false only if ParseQuery does.
        /// </summary>
        internal bool Initialize(IDataConnectionSupport c, ISqlScriptState e, string query)
        {
            this.scriptState = e;

            this.queryBuilderControl.ConnectionSupport = c;
            var languageService = this.queryBuilderControl.LanguageService;


            if (!this.ParseQuery(query))
            {
                return false;
            }

            // Replaces the text editor's content with the builder's own rendering of the parsed
            // query.
            UpdateQueryText();

            // The hierarchy is resolved by name from the provider's container, with the connection
            // and the builder's hierarchy context as arguments.
            hierarchy = ServiceManager.GetContainer(c.Provider).Resolve<IDataConnectionHierarchy>("SelectListObjectsHierarchy",
                    new object[] { c, this.queryBuilderControl.GetHierarchyContext() });

            hierarchyControl.AddHierarchy(hierarchy);

            textEditor.EditorSource = languageService.CreateSource();
            var insertedEditorState = ((IDbSource)textEditor.EditorSource).GetScriptState(Point.Empty, Devart.SytaTor.TextAction.PreferPrevious);
            insertedEditorState.AnsiQuotes = e.AnsiQuotes;
            insertedEditorState.Database = e.Database;

            // Overrides the enabling done by UpdateQueryText: Execute starts disabled when the
            // dialog opened without a query.
            btExecute.Enabled = !string.IsNullOrEmpty(query);
            modified = false;
            // The title from ApplyResources gets the connection's display name appended.
            Text = Text + ConnectionNameUtils.GetDisplayName(c);

            return true;
        }

        /// <summary>
        /// Parses only when a connection is bound, under the wait indicator, and hands the builder
        /// the script state first. textDirty is cleared even if ParseText throws, so text that
        /// failed to parse is not reparsed on the next focus loss unless edited again. Returns true
        /// whenever it does not throw.
        /// </summary>
        private bool ParseQuery(string query)
        {
            if (this.queryBuilderControl.ConnectionSupport != null)
            {
                ServiceManager.Wait.Start();
                try
                {
                    this.queryBuilderControl.ScriptState = this.scriptState;
                    this.queryBuilderControl.ParseText(query);
                }
                finally
                {
                    textDirty = false;
                    ServiceManager.Wait.Stop();
                }
            }

            return true;
        }

        /// <summary>
        /// Depth-first search for the highest-priority context. Each context is compared with the
        /// best so far, then with the best of its own sub-contexts. The scan stops once the best
        /// reaches IdealMatch, and ties keep the earlier context. Returns null for an empty list.
        /// </summary>
        private static IHelpContext FindBestHelpContext(IList<IHelpContext> contexts)
        {
            IHelpContext helpContext = null;
            IHelpContext helpContext2 = null;

            if (contexts.Count > 0)
            {
                for (int i = 0; i < contexts.Count; i++)
                {
                    if (helpContext == null || contexts[i].Priority > helpContext.Priority)
                    {
                        helpContext = contexts[i];
                    }

                    if (contexts[i].HasSubContexts)
                    {
                        helpContext2 = FindBestHelpContext(contexts[i].SubContexts);
                        if (helpContext2 != null && helpContext2.Priority > helpContext.Priority)
                        {
                            helpContext = helpContext2;
                        }
                    }

                    if (helpContext.Priority == HelpContextPriority.IdealMatch)
                    {
                        break;
                    }
                }
            }
            return helpContext;
        }

        /// <summary>
        /// Regenerates the text from the builder model for the current database and folds the
        /// builder's Modified flag into modified. textDirty is cleared afterwards, so the next
        /// focus loss does not reparse text the builder just produced.
        /// </summary>
        private void UpdateQueryText()
        {
            modified |= this.queryBuilderControl.Modified;
            textEditor.Text = this.queryBuilderControl.GetStatementText(this.scriptState.Database);

            textDirty = false;
            btExecute.Enabled = true;
        }

        /// <summary>
        /// Rejects an empty editor with a message exception and runs the SQL on the model's
        /// connection. When the first returned table has columns, all tables go to a read-only
        /// results dialog; otherwise success is reported.
        /// </summary>
        private void ExecuteQuery(string query)
        {
            if (textEditor.Text == String.Empty)
            {
                throw new MessageException(QueryBuilderSR.NothingToExecute);
            }

            IList<DataTable> collection = null;
            IDataConnectionSupport connectionSupport;

            connectionSupport = this.queryBuilderControl.GetQueryModel().ConnectionSupport;

            try
            {
                collection = ExecuteSql(connectionSupport, query);
                if (collection != null && collection[0].Columns.Count > 0)
                {
                    Devart.SytaTor.QueryBuilder.QueryResultsForm queryResultsForm = new Devart.SytaTor.QueryBuilder.QueryResultsForm();
                    queryResultsForm.DataView.ReadOnly = true;
                    queryResultsForm.DataTables = collection;
                    // Nulling the local hands the tables to the results form, so the finally block
                    // does not dispose them; it disposes them only when they were not shown.
                    collection = null;

                    queryResultsForm.ShowDialog(this);
                    queryResultsForm.Dispose();

                    // After results are viewed, Enter confirms the dialog through OK.
                    this.AcceptButton = this.btOK;
                }
                else
                {
                    ServiceManager.Messages.ShowInformation(this, QueryBuilderSR.StatementExecutedSuccessfully);
                }
            }
            finally
            {
                if (collection != null)
                {
                    foreach (DataTable table in collection)
                    {
                        table.Dispose();
                    }

                    collection = null;
                }
            }
        }

        /// <summary>
        /// Tokenizes the text with the provider's lexer and reports whether any token has either
        /// statement-ending type.
        /// </summary>
        private static bool SemicolonExists(ITokenSourceProvider tokenSources, string queryText)
        {
            return tokenSources.GetTokens(queryText).AsEnumerable().Any(t => t.Type == EndOfStatementTokenType || t.Type == SemicolonTokenType);
        }

        /// <summary>
        /// The tree is docked left beside a splitter, the text pane sits at the bottom below a
        /// horizontal splitter, the buttons run along the bottom edge, and the builder fills the
        /// rest. The fill control is added first because docking is laid out from the last added
        /// control backwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnBottomButtons = new System.Windows.Forms.Panel();
            this.btOK = new DevExpress.XtraEditors.SimpleButton();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btExecute = new DevExpress.XtraEditors.SimpleButton();
            this.splitVertical = new System.Windows.Forms.Splitter();
            this.splitHorizontal = new System.Windows.Forms.Splitter();
            this.pnTextEditor = new System.Windows.Forms.Panel();
            this.queryBuilderControl = new Devart.SytaTor.QueryBuilder.QueryBuilderControl(null);
            this.hierarchyControl = new Devart.SytaTor.UI.Tree.HierarchyControl();
            this.SuspendLayout();
            this.queryBuilderControl.SuspendLayout();
            this.pnBottomButtons.SuspendLayout();
            // 
            // queryBuilderControl1
            // 
            this.queryBuilderControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.queryBuilderControl.TabIndex = 1;
            // 
            // hierarchy
            // 
            this.hierarchyControl.Dock = System.Windows.Forms.DockStyle.Left;
            this.hierarchyControl.ReadOnly = true;
            this.hierarchyControl.MultipleSelect = true;
            this.hierarchyControl.Width = 192;
            this.hierarchyControl.TabIndex = 0;
            //
            // pnBottomButtons
            //
            this.pnBottomButtons.Controls.Add(this.btOK);
            this.pnBottomButtons.Controls.Add(this.btCancel);
            this.pnBottomButtons.Controls.Add(this.btExecute);
            this.pnBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnBottomButtons.Location = new System.Drawing.Point(0, 423);
            this.pnBottomButtons.Name = "pnBottomButtons";
            this.pnBottomButtons.Size = new System.Drawing.Size(692, 43);
            this.pnBottomButtons.TabIndex = 3;
            // 
            // btOK
            // 
            this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(524, 9);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 24);
            this.btOK.TabIndex = 1;
            this.btOK.Text = "OK";
            // 
            // btCancel
            // 
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(607, 9);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 24);
            this.btCancel.TabIndex = 2;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new EventHandler(btCancel_Click);
            // 
            // btExecute
            // 
            this.btExecute.Location = new System.Drawing.Point(8, 9);
            this.btExecute.Name = "btExecute";
            this.btExecute.Size = new System.Drawing.Size(75, 24);
            this.btExecute.TabIndex = 0;
            this.btExecute.Text = "Execute";
            this.btExecute.Click += new EventHandler(btExecute_Click);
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(692, 466);
            this.Controls.Add(this.queryBuilderControl);
            this.Controls.Add(this.splitHorizontal);
            this.Controls.Add(this.pnTextEditor);
            this.Controls.Add(this.splitVertical);
            this.Controls.Add(this.hierarchyControl);
            this.Controls.Add(this.pnBottomButtons);
            this.MaximizeBox = true;
            this.MinimumSize = new System.Drawing.Size(400, 300);
            this.Name = "QueryBuilderForm";
            this.Text = "Query Builder - ";
            this.pnBottomButtons.ResumeLayout(false);
            this.queryBuilderControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Replaces the designer captions with resource strings; the title set here is the prefix
        /// Initialize appends the connection name to.
        /// </summary>
        private void ApplyResources()
        {
            this.btOK.Text = QueryBuilderRes.QueryBuilderForm_btOK_Text;
            this.btCancel.Text = QueryBuilderRes.QueryBuilderForm_btCancel_Text;
            this.btExecute.Text = QueryBuilderRes.QueryBuilderForm_btExecute_Text;
            this.Text = QueryBuilderRes.QueryBuilderForm_this_Text;
        }
        #endregion

        #region events methods
        private void UndoManager_Changed(object sender, EventArgs e)
        {
            UpdateQueryText();
        }

        /// <summary>
        /// Reparses edited text into the builder when focus leaves the editor. It skips this while
        /// already parsing, when nothing changed, or when focus moved to Cancel, so cancelling does
        /// not report parse errors. Parser failures are rethrown as message exceptions for display.
        /// </summary>
        private void TextEditor_Leave(object sender, EventArgs e)
        {
            if (parsing || !textDirty || btCancel == ActiveControl)
            {
                return;
            }
            try
            {
                parsing = true;
                ParseQuery(textEditor.Text);
            }
            catch (Devart.Shell.LanguageService.ParsingFailException ex2)
            {
                throw new Devart.Shell.MessageException(ex2.Message, ex2);
            }
            finally
            {
                parsing = false;
            }
        }

        /// <summary>
        /// Any edit marks the form modified and the text dirty, and Execute is enabled only while
        /// the editor holds text.
        /// </summary>
        private void TextEditor_TextChanged(object sender, EventArgs e)
        {
            modified = true;
            textDirty = true;
            btExecute.Enabled = !textEditor.IsEmpty;
        }

        private void btExecute_Click(object sender, EventArgs e)
        {
            this.ExecuteQuery(textEditor.Text);
        }
        #endregion

        /// <summary>
        /// Resolves the provider's SQL executor, sets the query, parameter checking, moniker,
        /// output properties and connection, then invokes it. Result tables arrive through the
        /// ShowData handler, which the local function captures into tablesCollection; if the event
        /// is not raised before Invoke returns, null is returned.
        /// </summary>
        private IList<DataTable> ExecuteSql(IDataConnectionSupport connectionSupport, string query)
        {
            IList<DataTable> tablesCollection = null;
            void tablesFetched(object sender, ShowDataEventArgs e)
            {
                tablesCollection = e.Tables;
            }

            var container = ServiceManager.GetContainer(connectionSupport.Provider);
            var sqlExecutor = container.Resolve<ISqlExecutor>();

            sqlExecutor.Sql = query;
            sqlExecutor.ParameterCheck = true;
            sqlExecutor.Moniker = Name;
            ((IPropertyProvider)sqlExecutor).SetProperty("OutputLevel", OutputLevel.None);
            ((IPropertyProvider)sqlExecutor).SetProperty("ForciblyShowParameters", true);
            sqlExecutor.ConnectionSupport = connectionSupport;

            // The database comes from the builder's parsed state, normalized by the provider's
            // name converter; when none was parsed, the executor's Database is left unset.
            var parsedState = this.queryBuilderControl.GetQueryModel().Analyzer.ScriptState;
            if (!string.IsNullOrEmpty(parsedState.Database))
            {
                sqlExecutor.Database = ServiceManager.GetContainer(this.queryBuilderControl.ConnectionSupport.Provider)
                                                     .Resolve<ISchemaObjectNameConverter>()
                                                     .NormalizeObjectName(parsedState.Database);
            }

            sqlExecutor.ShowData += tablesFetched;
            ((Devart.Shell.Common.AsyncOperation.AsyncOperation)sqlExecutor).Invoke();

            return tablesCollection;
        }

        /// <summary>
        /// Stops any hierarchy refresh in progress and clears textDirty, so no reparse runs as the
        /// dialog closes.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            if (hierarchy != null)
            {
                hierarchy.StopRefresh();
            }
            textDirty = false;
        }

        /// <summary>
        /// Routes clipboard and undo keys to the builder control ahead of normal key handling. A
        /// clipboard key counts as handled only when the builder can perform that action, while
        /// undo and redo keys are always consumed.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Control | Keys.Insert:
                case Keys.Control | Keys.C:
                    if (this.queryBuilderControl.CanCopy)
                    {
                        this.queryBuilderControl.Copy();
                    }
                    return this.queryBuilderControl.CanCopy;
                case Keys.Shift | Keys.Insert:
                case Keys.Control | Keys.V:
                    if (this.queryBuilderControl.CanPaste)
                    {
                        this.queryBuilderControl.Paste();
                    }
                    return this.queryBuilderControl.CanPaste;
                case Keys.Shift | Keys.Delete:
                case Keys.Control | Keys.X:
                    if (this.queryBuilderControl.CanCut)
                    {
                        this.queryBuilderControl.Cut();
                    }
                    return this.queryBuilderControl.CanCut;
                case Keys.Control | Keys.Z:
                    this.queryBuilderControl.GetUndoManager().UndoTo(null);
                    return true;
                case Keys.Control | Keys.Y:
                case Keys.Control | Keys.Shift | Keys.Z:
                    this.queryBuilderControl.GetUndoManager().RedoTo(null);
                    return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Names the active pane for shortcut lookup; any other focused control gives an empty
        /// context.
        /// </summary>
        public string ShortcutContext
        {
            get
            { 
                if (this.ActiveControl == this.textEditor)
                {
                    return "TextEditor";
                }

                if (this.ActiveControl == this.queryBuilderControl)
                {
                    return "QueryBuilder";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Commands are sent through the shell command service to the single target chosen by
        /// GetCommandTargets.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object argument)
        {
            return ServiceManager.Commands.InvokeCommand(command, argument, this.GetCommandTargets());
        }

        /// <summary>
        /// This form does not accept handler registration and throws on any attempt.
        /// </summary>
        void ICommandTarget.RegisterCommandHandlers(string commandGroup, string commandName, CommandHandler handler, CommandHandler commandPredicate)
        {
            throw new InvalidOperationException();
        }

        public CommandStatus UpdateCommand(ICommand command, object argument)
        {
            return ServiceManager.Commands.UpdateCommand(command, argument, this.GetCommandTargets());
        }

        /// <summary>
        /// Returns one target: the text editor when it is active, otherwise the builder control,
        /// even when focus is in the tree or on a button.
        /// </summary>
        private IList<ICommandTarget> GetCommandTargets()
        {
            var source = new List<ICommandTarget>();

            ICommandTarget target;

            if (this.ActiveControl == this.textEditor)
            {
                target = this.textEditor;
            }
            else
            {
                target = this.queryBuilderControl;
            }

            if (target != null)
            {
                source.Add(target);
            }

            return source;
        }
    }
}
