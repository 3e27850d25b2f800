using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
    /// <summary>
    /// The Guid fixes this service's identity for Guid-keyed lookups.
    /// </summary>
    [Guid("6CDDE24E-C371-48e8-8DDC-489ADF06AF38")]
    public interface IVsWindowService
    {
        //
        // Summary:
        //     Creating document tab flag.
        bool CreatingDocumentDialog { get; }

        //
        // Summary:
        //     Returns the IVsWindowFrame corresponding to the IDocumentWindow passed in.
        //
        // Parameters:
        //   window:
        //     The DocumentWindow we are getting the frame for.
        //
        // Returns:
        //     The corresponding frame.
        IVsWindowFrame GetWindowFrame(IDocumentWindow window);
        //
        // Summary:
        //     Creates a DocumentWindow.
        // Parameters:
        //   hierarchy:
        //     The hierarchy to create the document from if the docData does not have an IVsHierarchy
        //     as part of it when GetDocData is called.
        //
        //   itemId:
        //     The itemID in hierarchy that is used to create the IDocumentWindow if the docData
        //     does not have an IVsHierarchy as part of it when GetDocData is called.
        //
        //   fDontCreateWindow:
        //     True if the IDocumentWindow should only be initialized, but the actual calling
        //     of the windowFrame.Create method should not occur (if this is the case the caller
        //     will do that).
        //
        // Returns:
        //     The document window.
        IDocumentWindow CreateDocumentWindow(IDocument document, IVsHierarchy hierarchy, uint itemId, bool fDontCreateWindow);
        /// <summary>
        /// Takes the host's own IVsEditorFactory interface rather than a wrapper, so host factory
        /// implementations can be passed directly.
        /// </summary>
        void RegisterEditorFactory(IVsEditorFactory factory);
        /// <summary>
        /// Associates one controller with an editor factory id. The controller's methods then
        /// receive the document window they act on.
        /// </summary>
        void RegisterEditorController(Guid editorFactoryId, IEditorController controller);
    }
}
