/*
 * Builds a statement control around one statement of a query builder. It works out which select
 * statement encloses this one, creates the split layout and the query diagram, and subscribes to
 * option, help and document events. It then registers its command handlers, which live in the
 * other parts of the class and are reached through a command target helper created on first
 * registration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.Resources;

using Devart.SytaTor.Controls;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.Resources;

using Devart.Ole.UndoManager;

using Devart.Diagram;

using DevExpress.Utils;

namespace sfuW
{
    /// <summary>
    /// Contains a diagram and a tabbed statement editor. SQL area for a single SELECT, INSERT, UPDATE or DELETE query 
    /// </summary>
    internal partial class StatementControl : ScalableControl, ICommandTarget, ICommandHandlerRegistrator, IClipboardUser
    {
        /// <summary>
        /// The root statement leaves _parentSelectStatement null. Any other statement gets one,
        /// either from the builder's current select or from its own parent expression.
        /// </summary>
        public StatementControl(Devart.SytaTor.QueryBuilder.QueryBuilderControl newParent, Devart.SytaTor.LanguageService.StatementExpressions.StatementBase newStatement, Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType newClauseType)
        {
            _parentControl = newParent;
            _statement = newStatement;
            if (!object.ReferenceEquals(_statement, newParent.RootStatement))
            {
                // A statement with no parent expression is not yet placed in any query. The
                // builder's current select becomes its target and its Changed event is watched, so
                // _statement_Changed can insert it once it has content.
                if (((Expression)_statement).ParentExpression == null)
                {
                    _parentSelectStatement = newParent.CurrentSelectStatement;
                    _statement.Changed += new EventHandler<StatementChangedEventArgs>(_statement_Changed);
                }
                else
                {
                    _parentSelectStatement = ((Expression)_statement).ParentExpression.SelectStatement;
                }
            }
            _clauseType = newClauseType;

            // InitializeComponent must run first, because InitializeDiagram uses the split panel
            // and the target table label that it creates.
            InitializeComponent();

            _splitPanel = _splitContainer.Panel1;

            this.Font = VisualStyleConstants.FontUI;

            InitializeDiagram();

            // These three subscriptions are removed again in Dispose.
            ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(this.Options_OptionsChanged);
            newParent.HelpContextCreated += new EventHandler(this.QueryBuilder_HelpContextCreated);
            newParent.DocumentAssigned += new EventHandler(this.QueryBuilder_DocumentAssigned);

            if (ServiceManager.Images != null)
            {
                _lbTargetTable.Appearance.ImageList = ServiceManager.Images.ImageList;
            }

            // Each registration pairs an invoke handler with an update handler, or with null,
            // under a command id and group.
            this.RegisterCommandHandlers("GroupBy", "QueryBuilder", new CommandHandler(this.SwitchGroupByClause), new CommandHandler(this.IsGroupedStatement));
            this.RegisterCommandHandlers("ShowTabbedEditor", "QueryBuilder", new CommandHandler(this.ShowHideTabbedEditor), new CommandHandler(UpdateTabbedEditorStatus));
            this.RegisterCommandHandlers("SwitchTabbed", "QueryBuilder", new CommandHandler(this.SwitchToEditor), null);

            // Subquery commands are registered only when this feature is available, so their
            // handlers are never reached otherwise.
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                this.RegisterCommandHandlers("CreateSubquery", "QueryBuilder", new CommandHandler(this.CreateSubqueryHandler), new CommandHandler(this.UpdateCreateSubqueryStatus));
                this.RegisterCommandHandlers("WrapToSubQuery", "QueryBuilder", new CommandHandler(this.CreateSelectSubqueryHandler), new CommandHandler(this.UpdateWrapToSubqueryCommand));
                this.RegisterCommandHandlers("WrapToInsert", "QueryBuilder", new CommandHandler(this.CreateInsertSubqueryHandler), new CommandHandler(this.UpdateWrapToInsertCommand));                
            }

            this.RegisterCommandHandlers("ExecuteCurrent", "Document", new CommandHandler(this.ExecuteCurrentStatementHandler), new CommandHandler(this.UpdateExecuteCurrentStatementState));
        }
    }
}
