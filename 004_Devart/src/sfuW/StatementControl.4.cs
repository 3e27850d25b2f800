/*
 * Holds the core state and behaviour of the statement control. It exposes the statement, the
 * builder and the diagram controller, keeps the target table label and diagram layout in step with
 * the statement, and forwards clipboard and command requests. Layout round-trips as TableCacheItem
 * lists: GetDiagramInfo captures positions, sizes, collapse state and Z-order. A list assigned to
 * InitDiagramInfo, and a bookmark assigned through Bookmark, are each applied once on the next
 * OnStatementChanged and then cleared.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Resources;
using Devart.Shell.Core.Interfaces.Services.Command;

using Devart.Diagram;

using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.Utils;
using System.Drawing;
using System.Collections;
using DevExpress.XtraEditors;
using DevExpress.Utils;

namespace sfuW
{
    /// <summary>
    /// Contains a diagram and a tabbed statement editor. SQL area for a single SELECT, INSERT, UPDATE or DELETE query 
    /// </summary>
    partial class StatementControl
    {
        /// <summary>
        /// Gets the diagram controller.
        /// </summary>
        public QueryDiagramController Controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// Gets the query builder parent control.
        /// </summary>
        public Devart.SytaTor.QueryBuilder.QueryBuilderControl QueryBuilder
        {
            get { return _parentControl; }
        }

        /// <summary>
        /// Gets or sets the StatementBase corresponding to this instance.
        /// </summary>
        public Devart.SytaTor.LanguageService.StatementExpressions.StatementBase Statement
        {
            get { return _statement; }
            // Assigning the same instance is a no-op. Otherwise only the previous statement's
            // Changed handler is detached before the field is replaced.
            internal set
            {
                if (object.ReferenceEquals(_statement, value))
                    return;

                if (_statement != null)
                    _statement.Changed -= new EventHandler<StatementChangedEventArgs>(_statement_Changed);

                _statement = value;
            }
        }

        /// <summary>
        /// This is null when the statement is not a SelectStatement, so callers that handle DML
        /// statements must check it.
        /// </summary>
        private Devart.SytaTor.LanguageService.StatementExpressions.SelectStatement QueryStatement
        {
            get { return _statement as Devart.SytaTor.LanguageService.StatementExpressions.SelectStatement; }
        }

        public Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType ClauseType
        {
            get { return _clauseType; }
        }

        /// <summary>
        /// Gets or sets diagram information used for the initial query diagram layout.
        /// </summary>
        internal IList<Devart.SytaTor.QueryBuilder.TableCacheItem> InitDiagramInfo
        {
            get { return _initDiagramInfo; }
            set { _initDiagramInfo = value; }
        }

        /// <summary>
        /// Gets diagram information the current query diagram layout.
        /// </summary>
        internal IList<Devart.SytaTor.QueryBuilder.TableCacheItem> DiagramInfo
        {
            get { return GetDiagramInfo(); }
        }

        /// <summary>
        /// Gets the current diagram scroll position or sets the position to restore after the statement changes.
        /// </summary>
        internal Devart.Diagram.ViewBookmark Bookmark
        {
            // The getter returns the live scroll position. The setter stores a pending bookmark
            // instead, which OnStatementChanged scrolls to once and then resets to Empty.
            get { return this.Controller.ScrollPosition; }
            set { _actionBookmark = value; }
        }

        internal string Title
        {
            // Picks a display name in a fixed order: root query, new subquery, FROM item alias,
            // non-empty select item alias, unnamed query. For example, a subquery whose parent is
            // a FROM item aliased t1 gets the title t1.
            get
            {
                string res;
                if (object.ReferenceEquals(_statement, _parentControl.RootStatement))
                {
                    res = DbStringsRes.RootQuery;
                }
                else if (_statement == null || _statement.ParentExpression == null)
                {
                    res = DbStringsRes.NewSubQuery;
                }
                else if (_statement.Parent is FromListItem)
                {
                    res = ((FromListItem)_statement.Parent).Alias;
                }
                else if ((_statement.Parent is SelectListItem) && ((SelectListItem)_statement.Parent).Alias != null && ((SelectListItem)_statement.Parent).Alias.Length > 0)
                {
                    res = ((SelectListItem)_statement.Parent).Alias;
                }
                else
                {
                    res = DbStringsRes.UnnamedQuery;
                }

                return res;
            }
        }

        public event System.EventHandler<StatementChangedEventArgs> RemovedFromStatement;

        /// <summary>
        /// Forces a nested statement to apply its changes.
        /// </summary>
        /// <returns>true is successful, otherwise false.</returns>
        public bool ApplyChanges()
        {
            // Any open diagram editors are cancelled first, then the result comes from the tabbed
            // editor alone.
            _diagram.ControllerService.InteractionService.EditorsService.CancelEditors();
            return _tabbedEditor.ApplyChanges();
        }

        /// <summary>
        /// Checks that the statement already contains an object by the name specified in the 'tableExp'.
        /// </summary>
        /// <param name="tableExp">TableExpression to check.</param>
        /// <returns>true if found, otherwise false.</returns>
        public bool FindInStatements(Devart.SytaTor.LanguageService.StatementExpressions.Expression tableExp)
        {
            // An expression belonging to the statement that directly contains this one counts as
            // found without any highlighting.
            if (!object.ReferenceEquals(tableExp.Statement, this.Statement) && this.Statement.ParentExpression != null && object.ReferenceEquals(tableExp.Statement, this.Statement.ParentExpression.Statement))
                return true;

            if (tableExp.Statement == null)
                return false;

            // FROM items and the target table are highlighted in the diagram. Every other clause
            // is left to the tabbed editor to search.
            if (tableExp.SelectClauseType == SelectClauseType.FromList)
            {
                FromListItem item = tableExp as FromListItem;
                this.Controller.HighlightFromItem(item != null ? item.GetIdentifier(IdentifierOptions.Full) : null);
                return true;
            }

            if (tableExp.SelectClauseType == SelectClauseType.TargetTable)
            {
                this.Controller.HighlightFromItem(((ITableSourceInfo)tableExp).Identifier);
                return true;
            }

            return _tabbedEditor.FindInStatements(tableExp);
        }

        internal void OnStatementChanged(object sender, StatementChangedEventArgs e)
        {
            // RemovedFromStatement is raised before the label and diagram are refreshed.
            if (RemovedFromStatement != null)
                RemovedFromStatement(sender, e);

            try
            {
                UpdateTargetTable();

                // Applies a layout assigned through InitDiagramInfo; SetDiagramState then clears
                // it so it runs only once.
                if (_initDiagramInfo != null)
                {
                    SetDiagramState();
                }

                if (!_actionBookmark.IsEmpty)
                    this.Controller.ScrollToBookmark(_actionBookmark);

                _actionBookmark = ViewBookmark.Empty;
            }
            catch (Exception ex)
            {
                // ArgumentException and OverflowException from the refresh are swallowed; anything
                // else is rethrown. If one is swallowed before the reset below, the bookmark stays
                // pending.
                if (!(ex is ArgumentException) && !(ex is OverflowException))
                    throw;
            }
        }

        /// <summary>
        /// Opens the statement that contains this one.
        /// </summary>
        internal void GoToParentStatement()
        {
            // Moves up one level. When the containing statement itself sits inside an
            // InsertStatement, that insert is skipped and the statement holding it is loaded.
            if (_statement.ParentExpression != null)
            {
                Devart.SytaTor.LanguageService.StatementExpressions.StatementBase parentStatement = _statement.ParentExpression.Statement;
                if (parentStatement.ParentExpression != null && parentStatement.ParentExpression is InsertStatement)
                {
                    parentStatement = parentStatement.ParentExpression.Statement;
                }

                _parentControl.LoadStatement(parentStatement, true);
                return;
            }

            // A detached subquery has no parent expression, so it goes back to the select it was
            // opened from. The root statement loads nothing.
            if (_parentSelectStatement != null)
            {
                _parentControl.LoadStatement(_parentSelectStatement, true);
            }
        }

        /// <summary>
        /// Chooses the label text and image from the statement type, with SELECT as the default.
        /// Only templates containing a {0} placeholder receive a table name. For example, an UPDATE
        /// with target DbObject Orders shows UPDATE &lt;href&gt;'Orders'&lt;/href&gt;, and with no
        /// target object it shows '...' instead.
        /// </summary>
        private void UpdateTargetTable()
        {
            string templ = "SELECT";
            int imageIndex = 1903;
            switch (Statement.StatementType)
            {
                case DesignStatementType.InsertAnalysis:
                    templ = "INSERT INTO <href>{0}</href>";
                    imageIndex = 1904;
                    break;
                case DesignStatementType.InsertExpression:
                    templ = "INSERT INTO <href>{0}</href>";
                    imageIndex = 1907;
                    break;
                case DesignStatementType.UpdateExpression:
                    templ = "UPDATE <href>{0}</href>";
                    imageIndex = 1905;
                    break;
                case DesignStatementType.DeleteExpression:
                    templ = "DELETE FROM <href>{0}</href>";
                    imageIndex = 1906;
                    break;
                default:
                    break;

            }

            _lbTargetTable.Appearance.ImageIndex = ServiceManager.Images.GetImageIndex(imageIndex);
            string tableName = null;

            if (templ.IndexOf('{') > -1)
            {
                tableName = this.Statement[SelectClauseType.TargetTable] != null && ((TableExpression)this.Statement[SelectClauseType.TargetTable]).DbObject != null ?
                    string.Format(CultureInfo.CurrentCulture, "'{0}'", ((TableExpression)this.Statement[SelectClauseType.TargetTable]).DbObject.Name) : "'...'";
                templ = string.Format(CultureInfo.CurrentCulture, templ, tableName);
            }

            _lbTargetTable.Text = templ;
        }

        private void QueryBuilder_HelpContextCreated(object sender, EventArgs e)
        {
            // A fresh help context is created each time the builder raises the event. Its starting
            // priority depends on whether the diagram panel holds focus when it is created.
            helpContext = ServiceManager.Help.CreateEmptyHelpContext();
            helpContext.Keywords.Add(new HelpKeyword(DbHelpKeywords.QueryDiagram));
            helpContext.Priority = (_splitPanel.ContainsFocus) ? HelpContextPriority.Highest : HelpContextPriority.Normal;
            this._parentControl.HelpContext.SubContexts.Add(helpContext);
        }

        private void QueryBuilder_DocumentAssigned(object sender, EventArgs e)
        {
            // The IDocument service is always removed first, so the diagram never keeps a document
            // the builder no longer has.
            _diagram.RemoveService(typeof(IDocument));
            if (_parentControl.Document != null)
            {
                _diagram.AddService(typeof(IDocument), _parentControl.Document);
            }
        }

        private void InitializeDiagram()
        {
            // The Document service is added before the controller exists. The label is placed
            // inside the diagram control and brought to front so it floats over the diagram.
            _diagram = new Devart.Diagram.Diagram("DevartQueryBuilder1.0");
            if (_parentControl.Document != null)
            {
                _diagram.AddService(typeof(IDocument), _parentControl.Document);
            }
            _diagram.ControllerFactoryRegistry = QueryDiagramController.NewControllerFactoryRegistry();
            _diagram.ViewService.DrawService.DiagramControl.Controls.Add(_lbTargetTable);
            _lbTargetTable.BringToFront();

            // The controller must be created before InitializeDiagramColors, which calls
            // Controller.UpdateDiagramColors.
            _controller = new QueryDiagramController();
            _controller.Initialize(this, _diagram);

            _diagram.ViewService.DrawService.DiagramControl.SetScrollBars(new HorizontalDiagramScrollBar(), new VerticalDiagramScrollBar());
            _diagram.ViewService.DrawService.DiagramControl.Dock = System.Windows.Forms.DockStyle.Fill;
            // The diagram control is docked into the upper split panel.
            _diagram.ViewService.DrawService.DiagramControl.Parent = _splitPanel;

            InitializeDiagramColors();
        }

        private void InitializeDiagramColors()
        {
            IVisualStyleService theme = (IVisualStyleService)ServiceManager.VisualStyle;
            _lbTargetTable.BackColor = theme.GetColor(SkinColors.Control);
            _lbTargetTable.ForeColor = theme.GetColor(SkinColors.WindowText);

            this.Controller.UpdateDiagramColors();
        }

        private void SetDiagramState()
        {
            // These early returns leave _initDiagramInfo as it is. Only a run that reaches the end
            // clears it, even when no table models exist yet.
            if (_statement == null)
                return;

            if (_initDiagramInfo == null)
                return;

            if (_initDiagramInfo.Count < 1)
                return;

            List<Devart.SytaTor.QueryBuilder.SimpleTableModel> tableModels = this.Controller.GetTableModels();
            if (tableModels != null && tableModels.Count > 0)
            {
                foreach (Devart.SytaTor.QueryBuilder.TableCacheItem cacheItem in _initDiagramInfo)
                {
                    // Cache entries are matched to models by identifier. Entries without a
                    // matching model are skipped.
                    Devart.SytaTor.QueryBuilder.SimpleTableModel tblModel = FindModelByIdentifier(tableModels, cacheItem.Name);
                    if (tblModel != null)
                    {
                        tblModel.Location = new PointD(cacheItem.Location, MeasurementUnits.PixelUnit);

                        SizeD desSize = new SizeD(cacheItem.Size, MeasurementUnits.PixelUnit);

                        // The cached size is clamped to the model's maximum. For example, cached
                        // 400x300 with a maximum of 250x500 becomes 250x300.
                        if (desSize.Width > tblModel.MaxSize.Width)
                            desSize.Width = tblModel.MaxSize.Width;

                        if (desSize.Height > tblModel.MaxSize.Height)
                            desSize.Height = tblModel.MaxSize.Height;

                        tblModel.Size = desSize;

                        tblModel.IsCollapsed = cacheItem.Collapsed;

                        // The Z-order comes from the entry's position in the cache list. Because
                        // GetDiagramInfo sorts by Index before saving, the saved order is
                        // restored.
                        tblModel.Index = _initDiagramInfo.IndexOf(cacheItem);
                    }
                }
            }

            _initDiagramInfo = null;
        }

        private IList<Devart.SytaTor.QueryBuilder.TableCacheItem> GetDiagramInfo()
        {
            // Returns null rather than an empty list when there is no statement or no table
            // models.
            if (_statement == null)
                return null;

            List<Devart.SytaTor.QueryBuilder.TableCacheItem> res = new List<Devart.SytaTor.QueryBuilder.TableCacheItem>();

            List<Devart.SytaTor.QueryBuilder.SimpleTableModel> tableModels = this.Controller.GetTableModels();
            if (tableModels != null && tableModels.Count > 0)
            {
                // Sorts the model list from GetTableModels in place by Index, so items are saved
                // back to front. All coordinates are converted to pixels.
                tableModels.Sort(new Comparison<Devart.SytaTor.QueryBuilder.SimpleTableModel>(CompareTableModels));

                foreach (Devart.SytaTor.QueryBuilder.SimpleTableModel model in tableModels)
                {
                    res.Add(
                            new Devart.SytaTor.QueryBuilder.TableCacheItem(
                                model.Identifier,
                                model.Location.ToPointF(MeasurementUnits.PixelUnit).X, model.Location.ToPointF(MeasurementUnits.PixelUnit).Y,
                                model.Size.ToSizeF(MeasurementUnits.PixelUnit).Width, model.Size.ToSizeF(MeasurementUnits.PixelUnit).Height,
                                model.IsCollapsed)
                            );
                }

                return res;
            }

            return null;
        }

        private static Devart.SytaTor.QueryBuilder.SimpleTableModel FindModelByIdentifier(List<Devart.SytaTor.QueryBuilder.SimpleTableModel> models, string identifier)
        {
            // Returns the first model whose identifier equals the given one by ordinal string
            // comparison, or null if none matches.
            for (int i = 0; i < models.Count; i++)
            {
                if (models[i].Identifier == identifier)
                    return models[i];
            }

            return null;
        }

        /// <summary>
        /// Compares two models on their Z-order.
        /// </summary>
        /// <returns>The Z-order difference.</returns>
        private int CompareTableModels(Devart.SytaTor.QueryBuilder.SimpleTableModel x, Devart.SytaTor.QueryBuilder.SimpleTableModel y)
        {
            // This gives ascending Index order; for example, indexes 3 and 1 give 2, so the model
            // with index 1 sorts first.
            return x.Index - y.Index;
        }

        #region IClipboardUser Members

        public bool CanCopy
        {
            get
            {
                // Each clipboard check also requires focus inside the diagram control with no
                // active child control in it.
                return this.Controller.CanCopy() && _diagram.ViewService.DrawService.DiagramControl.ContainsFocus
                    && _diagram.ViewService.DrawService.DiagramControl.ActiveControl == null;
            }
        }

        public bool CanCut
        {
            get
            {
                return this.Controller.CanCut() && _diagram.ViewService.DrawService.DiagramControl.ContainsFocus 
                    && _diagram.ViewService.DrawService.DiagramControl.ActiveControl == null;
            }
        }

        public bool CanPaste
        {
            get
            {
                return this.Controller.CanPaste() && _diagram.ViewService.DrawService.DiagramControl.ContainsFocus 
                    && _diagram.ViewService.DrawService.DiagramControl.ActiveControl == null;
            }
        }

        public void Copy()
        {
            this.Controller.Copy();
        }

        public void Cut()
        {
            this.Controller.Cut();
        }

        public void Paste()
        {
            // Pasted items are positioned at Point.Empty.
            this.Controller.Paste(System.Drawing.Point.Empty);
        }

        #endregion

        #region ICommandHandlerRegistrator Members

        public void RegisterCommandHandlers(string commandId, string commandGroupId, CommandHandler invokeHandler, CommandHandler updateHandler)
        {
            InitializeCommandTarget();
            _commandTargetHelper.RegisterCommandHandlers(commandId, commandGroupId, invokeHandler, updateHandler);
        }

        public void RegisterCommandHandler(string commandId, string commandGroupId, ICommandHandler handler)
        {
            InitializeCommandTarget();
            // The singular form registers with the diagram controller, not with the command target
            // helper.
            _controller.RegisterCommandHandler(commandId, commandGroupId, handler);
        }

        public void UnregisterCommandHandlers(string commandId, string commandGroupId)
        {
            InitializeCommandTarget();
            _commandTargetHelper.UnregisterCommandHandlers(commandId, commandGroupId);
        }

        private void InitializeCommandTarget()
        {
            // The helper is created on first use by any registration method.
            if (_commandTargetHelper == null)
                 _commandTargetHelper = new Devart.Shell.Common.CommandTargetHelper();
        }

        #endregion

        #region ICommandTarget Members

        public Devart.Shell.CommandStatus UpdateCommand(ICommand command, object argument)
        {
            CommandStatus status = CommandStatus.NotSupported;

            // Until a handler has been registered there is no helper, and the result stays
            // NotSupported.
            if (_commandTargetHelper != null && status != CommandStatus.Unavailable)
            {
                status = _commandTargetHelper.UpdateCommand(command, argument);
            }

            return status;
        }

        public Devart.Shell.CommandStatus InvokeCommand(ICommand command, object argument)
        {
            CommandStatus status = CommandStatus.NotSupported;

            if (_commandTargetHelper != null && status != CommandStatus.Unavailable)
            {
                status = _commandTargetHelper.InvokeCommand(command, argument);                
            }

            return status;
        }

        #endregion
    }
}
