/*
 * Hosts a document in a tab of the shared tabbed document manager that comes from the window
 * service. The constructor adds a lw control as a new tab, tags the tab with this window and
 * attaches the document. When the document is an Oj.lm, attaching subscribes to its Initialized
 * event. Initialization then subscribes to PropertyChanged, so each property change refreshes the
 * tab caption, tooltip and image. Views are opened, closed and activated through the lw control,
 * and its view-change and visibility callbacks are raised again with this window as sender.
 * Dispose closes the tab with its control disabled and unhooks the document handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Studio;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using Document = DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;

namespace im
{
    internal sealed class StudioDocumentWindow : paf, IDocumentWindow, IWindow, IDisposable, ISelectedObjectsContainer, IWaitable, ISkinable
    {
        private lw documentControl;
        private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;
        private StudioWindowService windowService;
        /// <summary>
        /// Holds the moniker and stack trace captured by Dispose. OnDocumentStateChanged writes it
        /// to the trace if it runs without a document.
        /// </summary>
        private string disposeTrace = string.Empty;
        private IDocumentViewProvider viewProvider;
        private bool disposed;
        /// <summary>
        /// Moniker copied in AttachDocument, kept for the same trace message.
        /// </summary>
        private string documentMoniker = string.Empty;

        public StudioDocumentWindow(StudioWindowService service, IDocument document)
        {
            windowService = service;
            documentManager = service.VkE();

            documentControl = new lw();
            documentControl.tJi(OnActiveViewChanged);
            documentControl.BJt(OnVisibleChanged);
            documentControl.TabStop = true;

            // Adding the tab and setting its properties happen between BeginUpdate and EndUpdate.
            // The finally runs EndUpdate even if AddDocument or a setter throws.
            documentManager.View.BeginUpdate();
            try
            {
                TabDocument = documentManager.View.AddDocument(documentControl) as Document;

                TabDocument.Image = null;
                // Size the tab takes if it is floated out as its own form.
                TabDocument.FloatSize = new System.Drawing.Size(1024, 768);

                TabDocument.ParentChanged += OnTabDocumentParentChanged;
            }
            finally
            {
                documentManager.View.EndUpdate();
            }

            // Links the tab document back to this window.
            TabDocument.Tag = this;
            AttachDocument(document);
        }

        public override void Dispose()
        {
            if (disposed)
                return;

            // Captured before teardown, so a later OnDocumentStateChanged call that finds no
            // document can log where the window was disposed.
            disposeTrace = $"{Document.Moniker}\r\n{Environment.StackTrace}";

            TabDocument.ParentChanged -= OnTabDocumentParentChanged;

            // Protect against firing UI events during shutdown

            documentControl.Enabled = false;

            // The tab is closed through the view controller before the control and the tab
            // document are disposed.
            documentManager.View.Controller.Close(TabDocument, false);

            documentControl.Dispose();

            TabDocument.Dispose();

            if (Document is Oj.lm)
            {
                ((Oj.lm)Document).PropertyChanged -= OnDocumentPropertyChanged;
                ((Oj.lm)Document).Initialized -= OnDocumentInitialized;
            }

            GC.SuppressFinalize(this);

            // The flag is set only at the end, so a second Dispose call returns at the top.
            disposed = true;
        }

        public event DocumentWindowEventHandler ActiveViewChanged;

        public event EventHandler VisibleChanged;

        public override string Caption
        {
            get
            {
                return TabDocument.Caption;
            }

            // Writes the tab caption and the base caption only when the text differs, so repeated
            // UpdateCaption calls with the same text change nothing.
            set
            {
                if (TabDocument.Caption != value)
                {
                    TabDocument.Caption = value;
                    base.Caption = value;
                }
            }
        }

        public string Tooltip
        {
            get
            {
                return TabDocument.Tooltip;
            }
        }

        public override bool Visible
        {
            get
            {
                // A floating tab is visible when its form is. A docked tab counts as visible only
                // while it is the selected tab, so a background tab reports false.
                return (TabDocument.IsFloating) ? TabDocument.Form.Visible : TabDocument.IsSelected;
            }

            protected set
            {
                // Do not set new value because it is not possible
                // for document window
            }
        }

        public IDocument Document { get; private set; }

        /// <summary>
        /// Merges UI contexts into a set so each context appears once. Visible views contribute
        /// only when a split layout shows more than one of them. The active view and the document
        /// itself always get a chance to add theirs.
        /// </summary>
        public override IEnumerable<string> Contexts
        {
            get
            {
                HashSet<string> hashSet = new HashSet<string>();

                ISupportSplittedLayout supportSplittedLayout = Document as ISupportSplittedLayout;

                if (supportSplittedLayout != null)
                {
                    if (supportSplittedLayout.VisibleViews != null && supportSplittedLayout.VisibleViews.Count > 1)
                    {
                        foreach (IDocumentView documentView in supportSplittedLayout.VisibleViews)
                        {
                            // The direct cast requires each visible view to implement
                            // IUIContextProvider, unlike the as casts below, which just skip
                            // providers that are missing.
                            AddContexts((IUIContextProvider)documentView, hashSet);
                        }
                    }
                }

                if (ActiveView != null)
                {
                    AddContexts(ActiveView as IUIContextProvider, hashSet);
                }

                AddContexts(Document as IUIContextProvider, hashSet);

                return hashSet;
            }
        }

        public IDocumentView ActiveView
        {
            get
            {
                if (documentControl != null)
                {
                    return documentControl.ActiveView;
                }

                return null;
            }

            // Changing to a different view rejects null, opens the view first if it is hidden or
            // has no control yet, then makes it active in documentControl. Assigning the current
            // view again does nothing, including null when no view is active.
            set
            {
                if (documentControl.ActiveView != value)
                {
                    if (value == null)
                        throw new ArgumentException("The active document view cannot be NULL.", "value");

                    if (!value.Visible || value.Control == null)
                    {
                        // If Document.Window is this window, passing false keeps OpenView from
                        // assigning ActiveView and re-entering this setter.
                        Document.Window.OpenView(value, false);
                    }

                    documentControl.ActiveView = value;
                }
            }
        }

        public IDocumentViewCollection Views
        {
            get
            {
                return viewProvider.Views;
            }
        }

        internal ICommandTarget CommandTarget
        {
            get
            {
                return documentControl;
            }
        }

        internal Document TabDocument { get; set; }

        public bool IsWaiting
        {
            get
            {
                return documentControl.IsWaiting;
            }
        }

        public void BeginWait()
        {
            documentControl.BeginWait();
        }

        public void EndWait()
        {
            documentControl.EndWait();
        }

        public void OpenView(string name, bool activate)
        {
            // Looks the name up in the document's view collection; an unknown name is ignored.
            IDocumentView viewByName = viewProvider.Views.Find(name);
            if (viewByName != null)
                OpenView(viewByName, activate);
        }

        public void CloseView(string name)
        {
            IDocumentView viewByName = viewProvider.Views.Find(name);
            if (viewByName != null)
                CloseView(viewByName);
        }

        public void OpenView(IDocumentView view, bool activate)
        {
            documentControl.a8W(view);

            // Activation happens only after the view has been handed to documentControl.
            if (activate)
            {
                ActiveView = view;
            }
        }

        public void CloseView(IDocumentView view)
        {
            documentControl.h8Q(view);
        }

        public override bool Close()
        {
            // The document service closes the document with SilentSave. If it refuses, the window
            // stays open and false is returned; otherwise base.Close decides.
            var documents = ServiceManager.Documents;

            if (!documents.CloseDocuments(new IDocument[1] { Document }, SaveOptions.SilentSave))
            {
                return false;
            }

            return base.Close();
        }

        public void SwapViews()
        {
            documentControl.H8l();
        }

        public void UpdateVisualStyle(IVisualStyleService service)
        {
            UpdateDocumentImage();
        }

        /// <summary>
        /// Swaps the hosted document. The old document loses its handlers, and the new one becomes
        /// the view provider, so it must implement IDocumentViewProvider or the cast throws. An
        /// Oj.lm gets this window as its Window plus an Initialized handler; PropertyChanged is
        /// hooked later, in OnDocumentInitialized. Caption, tooltip and image are refreshed at the
        /// end.
        /// </summary>
        internal void AttachDocument(IDocument newDocument)
        {
            IDocument document = Document;
            Document = newDocument;
            viewProvider = (IDocumentViewProvider)Document;
            documentMoniker = Document.Moniker;
            Oj.lm obj = document as Oj.lm;
            if (obj != null)
            {
                obj.Initialized -= OnDocumentInitialized;
                obj.PropertyChanged -= OnDocumentPropertyChanged;
            }

            if (newDocument is Oj.lm obj2)
            {
                obj2.Window = this;
                obj2.Initialized += OnDocumentInitialized;
            }

            OnDocumentStateChanged();
            UpdateDocumentImage();
        }

        protected override void InternalShow(bool activateWindow)
        {
            // Activating the tab can change documentControl's active view. The view active
            // beforehand is therefore saved and restored in finally, even if Activate throws.
            // Nothing is restored if no view was active.
            IDocumentView activeView = ActiveView;
            try
            {
                ((StudioDocumentManager)(object)documentManager).Activate(TabDocument);
            }
            finally
            {
                if (activeView != null)
                    ActiveView = activeView;
            }
        }

        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnDocumentStateChanged();
        }

        private static void AddContexts(IUIContextProvider provider, HashSet<string> contexts)
        {
            if (provider == null)
            {
                return;
            }

            foreach (string context in provider.Contexts)
            {
                contexts.Add(context);
            }
        }

        private void OnDocumentStateChanged()
        {
            if (Document == null)
            {
                // Logs the dispose trace and the last known moniker before the guard checks run.
                Tracer.WriteInfoLine("StudioDocumentWindow.OnDocumentStateChanged\r\n {0}\r\nmiss document {1}\r\n", disposeTrace, documentMoniker);
            }

            Guard.ArgumentNotNull(Document, "document");
            Guard.ArgumentNotNull(windowService, "windows");

            UpdateAppearance();

            Guard.ArgumentNotNull(windowService.MainForm, "windows.MainForm");
        }

        internal void UpdateAppearance()
        {
            // The caption update goes through ServiceManager.SyncInvoke. The image is refreshed at
            // the end of this method.
            SyncUpdateTextAndImage();
            uW oaz = Document as uW;
            // Tooltip precedence is a non-empty lqk() value from a uW document, then a built
            // string for IPersistFileFormat documents, then the document name. For example,
            // moniker a.sql, read-only, category Server and suffix dev give "a.sql <read-only
            // caption> (Server) - dev".
            if (oaz != null && !string.IsNullOrEmpty(oaz.lqk()))
            {
                TabDocument.Tooltip = oaz.lqk();
            }
            else if (Document is IPersistFileFormat)
            {
                var stringBuilder = new System.Text.StringBuilder(Document.Moniker);

                if (Document.ReadOnly)
                {
                    stringBuilder.Append(" ").Append(ShellSR.CaptionReadOnly);
                }

                // The category name is added only when the document has a category, the category
                // service exists and it knows that category.
                if (Document.CategoryId != Guid.Empty)
                {
                    ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
                    if (categoryService != null)
                    {
                        ICategory category = categoryService.GetCategory(Document.CategoryId);
                        if (category != null)
                        {
                            stringBuilder.Append(" (")
                                         .Append(category.Name)
                                         .Append(")");
                        }
                    }
                }

                var propertyProvider = Document as IPropertyProvider;
                if (propertyProvider != null && propertyProvider.IsPropertySupported("DocumentTooltipSuffix"))
                {
                    string suffix = (string)propertyProvider.GetProperty("DocumentTooltipSuffix");
                    if (!string.IsNullOrEmpty(suffix))
                    {
                        stringBuilder.Append(" - ").Append(suffix);
                    }
                }

                TabDocument.Tooltip = stringBuilder.ToString();
            }
            else
            {
                TabDocument.Tooltip = Document.Name;
            }

            UpdateDocumentImage();
        }

        private void UpdateDocumentImage()
        {
            // A negative ImageId leaves the tab image unchanged. When the category is known, its
            // image provider composes the tab image. Without a provider, or without a known
            // category, Image is cleared and the index from the shared image list is used.
            int imageId = Document.ImageId;
            Guid categoryId = Document.CategoryId;

            if (imageId >= 0 && categoryId != Guid.Empty)
            {
                ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
                if (categoryService != null)
                {
                    ICategory category = categoryService.GetCategory(categoryId);

                    if (category != null)
                    {
                        Image image = ServiceManager.Images.GetImage(imageId);
                        // The id is stored in the image's Tag before the image goes to the
                        // category provider.
                        image.Tag = imageId;

                        ICategoryImageProvider provider = categoryService.GetCategoryImageProviderByCategory(category.Id);

                        if (provider != null)
                        {
                            TabDocument.Image = provider.GetComplexImage(category, image, ImageLocationType.Default);
                        }
                        else
                        {
                            TabDocument.Image = null;
                            TabDocument.ImageIndex = ServiceManager.Images.GetImageIndex(imageId);
                        }

                        // Returning here skips the plain-index fallback below once a category was
                        // found.
                        return;
                    }
                }
            }

            if (imageId >= 0)
            {
                TabDocument.Image = null;
                TabDocument.ImageIndex = ServiceManager.Images.GetImageIndex(imageId);
            }
        }

        private void SyncUpdateTextAndImage()
        {
            ServiceManager.SyncInvoke.InvokeIfRequired(new Action(UpdateCaption), false);
        }

        /// <summary>
        /// Moving the tab changes whether it has a parent, which picks the caption form in
        /// UpdateCaption, so the caption is recomputed.
        /// </summary>
        private void OnTabDocumentParentChanged(object sender, DocumentEventArgs e)
        {
            SyncUpdateTextAndImage();
        }

        private void OnActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
        {
            // Raised again with this window as sender instead of the control.
            if (ActiveViewChanged != null)
            {
                ActiveViewChanged(this, oldView, newView);
            }
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (VisibleChanged != null)
            {
                VisibleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// PropertyChanged is subscribed only once the document reports initialization. Then state
        /// is refreshed and the document is passed to documentControl.v8O.
        /// </summary>
        private void OnDocumentInitialized(object sender, EventArgs e)
        {
            if (Document is Oj.lm)
            {
                ((Oj.lm)Document).PropertyChanged += OnDocumentPropertyChanged;
            }

            OnDocumentStateChanged();
            documentControl.v8O(Document);
        }

        private void UpdateCaption()
        {
            // With a parent, the name is shortened by MiscUtils.GetShortCaption relative to the
            // main form; without one, the full name is used. A modified document gets a trailing
            // "*", so "Query1" becomes "Query1*". DuplicateMnemonicChar runs last, and the result
            // goes through the Caption setter.
            string text = (TabDocument.Parent != null) ? MiscUtils.GetShortCaption(Document.Name, windowService.MainForm as Control) : Document.Name;
            if (Document.Modified)
            {
                text += "*";
            }

            Caption = FileUtils.DuplicateMnemonicChar(text);
        }
    }
}
