/*
 * Opens files in Visual Studio's editor system. The shell calls CreateEditorInstance to open or
 * create a file. The factory then picks a factory id, may ask for a text encoding, creates the
 * document through ServiceManager.Documents, and hosts it in a new document window whose editor
 * object is handed back. Subclasses change the factory id, the encoding choice and the extension
 * list through three virtual hooks. The second class replaces the encoding hook with a dialog, and
 * detects the encoding from the file when none is picked.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs {
    public class VsBaseEditorFactory : IVsEditorFactory {
        /// <summary>
        /// Hierarchy property id read in CreateEditorInstance; a non-empty GUID stored there for
        /// the item overrides the id from GetEditorFactoryId.
        /// </summary>
        private const int EditorFactoryGuidPropId = -4010;

        /// <summary>
        /// Stored by SetSite for use by derived factories; nothing in this class reads it.
        /// </summary>
        protected Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider;

        /// <summary>
        /// The default has no mapping, so Guid.Empty reaches CreateDocument unless the project
        /// supplies an id.
        /// </summary>
        protected virtual Guid GetEditorFactoryId(string moniker) {
            return Guid.Empty;
        }

        /// <summary>
        /// Called only when an existing file is opened, never for a new one. Returning false ends
        /// the open quietly. A null encoding is passed to CreateDocument as is.
        /// </summary>
        protected virtual bool ChooseFileEncoding(string filePath, bool silent, out Encoding encoding) {
            encoding = null;
            return true;
        }
        /// <summary>
        /// The default is an empty list; overrides return their own.
        /// </summary>
        public virtual string[] GetExtensions() {
            return new string[0];
        }

        #region IVsEditorFactory Members
        int IVsEditorFactory.CreateEditorInstance(uint createFlags, string docName, string physicalView, IVsHierarchy hier, uint itemid, IntPtr punkDocDataExisting, out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string editorCaption, out Guid cmdUI, out int pgrfCDW) {
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            editorCaption = string.Empty;
            cmdUI = Guid.Empty;
            pgrfCDW = 0;

            // Only fresh document data is supported, so any existing doc data is rejected as
            // incompatible.
            if (punkDocDataExisting != IntPtr.Zero) {
                return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
            }
            // The request is rejected when neither open-file nor open-as-new is set, for example
            // when the flags hold only CEF_SILENT.
            if ((createFlags & (uint)(__VSCREATEEDITORFLAGS.CEF_OPENFILE | __VSCREATEEDITORFLAGS.CEF_OPENASNEW)) == 0) {
                return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
            }
            bool silent = (createFlags & (uint)__VSCREATEEDITORFLAGS.CEF_SILENT) != 0;

            Guid factoryId = GetEditorFactoryId(docName);
            Guid factoryIdFromProj;
            // The project's value wins only if the call succeeds (non-negative HRESULT) and
            // returns a non-empty GUID.
            if (hier.GetGuidProperty(itemid, EditorFactoryGuidPropId, out factoryIdFromProj) >= 0 && factoryIdFromProj != Guid.Empty) {
                factoryId = factoryIdFromProj;
            }

            IDocument doc = null;
            bool createEmpty = ( createFlags & (uint)__VSCREATEEDITORFLAGS.CEF_OPENASNEW ) != 0;
            INode node = VsProjUtil.HierItemId2Node(hier, itemid);
            Encoding encoding = null;
            if (!createEmpty) {
                try {
                    if (!ChooseFileEncoding(docName, silent, out encoding)) {
                        // A declined or cancelled choice sets pgrfCDW to 1 and returns S_OK, so
                        // the open stops without being reported as an error.
                        pgrfCDW = 1;
                        return VSConstants.S_OK;
                    }
                } catch (OperationAbortedException) {
                    pgrfCDW = 1;
                    return VSConstants.S_OK;
                } catch (OperationCanceledException) {
                    pgrfCDW = 1;
                    return VSConstants.S_OK;
                } catch (Exception ex) {
                    ServiceManager.HandleException(this, ex);
                    return VSConstants.E_FAIL;
                }
            }
            try {
                doc = ServiceManager.Documents.CreateDocument(docName, null, factoryId, createEmpty, encoding, node == null ? null : node.ParentHierarchy, node);
            } catch (MessageException me) {
                ServiceManager.HandleException(this, me);
                if (me == null) {
                    return VSConstants.E_FAIL;
                }
            } catch (Exception) {
                return VSConstants.E_FAIL;
            }
            // A null document is handled like a cancel, and so is a MessageException that was
            // already reported, since doc stays null in that case.
            if (doc == null) {
                pgrfCDW = 1;
                return VSConstants.S_OK;
            }
            // A new document is saved under its own file name and reloaded from it before its
            // window is created.
            if (createEmpty && doc is IPersistFileFormat) {
                (doc as IPersistFileFormat).Save((doc as IPersistFileFormat).FileName, 0, false);
                doc.Reload((doc as IPersistFileFormat).FileName);
            }
            // A document that already has a window is not shown twice; the shell gets
            // VS_E_PROJECTALREADYEXISTS.
            if (doc.Window != null) {
                return VSConstants.VS_E_PROJECTALREADYEXISTS;
            }
            object window = ((IVsWindowService)ServiceManager.Windows).CreateDocumentWindow(doc, hier, itemid, true);
            IVsDocumentWindow docWindow = window as IVsDocumentWindow;
            // The editor object is marshalled to IUnknown for both out pointers, and the command
            // UI GUID comes from the concrete window class.
            if (docWindow != null && docWindow.Editor != null) {
                ppunkDocView = Marshal.GetIUnknownForObject(docWindow.Editor);
                ppunkDocData = Marshal.GetIUnknownForObject(docWindow.Editor);
                cmdUI = ((global::VsDocumentWindow)docWindow).GetCmdUiGuid();
                return VSConstants.S_OK;
            } else {
                doc = null;
                return VSConstants.E_FAIL;
            }
        }
        int IVsEditorFactory.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp) {
            this.serviceProvider = sp;
            return VSConstants.S_OK;
        }
        int IVsEditorFactory.Close() {
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Only the Code and Designer logical views map to a named physical view. Any other view
        /// gets an empty string and still returns S_OK.
        /// </summary>
        int IVsEditorFactory.MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView) {
            pbstrPhysicalView = string.Empty;

            if (rguidLogicalView == VSConstants.LOGVIEWID_Code || rguidLogicalView == VSConstants.LOGVIEWID_Designer) {
                if (rguidLogicalView == VSConstants.LOGVIEWID_Code) {
                    pbstrPhysicalView = "Code";
                } else {
                    pbstrPhysicalView = "Design";
                }
            }
            return VSConstants.S_OK;
        }
        #endregion
    }

    public class VsBaseEditorFactoryWithEncoding : VsBaseEditorFactory {
        protected override bool ChooseFileEncoding(string filePath, bool silent, out Encoding encoding) {
            encoding = null;
            // Silent opens skip the dialog and keep a null encoding.
            if (silent)
                return true;

            using (Devart.Shell.Forms.ChooseFileEncodingDialog ff = new Devart.Shell.Forms.ChooseFileEncodingDialog()) {
                // encoding is still null here, so the dialog opens with no preset.
                ff.Encoding = encoding;
                ff.Path = filePath;
                DialogResult res = ff.ShowDialog(ServiceManager.Windows.DialogOwner);
                switch (res) {
                    case System.Windows.Forms.DialogResult.OK:
                        encoding = ff.Encoding;
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        return false;
                    default:
                        throw new InvalidOperationException(string.Format("Unexprected dialog result '{0}'", res));
                }
            }
            // When OK is pressed but no encoding is picked, the file's encoding is detected
            // instead.
            if (encoding == null) {
                encoding = FileUtils.GetFileEncoding(filePath);
            }
            return true;
        }
    }
}
