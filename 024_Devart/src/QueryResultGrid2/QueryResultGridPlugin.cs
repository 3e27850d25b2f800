/*
 * Adds copy commands for CSV, XML, HTML and JSON to a query result grid's context menu, each with
 * a clipboard target and a new-file target. The static RegisterCommands builds the menus, commands
 * and buttons through the shell services. Initialize stores the grid container and binds execute
 * and status handlers on it, and it must run before any handler fires because every handler reads
 * that container. One shared status handler enables the commands only while the focused grid has
 * selected cells. Each execute handler exports the selection to an in-memory string, sends it to
 * the clipboard or a saved file, and then logs a feature-use event.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DataExport;
using Devart.SytaTor.Integration.Interfaces;
using Devart.SytaTor.ZalbeLia.Integration.Commands;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio;

namespace QueryResultGrid2
{
    [LicenseProvider(typeof(ProductLicenseProvider))]
    internal class QueryResultGridPlugin : IQueryResultGridPlugin
    {
        /// <summary>
        /// Assigned only in Initialize and read by every handler and by the export path through
        /// FocusedGrid.
        /// </summary>
        private IQueryResultGridContainer queryResultGridContainer;

        /// <summary>
        /// LicenseManager.Validate runs once, before the type is first used. If it throws, the type
        /// initializer fails and the plugin cannot be created.
        /// </summary>
        static QueryResultGridPlugin()
        {
            LicenseManager.Validate(typeof(QueryResultGridPlugin));
        }

        #region IQueryResultGridPlugin Members

        /// <summary>
        /// The container is stored before the handlers are bound because those handlers read it.
        /// The cast requires the container to also implement ICommandTarget, otherwise it throws
        /// InvalidCastException.
        /// </summary>
        public void Initialize(IQueryResultGridContainer container)
        {
            queryResultGridContainer = container;
            RegisterCommands((ICommandTarget)container);
        }

        #endregion

        /// <summary>
        /// Needs no instance. It creates one parent context menu and four format submenus,
        /// registers eight commands, then places two buttons in each submenu.
        /// </summary>
        public static void RegisterCommands()
        {
            ICommandBarService commandBarsService = ServiceManager.CommandBars;
            ICommandService commandService = ServiceManager.Commands;

            commandBarsService.AddCommandBar(CommandBarType.ContextMenu, "CTXM_QRGC", DataEditorSR.CopySpecialCmdText, "QRGC", -1, true, null, "", Guid.Empty);
            // Each submenu names the parent menu created just above as its parent, so all four
            // hang under it, with positions 100 to 103.
            commandBarsService.AddCommandBar(CommandBarType.ContextMenu, "CTXM_QRGC_COPY", DataEditorSR.CopyCsvCmdText, "CTXM_QRGC", 100, true, null, "", Guid.Empty);
            commandBarsService.AddCommandBar(CommandBarType.ContextMenu, "CTXM_QRGC_COPY_XML", DataEditorSR.CopyXmlCmdText, "CTXM_QRGC", 101, true, null, "", Guid.Empty);
            commandBarsService.AddCommandBar(CommandBarType.ContextMenu, "CTXM_QRGC_COPY_HTML", DataEditorSR.CopyHtmlCmdText, "CTXM_QRGC", 102, true, null, "", Guid.Empty);
            commandBarsService.AddCommandBar(CommandBarType.ContextMenu, "CTXM_QRGC_COPY_JSON", DataEditorSR.CopyJsonCmdText, "CTXM_QRGC", 103, true, null, "", Guid.Empty);

            // Every format gets a clipboard command and a new-file command in the same category
            // and command-bar group. The clipboard captions and tooltips are the same across all
            // formats, and so are the new-file ones, so only the enclosing submenu tells the
            // formats apart.
            commandService.AddCommand(CommandIDs.CopyTextToClipboard, CommandCategories.QueryResultGridCommands, CommandBarGuids.QueryResultGrid, DataEditorSR.CopyToClipboardText, DataEditorSR.CopyToClipboardToolTip, 1115, CommandBehaviour.ClearVisible);
            commandService.AddCommand(CommandIDs.CopyTextToNew, CommandCategories.QueryResultGridCommands, CommandBarGuids.QueryResultGrid, DataEditorSR.CopyToNewFileText, DataEditorSR.CopyToNewFileToolTip, 1, CommandBehaviour.ClearVisible);
            commandService.AddCommand(CommandIDs.CopyXmlToClipboard, CommandCategories.QueryResultGridCommands, CommandBarGuids.QueryResultGrid, DataEditorSR.CopyToClipboardText, DataEditorSR.CopyToClipboardToolTip, 1115, CommandBehaviour.ClearVisible);
            commandService.AddCommand(CommandIDs.CopyXmlToNew, CommandCategories.QueryResultGridCommands, CommandBarGuids.QueryResultGrid, DataEditorSR.CopyToNewFileText, DataEditorSR.CopyToNewFileToolTip, 1, CommandBehaviour.ClearVisible);
            commandService.AddCommand(CommandIDs.CopyHtmlToClipboard, CommandCategories.QueryResultGridCommands, CommandBarGuids.QueryResultGrid, DataEditorSR.CopyToClipboardText, DataEditorSR.CopyToClipboardToolTip, 1115, CommandBehaviour.ClearVisible);
            commandService.AddCommand(CommandIDs.CopyHtmlToNew, CommandCategories.QueryResultGridCommands, CommandBarGuids.QueryResultGrid, DataEditorSR.CopyToNewFileText, DataEditorSR.CopyToNewFileToolTip, 1, CommandBehaviour.ClearVisible);
            commandService.AddCommand(CommandIDs.CopyJsonToClipboard, CommandCategories.QueryResultGridCommands, CommandBarGuids.QueryResultGrid, DataEditorSR.CopyToClipboardText, DataEditorSR.CopyToClipboardToolTip, 1115, CommandBehaviour.ClearVisible);
            commandService.AddCommand(CommandIDs.CopyJsonToNew, CommandCategories.QueryResultGridCommands, CommandBarGuids.QueryResultGrid, DataEditorSR.CopyToNewFileText, DataEditorSR.CopyToNewFileToolTip, 1, CommandBehaviour.ClearVisible);

            // Buttons reference the command IDs and category registered above. Within each
            // format's submenu, the new-file button gets 100 and the clipboard button gets 101.
            commandBarsService.AddBarControl(CommandBarControlType.Button, CommandIDs.CopyTextToNew, CommandCategories.QueryResultGridCommands, "CTXM_QRGC_COPY", 100);
            commandBarsService.AddBarControl(CommandBarControlType.Button, CommandIDs.CopyTextToClipboard, CommandCategories.QueryResultGridCommands, "CTXM_QRGC_COPY", 101);
            commandBarsService.AddBarControl(CommandBarControlType.Button, CommandIDs.CopyXmlToNew, CommandCategories.QueryResultGridCommands, "CTXM_QRGC_COPY_XML", 100);
            commandBarsService.AddBarControl(CommandBarControlType.Button, CommandIDs.CopyXmlToClipboard, CommandCategories.QueryResultGridCommands, "CTXM_QRGC_COPY_XML", 101);
            commandBarsService.AddBarControl(CommandBarControlType.Button, CommandIDs.CopyHtmlToNew, CommandCategories.QueryResultGridCommands, "CTXM_QRGC_COPY_HTML", 100);
            commandBarsService.AddBarControl(CommandBarControlType.Button, CommandIDs.CopyHtmlToClipboard, CommandCategories.QueryResultGridCommands, "CTXM_QRGC_COPY_HTML", 101);
            commandBarsService.AddBarControl(CommandBarControlType.Button, CommandIDs.CopyJsonToNew, CommandCategories.QueryResultGridCommands, "CTXM_QRGC_COPY_JSON", 100);
            commandBarsService.AddBarControl(CommandBarControlType.Button, CommandIDs.CopyJsonToClipboard, CommandCategories.QueryResultGridCommands, "CTXM_QRGC_COPY_JSON", 101);
        }

        /// <summary>
        /// Binds each command to its execute handler and the shared status handler on this
        /// container, so the commands act on the grid that owns them.
        /// </summary>
        private void RegisterCommands(ICommandTarget commandTarget)
        {
            commandTarget.RegisterCommandHandlers(CommandIDs.CopyTextToClipboard, CommandCategories.QueryResultGridCommands, OnCopyTextToClipboardCommandHandler, OnQueryStatusSelectionCommandHandler);
            commandTarget.RegisterCommandHandlers(CommandIDs.CopyTextToNew, CommandCategories.QueryResultGridCommands, OnCopyTextToNewCommandHandler, OnQueryStatusSelectionCommandHandler);
            commandTarget.RegisterCommandHandlers(CommandIDs.CopyXmlToClipboard, CommandCategories.QueryResultGridCommands, OnCopyXmlToClipboardCommandHandler, OnQueryStatusSelectionCommandHandler);
            commandTarget.RegisterCommandHandlers(CommandIDs.CopyXmlToNew, CommandCategories.QueryResultGridCommands, OnCopyXmlToNewCommandHandler, OnQueryStatusSelectionCommandHandler);
            commandTarget.RegisterCommandHandlers(CommandIDs.CopyHtmlToClipboard, CommandCategories.QueryResultGridCommands, OnCopyHtmlToClipboardCommandHandler, OnQueryStatusSelectionCommandHandler);
            commandTarget.RegisterCommandHandlers(CommandIDs.CopyHtmlToNew, CommandCategories.QueryResultGridCommands, OnCopyHtmlToNewCommandHandler, OnQueryStatusSelectionCommandHandler);
            commandTarget.RegisterCommandHandlers(CommandIDs.CopyJsonToClipboard, CommandCategories.QueryResultGridCommands, OnCopyJsonToClipboardCommandHandler, OnQueryStatusSelectionCommandHandler);
            commandTarget.RegisterCommandHandlers(CommandIDs.CopyJsonToNew, CommandCategories.QueryResultGridCommands, OnCopyJsonToNewCommandHandler, OnQueryStatusSelectionCommandHandler);
        }

        /// <summary>
        /// Keeps the command visible in every case and enables it only when the focused grid's
        /// selection has at least one cell. For example, a selection of length 0 disables all eight
        /// commands.
        /// </summary>
        private void OnQueryStatusSelectionCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            sender.Visible = true;
            sender.Enabled = queryResultGridContainer.FocusedGrid.Selection.Cells.Length != 0;
        }

        /// <summary>
        /// The eight execute handlers differ only in format and destination. The "Text" commands
        /// export as CSV.
        /// </summary>
        private void OnCopyTextToNewCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            CopyToNewFile(FileFormats.CSV);
        }

        private void OnCopyJsonToNewCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            CopyToNewFile(FileFormats.JSON);
        }

        private void OnCopyHtmlToNewCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            CopyToNewFile(FileFormats.HTML);
        }

        private void OnCopyXmlToNewCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            CopyToNewFile(FileFormats.XML);
        }

        private void OnCopyTextToClipboardCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            CopyToClipboard(FileFormats.CSV);
        }

        private void OnCopyJsonToClipboardCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            CopyToClipboard(FileFormats.JSON);
        }

        private void OnCopyHtmlToClipboardCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            CopyToClipboard(FileFormats.HTML);
        }

        private void OnCopyXmlToClipboardCommandHandler(ICommand sender, ref CommandStatus status, object context)
        {
            CopyToClipboard(FileFormats.XML);
        }

        /// <summary>
        /// Exports the focused grid's current selection into a StringBuilder. The active document
        /// is cast to IConnectable to get its connection, and that connection's provider selects
        /// the service container handed to Export. This throws if the active document is not
        /// IConnectable.
        /// </summary>
        private StringBuilder GetliPreviewInfo(FileFormats format)
        {
            var qrconnection = ((IConnectable)ServiceManager.Documents.ActiveDocument).ConnectionSupport;
            var dataSource = new GridSelectionSource(queryResultGridContainer.FocusedGrid);
            var wr = new StringBuilder();
            var export = new Export(ServiceManager.GetContainer(qrconnection.Provider))
            {
                ExportFormat = format
            };
            export.SetDataSource(dataSource, true);
            export.ConnectionSupport = qrconnection;
            // The StringWriter wraps the builder, so the export output lands in wr, which is
            // returned after Execute.
            export.DestinationWriter = new StringWriter(wr);
            export.Execute(null);
            return wr;
        }

        /// <summary>
        /// Sends the exported text to the clipboard, then tracks a feature name ending in the enum
        /// name, e.g. "Copy to clipboard JSON".
        /// </summary>
        private void CopyToClipboard(FileFormats format)
        {
            MiscUtils.SendToClipboard(GetliPreviewInfo(format));

            ServiceManager.Analytics.TrackFeature("Copy to clipboard " + format);
        }

        /// <summary>
        /// Passes the exported string, the format and the focused grid control to SaveToFile, then
        /// tracks "Copy to new file " plus the format, e.g. "Copy to new file CSV".
        /// </summary>
        private void CopyToNewFile(FileFormats format)
        {
			SytaTorUtils.SaveToFile(GetliPreviewInfo(format).ToString(), format, queryResultGridContainer.FocusedGrid.GridControl);

            ServiceManager.Analytics.TrackFeature("Copy to new file " + format);
        }
    }
}
