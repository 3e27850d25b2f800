/*
 * Declares the control's shared fields and releases them. Dispose detaches the options, help and
 * document handlers attached in the constructor, then disposes the diagram controller and the
 * designer component container before the base class.
 */
namespace sfuW
{
    partial class StatementControl
    {
        private System.ComponentModel.IContainer components;
        private StatementTabbedEditor _tabbedEditor;
        private DevExpress.XtraEditors.SplitContainerControl _splitContainer;
        private QueryDiagramController _controller;
        private Devart.Diagram.Diagram _diagram;
        private DevExpress.XtraEditors.LabelControl _lbTargetTable;
        private DevExpress.XtraEditors.SplitGroupPanel _splitPanel;
        private Devart.Shell.IHelpContext helpContext;
        /// <summary>
        /// The owning builder supplies the root statement, document, undo manager and help context.
        /// </summary>
        private Devart.SytaTor.QueryBuilder.QueryBuilderControl _parentControl;
        private Devart.Shell.Common.CommandTargetHelper _commandTargetHelper;
        private Devart.SytaTor.LanguageService.StatementExpressions.StatementBase _statement;
        /// <summary>
        /// This is null for the root statement. For other statements it is the select that
        /// GoToParentStatement falls back to and that a detached subquery is inserted into.
        /// </summary>
        private Devart.SytaTor.LanguageService.StatementExpressions.SelectStatement _parentSelectStatement;
        /// <summary>
        /// Holds a pending layout; SetDiagramState clears it to null after applying it.
        /// </summary>
        private System.Collections.Generic.IList<Devart.SytaTor.QueryBuilder.TableCacheItem> _initDiagramInfo;
        private Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType _clauseType;

        /// <summary>
        /// Empty means no scroll position is waiting to be restored.
        /// </summary>
        private Devart.Diagram.ViewBookmark _actionBookmark = Devart.Diagram.ViewBookmark.Empty;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Devart.Shell.ServiceManager.Options.OptionsChanged -= new System.EventHandler<Devart.Shell.OptionsChangedEventArgs>(this.Options_OptionsChanged);
                _parentControl.HelpContextCreated -= new System.EventHandler(this.QueryBuilder_HelpContextCreated);
                _parentControl.DocumentAssigned -= new System.EventHandler(this.QueryBuilder_DocumentAssigned);

                // The controller and component container are disposed only on explicit disposal,
                // not from the finalizer path.
                _controller.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
