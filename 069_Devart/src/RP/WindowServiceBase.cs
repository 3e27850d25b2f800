/*
 * Base for the shell window service. It keeps an observable list of windows and tracks the active
 * window and the last active document window. It raises creation, readiness, activation,
 * view-change and close events. Setting ActiveWindow runs a fixed activation sequence while UI
 * contexts are suspended. Tool window descriptors come from MEF exports; SaveToCache writes them
 * to a stream, and LoadFromCache reads them back and has the subclass build each window through
 * CreateToolWindow. Subclasses supply window creation and may override IsFormLoaded, Layout and
 * the raise methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces.Behavior;

namespace RP {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = @"This is a service class and it conforms to the general naming convention.")]
    internal abstract class WindowServiceBase : IWindowService, IEnumerable<IWindow>, ICacheable
    {
        /// <summary>
        /// Protected, so subclasses can write it directly and skip the activation sequence in the
        /// ActiveWindow setter.
        /// </summary>
        protected IWindow activeWindow;
        
        /// <summary>
        /// When true, ActiveWindow changes still notify documents and tool controls but raise no
        /// WindowActivated or WindowDeactivated events.
        /// </summary>
        bool suppressActivationEvents;

        ObservableCollection<IWindow> windows;

        protected WindowServiceBase() {
            Windows = new ObservableCollection<IWindow>();
        }

        #region Events
        
        public event WindowEventHandler WindowCreated;
       
        public event WindowEventHandler WindowClosed;

        public event WindowEventHandler WindowReady;

        public event DocumentWindowEventHandler WindowActiveViewChanged;
        
        public event WindowEventHandler WindowActivated;

        public event WindowEventHandler WindowDeactivated;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets number of windows.
        /// </summary>
        public int Count {
			get {
				return Windows.Count;
			}
		}

        IWindow activeDocumentWindow;
        /// <summary>
        /// Gets the active document window.
        /// </summary>
        /// <value>The active document window.</value>
        public virtual IWindow ActiveDocumentWindow {
            get {
                return activeDocumentWindow;
            }
            
            private set {
                activeDocumentWindow = value;
            }
        }
		
        /// <summary>
        /// Gets the active window.
        /// </summary>
        public virtual IWindow ActiveWindow {
            // Can be any window type; ActiveDocumentWindow holds only the most recent document
            // window.
            get {
                return activeWindow;
            }
            
            protected set {
                // Runs only for a real change and once IsFormLoaded is true; otherwise the
                // assignment is dropped.
                if(!ReferenceEquals(activeWindow, value) && IsFormLoaded) {
                    // The previous window is saved before the field changes so it can receive the
                    // deactivation event afterwards.
                    IWindow window = activeWindow;
                    ((ISuspendable)ServiceManager.UIContexts).Suspend();
                    try {
                        // The field is updated before the events, so handlers of both events
                        // already see the new ActiveWindow.
                        activeWindow = value;
                        if(activeWindow is IDocumentWindow) {
                            // Activating a tool window leaves ActiveDocumentWindow pointing at the
                            // last document window.
                            ActiveDocumentWindow = activeWindow;
                        }
                        if(!SuppressActivationEvents && window != null) {
                            OnWindowDeactivated(window);
                        }
                        IDocumentWindow wnd = value as IDocumentWindow;
                        // The document is notified only if it implements IDocumentInteraction.
                        if(wnd != null) {
                            ((wnd.Document as IDocumentInteraction))?.OnActivate();
                        }
                        else if(value is IToolWindow toolWindow) {
                            if(toolWindow.HostedControl != null || IsFormLoaded) {
                                (toolWindow.HostedControl as IToolWindowControlInteraction)?.OnToolWindowActivated();
                            }
                        }
                        if(!SuppressActivationEvents && value != null) {
                            OnWindowActivated(value);
                        }
                    }
                    finally {
                        ((ISuspendable)ServiceManager.UIContexts).Resume();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the owner window for dialog.
        /// </summary>
        public IWin32Window DialogOwner {
            get {
                Form activeForm = null;
                // Only forms owned by the calling thread that can take focus qualify. The form
                // that contains focus wins; if none does, the last qualifying form is used. For
                // example, with forms A, B (focused), C the result is B.
                foreach(Form form in Application.OpenForms) {
                    if(!form.InvokeRequired && form.CanFocus) {
                        activeForm = form;
                        if(form.ContainsFocus) {
                            break;
                        }
                    }
                }
                if(activeForm != null) {
                    return activeForm;
                }

                // Fallbacks: off the UI thread this throws; otherwise the main window is used if
                // its handle exists, else null.
                if (((ISynchronizeInvoke)ServiceManager.SyncInvoke).InvokeRequired)
                    throw new InvalidOperationException("Can not obtain dialog owner from the secondary thread.");
                if (ServiceManager.MainWindow.Handle != IntPtr.Zero)
                    return ServiceManager.MainWindow;
                return null;
            }
        }
		
		/// <summary>
        /// Gets or sets the windows layout.
        /// </summary>
        /// <value>The layout.</value>
        public virtual WindowsLayout Layout {
			// The base implementation keeps no layout: the getter returns the default and the
			// setter drops the value.
			get {
				return default(WindowsLayout);
			}
			
			set {
			}
        }
        #endregion

        #region Protected Properties
        
        protected bool SuppressActivationEvents {
            get {
                return suppressActivationEvents;
            }
            
            set {
                suppressActivationEvents = value;
            }
        }

        bool isInitialized;
        protected bool IsInitialized {
            get {
                return isInitialized;
            }
            
            private set {
                isInitialized = value;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether the main form is loaded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if main form is loaded; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool IsFormLoaded {
            get {
                // The base always reports loaded, so the ActiveWindow guard passes; subclasses can
                // override it to hold off activation until their form exists.
                return true;
            }
        }

        protected ObservableCollection<IWindow> Windows {
            get {
                return windows;
            }
            
            private set {
                windows = value;
            }
        }
        #endregion
        #region IEnumerable Members
        #pragma warning disable SA1307
        public System.Collections.Generic.IEnumerator<IWindow> GetEnumerator(){
            return Windows.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator(){
            return Windows.GetEnumerator();
        }
        #pragma warning restore SA1307
		
        #endregion

        #region Public Methods
        /// <summary>
        /// Searches the tool window by specified id.
        /// </summary>
        /// <param name="id">Guid id of tool window.</param>
        /// <returns>tool window.</returns>
        public virtual IToolWindow FindToolWindow(Guid id) {
            // Linear scan returning the first tool window with a matching ID, or null.
            int count = Windows.Count;
            for(int i = 0; i < count; i++) {
                IToolWindow tw = Windows[i] as IToolWindow;
                if(tw != null && tw.ID == id) {
                    return tw;
                }
            }
            return null;
        }
        
        public void Load() {}
        
        public virtual void Unload() {
            // Every window is cast to IDisposable and disposed before the list is cleared; no
            // close events are raised.
            for(int i = 0, count = Windows.Count; i < count; ++i) {
                ((IDisposable)Windows[i]).Dispose();
            }
            Windows.Clear();
        }
		#endregion
		
        #region Protected Methods
        /// <summary>
        /// Raises the window ready event.
        /// </summary>
        protected virtual void OnWindowReady(IWindow wnd) {
            if(WindowReady != null) {
                WindowReady(wnd);
            }
        }
        
        /// <summary>
        /// Raises the window closed event.
        /// </summary>
        protected virtual void OnWindowClosed(IWindow window) {
            // Cleared before the event so handlers do not see a closed window as the active
            // document window; ActiveWindow itself is not touched.
            if(ReferenceEquals(ActiveDocumentWindow, window)) {
                ActiveDocumentWindow = null;
            }
            if(WindowClosed != null) {
                WindowClosed(window);
            }
		}
		
		protected virtual void Initialize() {
			IsInitialized = true;
		}
        
        protected void OnWindowActivated(IWindow window) {
            if(WindowActivated != null) {
                WindowActivated(window);
            }
        }
        
        protected void OnWindowDeactivated(IWindow window) {
            if(WindowDeactivated != null) {
                WindowDeactivated(window);
            }
        }
		
		protected void OnWindowCreated(IWindow wnd) {
			if(WindowCreated != null) {
                WindowCreated(wnd);
            }
		}
        
        protected void UpdateStatusBar(IWindow window) {
            // The status bar is cleared first, then an IStatusBarUser is sought in priority order.
            // For document windows the order is the active view's control, then the document, then
            // a dependent document's parent. For tool windows it is the hosted control.
            ServiceManager.StatusBar.Clear();
            IStatusBarUser statusUser = null;
            IDocumentWindow documentWindow = window as IDocumentWindow;
            if(documentWindow != null) {
                if(documentWindow.ActiveView != null) {
                    statusUser = documentWindow.ActiveView.Control as IStatusBarUser;
                }
                if(statusUser == null) {
                    statusUser = documentWindow.Document as IStatusBarUser;
                }
                if(statusUser == null && documentWindow.Document is IDependedDocument) {
                    statusUser = ((documentWindow.Document as IDependedDocument)?.ParentDocument) as IStatusBarUser;
                }
            }
            else {
                IToolWindow tool = window as IToolWindow;
                if(tool != null && tool.HostedControl != null) {
                    statusUser = tool.HostedControl as IStatusBarUser;
                }
            }
            AsyncOperationService operationService = null;
            // When the async operation service is loaded it is asked to WaitCancel(false) instead
            // of the Ready text being set.
            if(ServiceManager.IsServiceLoaded<IAsyncOperationService>()) {
                operationService = (AsyncOperationService)ServiceManager.AsyncOperations;
            }
            if(operationService != null) {
                operationService.WaitCancel(false);
            }
            else {
                ServiceManager.StatusBar.SetText(GlossaryRes.Ready);
            }
            // The chosen user fills the status bar only if it opts in through UseStatusBar.
            if(statusUser != null && statusUser.UseStatusBar) {
                statusUser.SetInfo();
            }
        }
        
        protected void OnActiveViewChanged(IDocumentWindow wnd, IDocumentView prev, IDocumentView newView) {
            if(WindowActiveViewChanged != null) {
                WindowActiveViewChanged(wnd, prev, newView);
            }
        }
        #endregion

        #region Implementation
		/// <summary>
		/// Creates the document window.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <returns>instance of document window.</returns>
		public abstract IDocumentWindow CreateDocumentWindow(IDocument document);

		protected abstract IToolWindow CreateToolWindow(ToolWindowDescriptor descriptor);
        
        public void DiscardLoadedData() {
            // Walks backwards so RemoveAt does not shift windows that still have to be visited;
            // only tool windows are disposed and removed, document windows stay.
            for(int i = Windows.Count - 1; i >= 0; i--) {
                if(!(Windows[i] is IToolWindow)) {
                    continue;
                }
                if(Windows[i] != null) {
                    ((IDisposable)Windows[i]).Dispose();
                }
                Windows.RemoveAt(i);
            }
        }

        /// <summary>
        /// Creates tool windows from tool information stream.
        /// </summary>
        /// <param name="stream">The stream with toolWindow data.</param>
        public virtual void LoadFromCache(Stream stream){
            // Initialize runs at most once, before the first cached tool window is created.
            if(!IsInitialized) {
                Initialize();
            }
            // The stream starts with a record count, then for each record a Guid, type name,
            // caption, image id, restore-visibility flag and pinned flag. This must match the
            // order SaveToCache writes.
            int count = StreamHelper.ReadInt(stream);
            for(int i = 0; i < count; i++) {
                ToolWindowDescriptor descriptor = new ToolWindowDescriptor {
                    Id = StreamHelper.ReadGuid(stream)
                };
                descriptor.TypeName = StreamHelper.ReadString(stream);
                descriptor.Caption = StreamHelper.ReadString(stream);
                // The stored image id is turned into an image index here, so descriptor.ImageId
                // holds an index after loading.
                descriptor.ImageId = ServiceManager.Images.GetImageIndex(StreamHelper.ReadInt(stream));
                descriptor.RestoreVisibility = StreamHelper.ReadBool(stream);
                descriptor.Pinned = StreamHelper.ReadBool(stream);
                CreateToolWindow(descriptor);
            }
        }
        /// <summary>
        /// Writes tool window information into stream.
        /// </summary>
        /// <param name="stream">The stream to fill with data.</param>
        public void SaveToCache(Stream stream) {
            // Descriptors come from MEF exports, not from the open Windows list, so the cache
            // describes every exported tool window.
            List<ToolWindowDescriptor> toolWindows = GetToolWindowDescriptors();
            // The count is written first so LoadFromCache knows how many records follow.
            StreamHelper.WriteInt(stream, toolWindows.Count);
            foreach(ToolWindowDescriptor desc in toolWindows) {
                StreamHelper.WriteGuid(stream, desc.Id);
                StreamHelper.WriteString(stream, desc.TypeName);
                StreamHelper.WriteString(stream, desc.Caption);
                StreamHelper.WriteInt(stream, desc.ImageId);
                StreamHelper.WriteBool(stream, desc.RestoreVisibility);
                StreamHelper.WriteBool(stream, desc.Pinned);
            }
        }
        
        private List<ToolWindowDescriptor> GetToolWindowDescriptors() {
            List<ToolWindowDescriptor> result = new List<ToolWindowDescriptor>();
            // Returns an empty list when the MEF service reports no exports.
            IEnumerable<IExportDefinition> exportInfos = ServiceManager.GetService<IMefService>().GetExports<IToolWindowControl>();
            if(exportInfos == null)
                return result;
            foreach(IExportDefinition info in exportInfos) {
                // The Id metadata must be a valid Guid string; new Guid throws otherwise.
                Guid id = new Guid(info.GetProperty<string>("Id"));
                int imageId = info.GetProperty<int>("ImageId");
                string res = info.GetProperty<string>("Resource");
                string propName = info.GetProperty<string>("Name");
                // The caption is resolved from the named resource and property given in the export
                // metadata.
                string caption = StringResourceAttribute.GetValue(res, propName);
                // Missing metadata defaults to visible on restore and not pinned.
                bool restoreVisibility = true;
                if(info.ContainsProperty("RestoreVisibility")) {
                    restoreVisibility = info.GetProperty<bool>("RestoreVisibility");
                }
                bool pinned = false;
                if(info.ContainsProperty("Pinned")) {
                    pinned = info.GetProperty<bool>("Pinned");
                }
                result.Add(new ToolWindowDescriptor( ) {
                    Id = id,
                    TypeName = info.Type,
                    Caption = caption,
                    ImageId = imageId,
                    RestoreVisibility = restoreVisibility,
                    Pinned = pinned
                });
            }
            return result;
        }
        #endregion
    }
}
