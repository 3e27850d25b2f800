/*
 * Customizes a DevExpress tabbed document view for the shell. StudioTabbedView creates
 * StudioTabbedViewController as its controller and keeps a most-recently-used list of its
 * documents. Each document moves to the front of that list when it is added, activated or added as
 * floating, and is dropped from it when removed. The controller hands close, close-all,
 * close-all-but-this, window-list and layout-reset requests to named shell commands instead of the
 * base behaviour. It also appends shell command wrappers to the tab context menu, and its nested
 * menu class copies each wrapper's caption, visibility, enabled state, image and check state onto
 * the menu items it builds.
 */
namespace fE2I
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using DevExpress.Utils.Menu;
    using DevExpress.XtraBars.Docking;
    using DevExpress.XtraBars.Docking2010.Base;
    using DevExpress.XtraBars.Docking2010.Customization;
    using DevExpress.XtraBars.Docking2010.Views;
    using DevExpress.XtraBars.Docking2010.Views.Tabbed;
    using System.Diagnostics.CodeAnalysis;
    using Devart.Shell;

    /// <summary>
    /// Represents the controller that is aimed to handle end-user interaction with a special tabbed view.
    /// </summary>
    sealed class StudioTabbedViewController : TabbedViewController {
        /// <summary>
        /// These command instances are static, so every controller shares them. Each wrapper names
        /// a shell command and its category, and is updated just before a menu item is built from
        /// it.
        /// </summary>
        private static readonly PinDocumentCommand pinDocumentCommand = new PinDocumentCommand();
        private static readonly OpenContainingFolderCommand openContainingFolderCommand = new OpenContainingFolderCommand();
        private static readonly CopyFullPathCommand copyFullPathCommand = new CopyFullPathCommand();
        private static readonly SaveCommand saveCommand = new SaveCommand();
        private static readonly CloseAllUnmodifiedCommand closeAllUnmodifiedCommand = new CloseAllUnmodifiedCommand();
        private static readonly CloseAllWindowsCommand closeAllWindowsCommand = new CloseAllWindowsCommand();
        /// <summary>
        /// Initializes a new instance of the <see cref="StudioTabbedViewController"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public StudioTabbedViewController(StudioTabbedView view) : base(view) { }

        /// <summary>
        /// Gets the <see cref="Devart.Shell.Studio.StudioDocumentManager"/> instance associated with this instance.
        /// </summary>
        /// <value>The <see cref="Devart.Shell.Studio.StudioDocumentManager"/> instance associated with this instance.</value>
        public new Devart.Shell.Studio.StudioDocumentManager Manager { get { return (Devart.Shell.Studio.StudioDocumentManager)base.Manager; } }

        /// <summary>
        /// When overridden in a derived class, closes the specified document/window.
        /// </summary>
        public override bool Close(BaseDocument document)
        {
            // Requests that arrive while the view is being disposed or before it has loaded return
            // false, so no shell command runs against an incomplete view.
            if (base.View.IsDisposing || !base.View.IsLoaded)
            {
                return false;
            }
            // A document can carry its shell window in Tag. When it does not, the code below tries
            // to recover the window from a dock panel hosted inside the document's control.
            IWindow window = document.Tag as IWindow;
            DockPanel panel = null;
            // Check if there is document but not window available
            if (window == null && document.Control != null)
            {
                // Scans the hosted controls for DockPanels and asks the window service for a tool
                // window with each panel's ID. The loop stops at the first panel that resolves. If
                // none resolves, window stays null and null is stored in Tag.
                foreach (var ctrl in document.Control.Controls)
                {
                    if ((panel = ctrl as DockPanel) != null)
                    {
                        var tw = Devart.Shell.ServiceManager.Windows.FindToolWindow(panel.ID);
                        window = tw;
                        if (tw != null)
                            break;
                    }
                }
                // Save window reference in order to dont loose it during window save/load stage
                document.Tag = window;
            }
            // A shell window is closed through the Standard Close command so the shell's own close
            // handling runs, and the result is true only when the command returns OK. A document
            // with no shell window falls back to the base close.
            if (window != null)
            {
                return ServiceManager.Commands.InvokeCommand("Close", "Standard", window) == CommandStatus.OK;
            }
            return base.Close(document);
        }

        /// <summary>
        /// When overridden in a derived class, closes all docking documents and hides all auto hide panels.
        /// </summary>
        public override bool CloseAll()
        {
            if (base.View.IsDisposing || !base.View.IsLoaded)
                return false;

            // Closing everything is handed to the CloseAllWindows command, and true means that
            // command returned OK.
            return ServiceManager.Commands.InvokeCommand("CloseAllWindows", "Standard", null) == CommandStatus.OK;
        }

        /// <summary>
        /// When overridden in a derived class, closes all documents except the specified one.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns></returns>
        public override bool CloseAllButThis(BaseDocument document)
        {
            if (base.View.IsDisposing || !base.View.IsLoaded)
                return false;
            // The command receives null instead of the document that was passed in, so the
            // document argument plays no part here.
            return ServiceManager.Commands.InvokeCommand("CloseAllButThis", "Standard", null) == CommandStatus.OK;
        }

        /// <summary>
        /// When overridden in a derived class, displays a special dialog box that enables end-users to manage opened windows.
        /// </summary>
        public override void ShowWindowsDialog()
        {
            // The Windows command's status is ignored because this override returns nothing.
            ServiceManager.Commands.InvokeCommand("Windows", "Standard", null);
        }

        /// <summary>
        /// When overridden in a derived class, reloads the arrangement of child windows.
        /// </summary>
        public override void ResetLayout()
        {
            // The layout reset runs through the shell command, and its status is ignored.
            ServiceManager.Commands.InvokeCommand("ResetWindowsLayout", "Standard", null);
        }

        protected override BaseViewControllerMenu CreateContextMenu()
        {
            // Returns the custom menu, so that wrapper commands get their current state copied
            // onto the menu items.
            return new ControllerMenu(this);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override bool CreateNewDocumentGroup(Document document, Orientation orientation, int splitterPosition) {
            // When a floating dock-panel document is split into a new group, the panel active in
            // its float layout is remembered. That panel is then selected in the new group if the
            // group has no selection.
            var changed = false;
            DevExpress.XtraBars.Docking.DockPanel panel = null;
            if (document.IsFloating && document.IsDockPanel) {
                DevExpress.XtraBars.Docking.FloatForm form = document.Form as DevExpress.XtraBars.Docking.FloatForm;
                if (form != null && form.FloatLayout.HasChildren && form.FloatLayout.ActiveChild != null) { panel = form.FloatLayout.ActiveChild.Panel; }
            }
            CollectionChangedHandler<DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup> handler = null;
            DocumentGroup actualDocumentGroup = null;
            if (panel != null)
            {
                // The handler records the group that the base call adds. It is attached only when
                // a panel was found, and the finally block detaches it even if the base call
                // throws.
                handler = (args) => { if (args.ChangedType == CollectionChangedType.ElementAdded) { actualDocumentGroup = args.Element; } };
                View.DocumentGroups.CollectionChanged += handler;
            }
            try
            {
                changed = base.CreateNewDocumentGroup(document, orientation, splitterPosition);
                if (changed)
                {
                    // If the new group has no selected document, the document whose dock panel is
                    // the remembered panel is selected, and the loop stops at the first match.
                    if (panel != null && actualDocumentGroup != null) {
                        if (actualDocumentGroup.SelectedDocument == null) {
                            foreach (Document doc in actualDocumentGroup.Items) { if (doc.GetDockPanel() == panel) { actualDocumentGroup.SetSelected(doc); break; } }
                        }
                    }
                    return true;
                }
            }
            finally
            {
                if (panel != null) { View.DocumentGroups.CollectionChanged -= handler; }
            }
            // Returns false when the base call reports that nothing changed.
            return false;
        }

        protected override void GetCommandsCore(BaseDocument document, IList<BaseViewControllerCommand> commands)
        {
            // The base commands come first and the shell wrappers follow. PinDocument is added
            // only while it reports IsValid.
            base.GetCommandsCore(document, commands);
            commands.Add(saveCommand);
            commands.Add(copyFullPathCommand);
            commands.Add(openContainingFolderCommand);
            commands.Add(closeAllUnmodifiedCommand);
            commands.Add(closeAllWindowsCommand);
            if (pinDocumentCommand.IsValid)
                commands.Add(pinDocumentCommand);
        }

        /// <summary>
        /// Each wrapper passes a shell command name and category to its base class. The
        /// CommandGroup attribute gives its group name, Order and Index.
        /// </summary>
        [BaseViewControllerCommand.CommandGroup("Common", Order = -1, Index = 0)]
        sealed class SaveCommand : Devart.Shell.Studio.ViewControllerCommandWrapper {
            public SaveCommand() : base("Save", "Standard") { }
        }

        [BaseViewControllerCommand.CommandGroup("Custom", Order = 0, Index = 3)]
        sealed class CopyFullPathCommand : Devart.Shell.Studio.ViewControllerCommandWrapper {
            public CopyFullPathCommand() : base("CopyFullPath", "Standard") { }
        }

        [BaseViewControllerCommand.CommandGroup("Custom", Order = 0, Index = 4)]
        sealed class OpenContainingFolderCommand : Devart.Shell.Studio.ViewControllerCommandWrapper {
            public OpenContainingFolderCommand() : base("OpenContaningFolder", "Standard") { }
        }

        [BaseViewControllerCommand.CommandGroup("Additional", Order = 1, Index = 0)]
        sealed class PinDocumentCommand : Devart.Shell.Studio.ViewControllerCommandWrapper {
            public PinDocumentCommand() : base("PinDocument", "Document") { }
        }

        [BaseViewControllerCommand.CommandGroup("Common", Order = 0, Index = 2)]
        sealed class CloseAllUnmodifiedCommand : Devart.Shell.Studio.ViewControllerCommandWrapper {
            public CloseAllUnmodifiedCommand() : base("CloseAllUnmodified", "Standard") { }
        }

        [BaseViewControllerCommand.CommandGroup("Common", Order = 0, Index = 0)]
        sealed class CloseAllWindowsCommand : Devart.Shell.Studio.ViewControllerCommandWrapper {
            public CloseAllWindowsCommand() : base("CloseAllWindows", "Standard") { }
        }

        sealed class ControllerMenu : TabbedViewControllerMenu
        {
            public ControllerMenu(ITabbedViewController controller)
                : base(controller)
            {
            }

            /// <summary>
            /// Wrappers are updated before the item is built, so the caption, visibility, enabled
            /// state and image copied below reflect the command's current state. Other commands
            /// keep whatever the base menu produced.
            /// </summary>
            protected override DXMenuItem CreateMenuItem(object item, BaseViewControllerCommand command)
            {
                DXMenuItem menuItem;
                BaseDocument document = item as BaseDocument;
                Devart.Shell.Studio.ViewControllerCommandWrapper wrappedCommand = command as Devart.Shell.Studio.ViewControllerCommandWrapper;
                if (wrappedCommand != null)
                {
                    wrappedCommand.Update(null);
                }
                // Only the pin command on a document becomes a check item. CreateMenuCheckItem
                // takes its Checked state from the wrapper.
                if (command == pinDocumentCommand && document != null)
                    menuItem = CreateMenuCheckItem(document, command);
                else
                    menuItem = base.CreateMenuItem(item, command);
                if (wrappedCommand != null)
                {
                    menuItem.Caption = wrappedCommand.Caption;
                    menuItem.Visible = wrappedCommand.Visible;
                    menuItem.Enabled = wrappedCommand.Enabled;
                    menuItem.Image = wrappedCommand.Image;
                }
                return menuItem;
            }

            protected override DXMenuCheckItem CreateMenuCheckItem(BaseDocument document, BaseViewControllerCommand command)
            {
                DXMenuCheckItem menuItem = base.CreateMenuCheckItem(document, command);
                Devart.Shell.Studio.ViewControllerCommandWrapper wrappedCommand = command as Devart.Shell.Studio.ViewControllerCommandWrapper;
                if (wrappedCommand != null)
                {
                    menuItem.Checked = wrappedCommand.Checked;
                }
                return menuItem;
            }
        }
    }

    /// <summary>
    /// Tabbed view that keeps its documents in most-recently-used order.
    /// </summary>
    sealed class StudioTabbedView : TabbedView {
        /// <summary>
        /// Index 0 holds the most recent document. Each document appears at most once, because
        /// UpdateRecentDocumentsOrder removes a document before inserting it.
        /// </summary>
        private IList<BaseDocument> recentDocuments = new List<BaseDocument>();
        // Constructor
        public StudioTabbedView(System.ComponentModel.IContainer container) : base(container) { }

        internal IList<BaseDocument> RecentDocuments { get { return recentDocuments; } }

        protected override IBaseViewController CreateController()
        {
            return new StudioTabbedViewController(this);
        }

        /// <summary>
        /// Activation reorders the list before the base handler runs, while addition reorders it
        /// after the base handler runs.
        /// </summary>
        protected override void OnDocumentActivated(BaseDocument document)
        {
            UpdateRecentDocumentsOrder(document);
            base.OnDocumentActivated(document);
        }

        protected override void OnDocumentAdded(BaseDocument document)
        {
            base.OnDocumentAdded(document);
            UpdateRecentDocumentsOrder(document);
        }

        /// <summary>
        /// Removed documents, whether docked or floating, are dropped from the list. Removing a
        /// document that is not in the list leaves the list unchanged.
        /// </summary>
        protected override void OnDocumentRemoved(BaseDocument document)
        {
            base.OnDocumentRemoved(document);
            RecentDocuments.Remove(document);
        }

        protected override void OnFloatDocumentAdded(BaseDocument document)
        {
            UpdateRecentDocumentsOrder(document);
            base.OnFloatDocumentAdded(document);
        }

        protected override void OnFloatDocumentRemoved(BaseDocument document)
        {
            base.OnFloatDocumentRemoved(document);
            RecentDocuments.Remove(document);
        }

        /// <summary>
        /// Moves a document to the front, or adds it if absent. For example, activating C in [A, B,
        /// C] gives [C, A, B].
        /// </summary>
        private void UpdateRecentDocumentsOrder(BaseDocument document) {
            RecentDocuments.Remove(document);
            RecentDocuments.Insert(0, document);
        }
    }
}
