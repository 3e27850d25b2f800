/*
 * Editor hook: for a document window it returns the editor type and command UI GUIDs, and it may
 * turn a keyboard message into a command.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.Shell.Vs
{
    public interface IEditorController
    {
        Guid GetEditorTypeGuid(IDocumentWindow documentWindow);
        Guid GetCmdUIGuid(IDocumentWindow documentWindow);
        bool TranslateAccelerator(IDocumentWindow documentWindow, MSG m, out Guid cmdSetId, out uint cmdId);
    }
}
