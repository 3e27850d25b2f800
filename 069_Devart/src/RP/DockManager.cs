/*
 * Adapts the docking and bar framework to the shell. The bar manager routes character accelerators
 * into floating shell forms. The dock manager creates shell float forms and panels and hands each
 * panel its hosted window through a short-lived field. After a layout loads, it removes empty or
 * orphaned panels and links documents to tool windows. Layouts go through a serializer whose
 * helpers divide DockPanel size widths by the display scale factor on save and multiply them back
 * on load. They also skip panel caption properties on load, so saved layouts carry no
 * scale-specific widths or stale captions.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using Devart.Common;
using System.ComponentModel;
using Devart.Shell.Common.Utils;
using System.Windows.Forms;
using Devart.Shell.Studio.XtraBars.Docking2010;
using DevExpress.Utils.Serializing;
using System.Drawing;
using System.Collections.Generic;

namespace RP {
    internal class ShellBarManager : BarManager {
        public ShellBarManager() {
        }

        public ShellBarManager(IContainer container) : base(container) {
        }

        /// <summary>
        /// Only applies when the active form is a floating shell form and the key code lies in
        /// 48–90 inclusive. The key is turned into a character using the current keyboard state and
        /// the calling thread's layout, then offered to the form as a dialog character. Any failure
        /// along the way falls back to the base handling.
        /// </summary>
        protected override bool ProcessLinkAccelerator(Keys key) {
            IFloatingShellForm form = System.Windows.Forms.Form.ActiveForm as IFloatingShellForm;
            if (form != null && (int)key >= 48 && (int)key <= 90) {
                // GetKeyboardState fills a 256-byte buffer, one byte per virtual key. A return
                // value of 0 means failure.
                byte[] keyState = new byte[256];
                if (UnsafeNativeMethods.GetKeyboardState(keyState) != 0) {
                    char[] chars = new char[2];
                    uint layout = UnsafeNativeMethods.GetKeyboardLayout((uint)UnsafeNativeMethods.GetCurrentThreadId());
                    // ToUnicodeEx returns 1 only when exactly one character was produced. Dead
                    // keys and multi-character results fall through to the base handling.
                    if (UnsafeNativeMethods.ToUnicodeEx((uint)(int)key, 0, keyState, chars, 2, 0, layout) == 1 && form.ProcessDialogChar(chars[0])) {
                        return true;
                    }
                }
            }
            return base.ProcessLinkAccelerator(key);
        }
    }

    internal class ShellDockManager : DockManager {
        /// <summary>
        /// Set only for the duration of AddWindowPanel, so that CreateDockPanel, called inside
        /// base.AddPanel, can pass the window to the new panel. The finally block clears it even if
        /// AddPanel throws, so panels created any other way receive null.
        /// </summary>
        private Devart.Shell.IWindow pendingWindow;

        public ShellDockManager(IContainer container) : base(container) {
        }

        public DockPanel AddWindowPanel(DockingStyle dock, Devart.Shell.IWindow window) {
            pendingWindow = window;
            try {
                return base.AddPanel(dock);
            } finally {
                pendingWindow = null;
            }
        }

        protected override FloatForm CreateFloatForm() {
            return new ShellFloatForm();
        }

        protected override DockPanel CreateDockPanel(DockingStyle dock, bool createControlContainer) {
            return new ShellDockPanel(createControlContainer, dock, this, pendingWindow);
        }

        /// <summary>
        /// Returns the scaling serializer, so both SaveLayoutCore and RestoreLayoutCore convert
        /// DockPanel size widths.
        /// </summary>
        protected override DevExpress.Utils.Serializing.XmlXtraSerializer CreateXmlSerializer() {
            return new ScaledLayoutSerializer();
        }

        /// <summary>
        /// A Stream path is written to directly. Any other object is used as a file name through
        /// ToString, so a null path throws. Both forms use the root name "DockManager", and restore
        /// reads that same name.
        /// </summary>
        protected override bool SaveLayoutCore(XtraSerializer serializer, object path) {
            System.IO.Stream stream = path as System.IO.Stream;
            return stream != null ? serializer.SerializeObject(this, stream, "DockManager") : serializer.SerializeObject(this, path.ToString(), "DockManager");
        }

        protected override void RestoreLayoutCore(XtraSerializer serializer, object path) {
            // Without a host form, the restore silently does nothing.
            if (Form == null) {
                return;
            }
            System.IO.Stream stream = path as System.IO.Stream;
            if (stream != null) {
                serializer.DeserializeObject(this, stream, "DockManager");
            } else {
                serializer.DeserializeObject(this, path.ToString(), "DockManager");
            }
        }

        /// <summary>
        /// Does not call the base implementation. Each tool window's panel missing from the
        /// collection is hidden and added to it, so those panels are included alongside the ones
        /// already listed. Nothing happens when the manager has no panels.
        /// </summary>
        protected override void DestroyUselessPanelsOnDeserialize(ReadOnlyPanelCollection panels) {
            if (Panels.Count > 0) {
                foreach (DockPanel panel in GetToolWindowPanels().Keys) {
                    if (!panels.Contains(panel)) {
                        panel.Visible = false;
                        panels.Add(panel);
                    }
                }
            }
        }

        protected override void OnLoaded() {
            base.OnLoaded();
            // Cleanup is skipped when there are no panels or no shell windows. Otherwise every
            // panel would count as orphaned, because the tool-window map would be empty.
            if (Panels.Count == 0 || Devart.Shell.ServiceManager.Windows.Count == 0) {
                return;
            }
            Dictionary<DockPanel, Devart.Shell.IToolWindow> toolWindowPanels = GetToolWindowPanels();
            List<DockPanel> panelsToRemove = null;
            // Panels with no child panels that no tool window owns are queued for removal.
            foreach (DockPanel panel in Panels) {
                if (panel.Count == 0 && !toolWindowPanels.ContainsKey(panel)) {
                    if (panelsToRemove == null) {
                        panelsToRemove = new List<DockPanel>();
                    }
                    panelsToRemove.Add(panel);
                }
            }
            for (int i = DocumentManager.View.Documents.Count - 1; i >= 0; i--) {
                var document = DocumentManager.View.Documents[i];
                // Documents that already carry a Tag are left alone. An untagged document on a
                // tool window's panel gets that tool window as its Tag, and any other untagged
                // document's panel is queued for removal.
                if (document.Tag == null) {
                    DockPanel documentPanel = document.GetDockPanel();
                    if (toolWindowPanels.ContainsKey(documentPanel)) {
                        document.Tag = toolWindowPanels[documentPanel];
                    } else {
                        if (panelsToRemove == null) {
                            panelsToRemove = new List<DockPanel>();
                        }
                        // Several documents can share one panel, so the panel is queued only once.
                        if (!panelsToRemove.Contains(documentPanel)) {
                            panelsToRemove.Add(documentPanel);
                        }
                    }
                }
            }
            // Removal waits until both scans finish, because removing panels while enumerating
            // Panels would invalidate the enumeration.
            if (panelsToRemove != null) {
                foreach (DockPanel panel in panelsToRemove) {
                    base.RemovePanel(panel);
                }
            }
        }

        /// <summary>
        /// Maps each IDockableToolWindow's DockPanel back to the tool window. Dictionary.Add throws
        /// if two tool windows report the same panel or if a panel is null.
        /// </summary>
        private Dictionary<DockPanel, Devart.Shell.IToolWindow> GetToolWindowPanels() {
            Dictionary<DockPanel, Devart.Shell.IToolWindow> result = new Dictionary<DockPanel, Devart.Shell.IToolWindow>(Panels.Count);
            foreach (Devart.Shell.IWindow window in Devart.Shell.ServiceManager.Windows) {
                IDockableToolWindow toolWindow = window as IDockableToolWindow;
                if (toolWindow != null) {
                    result.Add(toolWindow.DockPanel, toolWindow);
                }
            }
            return result;
        }
    }

    internal class ScaledLayoutSerializer : DevExpress.Utils.Serializing.XmlXtraSerializer {
        protected override DevExpress.Utils.Serializing.Helpers.DeserializeHelper CreateDeserializeHelper(object rootObject, bool useRootObject) {
            return new ScaledDeserializeHelper(rootObject, useRootObject);
        }

        protected override DevExpress.Utils.Serializing.Helpers.SerializeHelper CreateSerializeHelper(object rootObject, bool useRootObject) {
            return new ScaledSerializeHelper(rootObject);
        }
    }

    /// <summary>
    /// Used when saving. At a scale factor of 1 it changes nothing, because IsScaledSizeProperty
    /// then returns false.
    /// </summary>
    internal class ScaledSerializeHelper : DevExpress.Utils.Serializing.Helpers.SerializeHelper {
        public ScaledSerializeHelper(object rootObject) : base(rootObject) {
        }

        protected override void SerializePropertyAsSimple(DevExpress.Utils.Serializing.Helpers.XtraPropertyInfoCollection store, object obj, System.ComponentModel.PropertyDescriptor property) {
            if (ScaledSerializationContext.IsScaledSizeProperty(obj, property.Name)) {
                Size size = (Size)property.GetValue(obj);
                // Only the width is normalized, and the result is truncated. At ScaleFactor 1.5, a
                // width of 300 is stored as 200 and a width of 301 is stored as 200. The height is
                // saved unchanged.
                size.Width = (int)(size.Width / WinUtils.ScaleFactor);
                DevExpress.Utils.Serializing.Helpers.XtraPropertyInfo info = CreateXtraPropertyInfo(property, size, false);
                store.Add(info);
            } else {
                base.SerializePropertyAsSimple(store, obj, property);
            }
        }
    }

    internal class ScaledDeserializeHelper : DevExpress.Utils.Serializing.Helpers.DeserializeHelper {
        public ScaledDeserializeHelper(object rootObject, bool useRootObject) : base(rootObject, useRootObject) {
        }

        protected override DevExpress.Utils.Serializing.Helpers.SerializationContext CreateSerializationContext() {
            return new ScaledSerializationContext();
        }
    }

    internal class ScaledSerializationContext : DevExpress.Utils.Serializing.Helpers.SerializationContext {
        /// <summary>
        /// Only OriginalSize and FloatSize on DockPanel objects qualify, matched by exact ordinal
        /// name. Save and load share this test so the two conversions stay symmetric.
        /// </summary>
        public static bool IsScaledSizeProperty(object obj, string propertyName) {
            if (WinUtils.ScaleFactor == 1) {
                return false;
            }
            return obj is DockPanel && (string.Equals(propertyName, "OriginalSize", System.StringComparison.Ordinal) || string.Equals(propertyName, "FloatSize", System.StringComparison.Ordinal));
        }

        /// <summary>
        /// On components whose type name is exactly "DockPanel", ImageIndex, Text, Header and
        /// TabText are not restored, so captions come from the live panel rather than from the
        /// saved layout.
        /// </summary>
        protected override bool CanDeserializeProperty(object obj, System.ComponentModel.PropertyDescriptor property) {
            if (property != null && property.ComponentType.Name == "DockPanel") {
                if (property.Name == "ImageIndex" || property.Name == "Text" || property.Name == "Header" || property.Name == "TabText") {
                    return false;
                }
            }
            return base.CanDeserializeProperty(obj, property);
        }

        protected override bool CustomDeserializeProperty(DevExpress.Utils.Serializing.Helpers.DeserializeHelper helper, object obj, System.ComponentModel.PropertyDescriptor property, DevExpress.Utils.Serializing.Helpers.XtraPropertyInfo propertyInfo) {
            if (IsScaledSizeProperty(obj, propertyInfo.Name)) {
                // The converter must be attached before ValueToObject can turn the stored value
                // into a Size.
                propertyInfo.SetObjectConverterImpl(helper.ObjectConverterImpl);
                Size size = (Size)propertyInfo.ValueToObject(property.PropertyType);
                // This reverses the save-time division through WinUtils.Scale. At 1.5 a stored 200
                // becomes 300. The scaled value replaces propertyInfo.Value before the base
                // applies it.
                size.Width = WinUtils.Scale(size.Width);
                propertyInfo.Value = size;
            }
            return base.CustomDeserializeProperty(helper, obj, property, propertyInfo);
        }
    }


    internal class ShellDockPanel : DockPanel {
        /// <summary>
        /// Created only when the panel hosts a window, and disposed together with the panel.
        /// </summary>
        private pEy windowHook;
        private readonly Devart.Shell.IWindow hostedWindow;

        public ShellDockPanel(bool createControlContainer, DockingStyle dock, DockManager manager, Devart.Shell.IWindow window) : base(createControlContainer, dock, manager) {
            hostedWindow = window;
            // Tag also holds the hosted window, so code reading Tag sees the same object as the
            // Window property.
            base.Tag = window;
            if (window != null) {
                windowHook = new pEy(this, window);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                windowHook?.Dispose();
                windowHook = null;
            }
            base.Dispose(disposing);
        }

        public Devart.Shell.IWindow Window {
            get { return hostedWindow; }
        }

        protected override void WndProc(ref Message m) {
            // Runs before the base handling, and only when focus is outside the panel. The panel
            // takes focus first so that the following selection starts from inside this panel.
            if (m.Msg == 33 && !ContainsFocus) {
                Focus();
                // Need to select next control on the same dock panel.
                SelectNextControl(this, true, false, true, true);
            }
            base.WndProc(ref m);
        }
    }

    /// <summary>
    /// The active window is held in a FloatingFormWindowTracker. The explicit IFloatingShellForm
    /// members expose the form's state and its protected dialog-character processing to shell code
    /// such as ShellBarManager.
    /// </summary>
    internal class ShellFloatForm : FloatForm, IFloatingShellForm, System.Windows.Forms.IContainerControl, System.Windows.Forms.IWin32Window, IEscapeHandler {
        public Devart.Shell.IWindow ActiveWindow {
            get {
                return activeWindowTracker.IXO();
            }
            set {
                // Reads and writes both go to the tracker through IXO and KX1. The form stores no
                // copy of its own.
                activeWindowTracker.KX1(value);
            }
        }

        bool IFloatingShellForm.ProcessDialogChar(char charCode) {
            // Makes the protected Form.ProcessDialogChar reachable through the interface, which is
            // how ShellBarManager delivers translated accelerator characters.
            return base.ProcessDialogChar(charCode);
        }

        protected override void OnActivated(System.EventArgs e) {
            base.OnActivated(e);
            // The tracker's EXv is called only after the base activation handling has run.
            activeWindowTracker.EXv();
        }
        private FloatingFormWindowTracker activeWindowTracker = new FloatingFormWindowTracker();
        bool IFloatingShellForm.IsHandleCreated { get { return IsHandleCreated; } }
        bool IFloatingShellForm.IsDisposed { get { return IsDisposed; } }
        bool IFloatingShellForm.Visible { get { return Visible; } }
        System.Windows.Forms.FormWindowState IFloatingShellForm.WindowState { get { return this.WindowState; } }

        void IFloatingShellForm.Activate() {
            Activate();
        }
    }
}
