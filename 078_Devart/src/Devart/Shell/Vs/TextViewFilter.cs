/*
 * Customizes the Visual Studio language-service view filter for editor buffers that carry objects
 * attached as user data. It reads an ITextEditor, a TextEditorType and an IDocument from the
 * buffer to decide read-only state and command visibility. It also runs two shell commands itself
 * by opening the snippet browser.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using Microsoft.VisualStudio;

using Microsoft.VisualStudio.Package;

namespace Devart.Shell.Vs
{
  public class TextViewFilter : ViewFilter
  {
    /// <summary>
    /// Bit values combined with OR to build the status returned from QueryCommandStatus.
    /// </summary>
    private static int OLECMDF_SUPPORTED = 1;
    private static int OLECMDF_ENABLED = 2;
    private static int OLECMDF_INVISIBLE = 16;

    public TextViewFilter(CodeWindowManager mgr, IVsTextView view) :
      base(mgr, view)
    {
    }

    protected override bool IsTextEditorReadonly
    {
      get
      {
        IVsTextLines i = Source.GetTextLines();
        // A buffer with no ITextEditor attached is never treated as read-only.
        ITextEditor te = VsHelper.GetUserData(i, typeof(ITextEditor).GUID) as ITextEditor;

        // Check if this is ITextEditor
        if (te == null)
          return false;

        return te.ReadOnly;
      }
    }

    public override bool HandlePreExec(ref Guid guidCmdGroup, uint nCmdId, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      if (guidCmdGroup == GuidList.ShellCmdSet)
      {
        // Command 387 opens the browser in Surround With mode, and 386 opens it in Insert Snippet
        // mode.
        if (nCmdId == 386 || nCmdId == 387)
        {
          bool surroundsWith = (nCmdId == 387);
          string Title = surroundsWith ? "Surround With" : "Insert Snippet";
          string[] Kinds = { surroundsWith ? "SurroundsWith" : "Expansion" };

          ExpansionProvider EP = GetExpansionProvider();
          if (TextView != null && EP != null)
          {
            EP.DisplayExpansionBrowser(TextView, Title, Kinds, false, null, false);
          }

          // Returns true even when no browser opens, so the base handler never runs these two
          // commands.
          return true;
        }
      }

      return base.HandlePreExec(ref guidCmdGroup, nCmdId, nCmdexecopt, pvaIn, pvaOut);
    }

    protected override int QueryCommandStatus(ref Guid guidCmdGroup, uint nCmdId)
    {
      if (guidCmdGroup == GuidList.ShellCmdSet)
      {
        IVsTextLines i = Source.GetTextLines();

        ITextEditor te = VsHelper.GetUserData(i, typeof(ITextEditor).GUID) as ITextEditor;
        // Null when no TextEditorType is stored for the buffer.
        TextEditorType? editorType = VsHelper.GetUserData(i, typeof(TextEditorType).GUID) as TextEditorType?;
        bool hasDocument = VsHelper.GetUserData(i, typeof(IDocument).GUID) is IDocument;

        if (nCmdId == 384)
        {
          // Check if this is an inplaced editor
          if (te != null && (bool)((IPropertyProvider)te).GetProperty("Inplaced"))
            return 0;
          
          // With a document, the status is 1|2 = 3 (enabled). Without one, it is 1|16 = 17
          // (hidden).
          return OLECMDF_SUPPORTED | (hasDocument ? OLECMDF_ENABLED : OLECMDF_INVISIBLE);
        }
        else if (nCmdId == 386 || nCmdId == 387)
        {
          int result = OLECMDF_SUPPORTED;
          // A missing TextEditorType is null, not Code, so the snippet commands stay hidden.
          if (editorType != TextEditorType.Code || (te != null && te.ReadOnly))
            result |= OLECMDF_INVISIBLE;
          else
            result |= OLECMDF_ENABLED;

          return result;
        }
      }
      
      return base.QueryCommandStatus(ref guidCmdGroup, nCmdId);
    }
  }
}
