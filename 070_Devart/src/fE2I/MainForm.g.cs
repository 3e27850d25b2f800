namespace fE2I
{
    internal class MainFormController : System.IDisposable
    {
        private System.IDisposable documentServiceSubscription;
        private System.IDisposable eventsServiceSubscription;
        private System.IDisposable visualStyleServiceSubscription;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.Docking2010.DocumentManager documentManager; private bool isFileDrag; private System.Windows.Forms.IDropTarget dropTarget; private eQPh mainView;
        public MainFormController(eQPh view)
        {
            View = view;
            barManager = (DevExpress.XtraBars.BarManager)view.BarManager;
            documentManager = (DevExpress.XtraBars.Docking2010.DocumentManager)view.DocumentManager;
            var c = ((DevExpress.XtraEditors.Container.ComponentEditorContainer)barManager).GetToolTipController(); c.ToolTipType = DevExpress.Utils.ToolTipType.Standard; c.BeforeShow += new DevExpress.Utils.ToolTipControllerBeforeShowEventHandler(OnToolTipBeforeShow);
            var d = Devart.Shell.ServiceManager.GetService<Devart.Shell.IImageRepository>(); barManager.Images = d.ImageList; documentManager.Images = d.ImageList;
        }
        private eQPh View { get { return mainView; } set { mainView = value; } }
        public void Dispose() { if (documentServiceSubscription != null) { documentServiceSubscription.Dispose(); } if (eventsServiceSubscription != null) { eventsServiceSubscription.Dispose(); } if (visualStyleServiceSubscription != null) { visualStyleServiceSubscription.Dispose(); } }
        public void OnDragEnter(System.Windows.Forms.DragEventArgs e) { dropTarget = null; e.Effect = System.Windows.Forms.DragDropEffects.None; FindDropTarget(true, e); }
        public void OnDragOver(System.Windows.Forms.DragEventArgs e) { dropTarget = null; e.Effect = System.Windows.Forms.DragDropEffects.None; FindDropTarget(false, e); }
        public bool OnDragDrop(System.Windows.Forms.DragEventArgs e)
        {
            if (isFileDrag)
            {
                Devart.Shell.Common.Utils.DragDropUtils.DragDropFile(e);
                return true;
            }
            else if (dropTarget != null)
            {
                dropTarget.OnDragDrop(e);
                dropTarget = null;
                return true;
            }
            return false;
        }
        public void OnDragLeave(System.EventArgs e) { isFileDrag = false; dropTarget = null; }
        public void Initialize()
        {
            documentServiceSubscription = Devart.Shell.ServiceManager.DoWhenServiceCreated<Devart.Shell.IDocumentService>(SubscribeDocumentService, UnsubscribeDocumentService);
            eventsServiceSubscription = Devart.Shell.ServiceManager.DoWhenServiceCreated<Devart.Shell.IEventsService>(SubscribeEventsService, UnsubscribeEventsService);
            visualStyleServiceSubscription = Devart.Shell.ServiceManager.DoWhenServiceCreated<Devart.Shell.IVisualStyleService>(SubscribeVisualStyleService, UnsubscribeVisualStyleService);
            if (Devart.Shell.ServiceManager.StatusBar != null) { Devart.Shell.ServiceManager.StatusBar.SetText(Devart.Shell.GlossaryRes.Ready); }
            if (Devart.Shell.ServiceManager.Output != null)
            { Devart.Shell.ServiceManager.Output.OutputString("General", string.Format(System.Globalization.CultureInfo.CurrentCulture, Devart.Shell.ShellSR.ApplicationStarted, System.DateTime.Now), false); }
            if (Devart.Shell.ServiceManager.Windows != null && Devart.Shell.ServiceManager.Windows.ActiveWindow != null) { Devart.Shell.ServiceManager.Windows.ActiveWindow.Activate(); }
        }
        private void FindDropTarget(bool isEnter, System.Windows.Forms.DragEventArgs e)
        {
            var c = GetDeepestChildAtPoint(View, new System.Drawing.Point(e.X, e.Y));
            while (c != null && c != View)
            {
                System.Windows.Forms.IDropTarget target = c;
                if (isEnter) { target.OnDragEnter(e); } else { target.OnDragOver(e); }
                if (e.Effect != System.Windows.Forms.DragDropEffects.None) { dropTarget = c; isFileDrag = false; return; }
                c = c.Parent;
            }
            Devart.Shell.Common.Utils.DragDropUtils.CheckFileDrag(e);
            isFileDrag = e.Effect == System.Windows.Forms.DragDropEffects.Copy;
        }
        private static System.Windows.Forms.Control GetDeepestChildAtPoint(System.Windows.Forms.Control c, System.Drawing.Point p)
        {
            var c2 = c.GetChildAtPoint(c.PointToClient(p));
            if (c2 != null && c2.HasChildren) { return GetDeepestChildAtPoint(c2, p); }
            return c2 ?? c;
        }
        private void OnActiveDocumentChanged(object sender, System.EventArgs e) { View.UpdateCaption(); }
        private void OnDocumentReloaded(Devart.Shell.IDocument document) { View.UpdateCaption(); }
        private void OnToolTipBeforeShow(object sender, DevExpress.Utils.ToolTipControllerShowEventArgs e)
        {
            var link = e.SelectedObject as DevExpress.XtraBars.BarItemLink ?? barManager.SelectionInfo.HighlightedLink;
            if (link == null || link.Item == null || barManager.SelectionInfo.OpenedPopups.Count > 0) { return; }
            var control = link.Item.Tag as Devart.Shell.ICommandBarControl;
            if (control != null && control.Command != null)
            {
                ((dE6h)control).PrepareForUpdate();
                ((Devart.Shell.ICommandTarget)Devart.Shell.ServiceManager.Commands).UpdateCommand(control.Command, null);
                e.Show = control.Command.ToolTip != null;
                if (e.Show)
                {
                    var b = iEGn.cEGY(control.Command); var shortcut = b == null ? string.Empty : string.Format(System.Globalization.CultureInfo.CurrentCulture, " ({0})", new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys)b.FirstKey, (System.Windows.Forms.Keys)b.SecondKey).ToString());
                    e.ToolTip = control.Command.ToolTip + shortcut;
                }
            }
        }
        private void OnStyleChanged(object sender, System.EventArgs e)
        {
            foreach (DevExpress.XtraBars.Docking2010.Views.BaseDocument document in documentManager.View.Documents) { if (document.IsDockPanel) { var form = (DevExpress.XtraBars.Docking.FloatForm)document.Form; if (form.FloatLayout.ImageIndex >= 0) { document.Image = null; document.ImageIndex = form.FloatLayout.ImageIndex; } } }
            var service = Devart.Shell.ServiceManager.GetService<Devart.Shell.IWindowService>(); if (service == null) { return; }
            foreach (var window in service) { var toolWindow = window as gQxw; if (toolWindow != null) { toolWindow.OnDocumentStateChanged(); } }
        }
        private void SubscribeDocumentService(Devart.Shell.IDocumentService service) { service.ActiveDocumentChanged += OnActiveDocumentChanged; service.DocumentReloaded += OnDocumentReloaded; }
        private void UnsubscribeDocumentService(Devart.Shell.IDocumentService service) { service.ActiveDocumentChanged -= OnActiveDocumentChanged; service.DocumentReloaded -= OnDocumentReloaded; }
        private void SubscribeEventsService(Devart.Shell.IEventsService service) { service.GetEvent<Devart.Shell.LicenseInfoEvent>().Subscribe(View.wQPx, true); }
        private void UnsubscribeEventsService(Devart.Shell.IEventsService service) { service.GetEvent<Devart.Shell.LicenseInfoEvent>().Unsubscribe(View.wQPx); }
        private void SubscribeVisualStyleService(Devart.Shell.IVisualStyleService service) { service.StyleChanged += OnStyleChanged; }
        private void UnsubscribeVisualStyleService(Devart.Shell.IVisualStyleService service) { service.StyleChanged -= OnStyleChanged; }
    }
}
