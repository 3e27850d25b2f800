/*
 * Finds the designer host behind the active Visual Studio document through the DTE automation
 * model, and uses it to add assembly references to the project that owns the designed item.
 * GetDesignerHost walks the visible windows of the active document. It takes an IDesignerHost
 * straight from a window's object. For an HTML window, it asks the current tab's OLE service
 * provider for a DesignSurface and returns its component container. AddReference starts from that
 * host, so it returns false whenever no host is found. Unload and OnWindowClosing work on the
 * window-closing subscription and on the x53 collection.
 */
namespace yH {
    using Devart.Shell.Utils;
    using EnvDTE;
    using System;
    using System.ComponentModel.Design;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using VSLangProj;
    using VsWebSite;
    
    /// <summary>
    /// Every lookup depends on dte; while it is null, GetDesignerHost returns null and AddReference
    /// returns false.
    /// </summary>
    internal class DteDesignerEnvironment : Ig {
        private _DTE dte;
        private WindowEvents windowEvents;
        /// <summary>
        /// The delegate is kept in a field so that Unload can remove the same instance it
        /// subscribed.
        /// </summary>
        private _dispWindowEvents_WindowClosingEventHandler windowClosingHandler;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Unload() {
            if (windowEvents != null) {
                // ComAwareEventInfo is needed because windowEvents is a COM event source, not a
                // plain .NET event.
                new ComAwareEventInfo(typeof(_dispWindowEvents_Event), "WindowClosing").RemoveEventHandler(windowEvents, windowClosingHandler);
            }
            // Clearing both fields makes a repeated Unload skip the removal.
            windowEvents = null;
            windowClosingHandler = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool AddReference(Assembly asm) {
            IDesignerHost host = GetDesignerHost();
            // The project item comes from the designer host's services, not from DTE selection.
            ProjectItem service = host != null ? (ProjectItem)host.GetService(typeof(ProjectItem)) : null;
            if (service != null) {
                dynamic projectObject = service.ContainingProject.Object;
                if (projectObject != null) {
                    try {
                        string name = asm.FullName;
                        // Keeps only the text before the first comma, so a full name like "Name,
                        // Version=…, Culture=…" becomes "Name" for VSProject references.
                        name = name.Substring(0, name.IndexOf(","));
                        ((VSProject)projectObject).References.Add(name);
                        return true;
                    } catch (InvalidCastException) {
                        try {
                            ((VSWebSite)projectObject).References.AddFromGAC(asm.FullName);
                            return true;
                        } catch (InvalidCastException) {
                        }
                    }
                }
            }
            // Reached when there is no host, no project item or project object, or neither cast
            // applies.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override IDesignerHost GetDesignerHost() {
            if (dte == null) {
                return null;
            }
            try {
                Document activeDocument = dte.ActiveDocument;
                if (activeDocument != null) {
                    // The first visible window that yields a host, or that reaches a service
                    // pointer, decides the result.
                    foreach (Window window in activeDocument.Windows) {
                        if (window.Visible) {
                            if (window.Object is IDesignerHost) {
                                return ((IDesignerHost)window.Object);
                            }
                            if (window.Object is HTMLWindow) {
                                object obj2 = null;
                                try {
                                    obj2 = ((HTMLWindow)window.Object).CurrentTabObject;
                                } catch (Exception e) {
                                    Tracer.WriteException(e);
                                }
                                if ((obj2 != null)) {
                                    Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider = obj2 as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
                                    if ((provider != null)) {
                                        // The same GUID is passed as both the service id and the
                                        // interface id.
                                        Guid rguidService = designerHostGuid;
                                        Guid riid = designerHostGuid;
                                        IntPtr ppvObject;
                                        provider.QueryService(ref rguidService, ref riid, out ppvObject);
                                        if (ppvObject != IntPtr.Zero) {
                                            obj2 = Marshal.GetObjectForIUnknown(ppvObject);
                                            // This releases the reference that QueryService added.
                                            // The runtime wrapper from GetObjectForIUnknown holds
                                            // its own.
                                            Marshal.Release(ppvObject);
                                            DesignSurface surface = obj2 as DesignSurface;
                                            // A non-DesignSurface result ends the search with null
                                            // instead of trying later windows.
                                            if (surface == null) {
                                                return null;
                                            }
                                            return (surface.ComponentContainer as IDesignerHost);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } catch (Exception e) {
                // Any other automation or COM failure is traced and becomes a null result.
                Tracer.WriteException(e);
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnWindowClosing(Window window) {
            foreach (Pv info in x53) {
                // Entries are matched by reference against the closing window's object.
                if (info.w5k() == window.Object) {
                    a5e(new DesignerEventArgs(info.w5k()));
                    x53.Remove(info);
                    // Only the first matching entry is reported to a5e and removed.
                    break;
                }
            }
        }

        /// <summary>
        /// Shared by every instance and used only in the QueryService call above.
        /// </summary>
        private static Guid designerHostGuid = new Guid("7494682A-37A0-11D2-A273-00C04F8EF4FF");
    }
}
