/*
 * Builds a standalone Visual Studio text editor from a buffer adapter and a view adapter, hosts it
 * in WPF, and puts itself at the front of the view's command chain. The constructor runs
 * CreateEditor, which also subscribes Editor_Changed to the data buffer. That handler clears error
 * tokens and sets the modified flag on every edit, and SetText resets the flag afterwards. Exec
 * and QueryStatus handle the context-menu and margin-click commands and pass every other command
 * to the filter that was next in the chain. Dispose undoes the subscription and the filter and
 * closes the host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.LinqInsight;
using Devart.LinqInsight.VSPackage;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Language.StandardClassification;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using ErrorHandler = Microsoft.VisualStudio.ErrorHandler;
using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using OLECMD = Microsoft.VisualStudio.OLE.Interop.OLECMD;
using OLECMDF = Microsoft.VisualStudio.OLE.Interop.OLECMDF;

namespace TextViewSupport
{
  internal sealed class TextViewCommandFilter : IOleCommandTarget, IDisposable
  {
    /// <summary>
    /// Bit in the IVsTextLines state flags that IsReadOnly tests and toggles; all other bits are
    /// preserved.
    /// </summary>
    private const uint ReadOnlyStateFlag = 1;
    /// <summary>
    /// Command id in the VSStd2K group that Exec treats as a margin click, whose input carries a
    /// line number and a margin value.
    /// </summary>
    private const uint MarginClickCommandId = 113;
    /// <summary>
    /// Passed unchanged as the flags argument of IVsTextView.Initialize in CreateEditor.
    /// </summary>
    private const uint InitViewFlags = 0x308000;
    /// <summary>
    /// These two property ids are set on the view master-settings category in CreateEditor, this
    /// one to true and the next to false.
    /// </summary>
    private const VSEDITPROPID EnabledViewSetting = unchecked((VSEDITPROPID)(-65537));
    private const VSEDITPROPID DisabledViewSetting = unchecked((VSEDITPROPID)(-131075));

    private ITextBuffer m_TextBuffer;
    private IVsTextLines m_Lines;
    private IVsTextView m_TextView;
    private IWpfTextViewHost m_TextViewHost;
    private IMenuCommandService m_MenuCommandService;
    private System.IServiceProvider m_ServiceProvider;
    private IOleCommandTarget m_PreviousFilter;
    private CommandID m_contextMenuCommandID;
    /// <summary>
    /// Set by SetErrorTokens when it receives a non-empty array; ClearErrorTokens uses it to skip
    /// work when nothing is marked.
    /// </summary>
    private bool m_IsHaveErrors;
    /// <summary>
    /// Set by Editor_Changed on any edit, including one made by SetText, which clears it again
    /// afterwards.
    /// </summary>
    private bool m_IsModifyed;
    /// <summary>
    /// Multicast delegate updated without locks by AddLineExecutedHandler and
    /// RemoveLineExecutedHandler, and invoked from Exec with the clicked line's text and the margin
    /// value.
    /// </summary>
    private LineExecutedHandler MarginMouseClick;

    /// <summary>
    /// The editor is built immediately, so construction throws InvalidOperationException if no WPF
    /// host can be obtained.
    /// </summary>
    internal TextViewCommandFilter(System.IServiceProvider serviceProvider)
    {
      this.m_ServiceProvider = serviceProvider;
      CreateEditor();
    }

    /// <summary>
    /// Each step is guarded and the fields are nulled at the end, so a second call finds them null
    /// and does nothing.
    /// </summary>
    public void Dispose()
    {
      if (this.m_Lines != null)
      {
        // The adapter factory is looked up again because it is not kept in a field; the data
        // buffer of the same m_Lines is the one CreateEditor subscribed to.
        IVsEditorAdaptersFactoryService editorAdapterfactory = ((IComponentModel)m_ServiceProvider.GetService(typeof(SComponentModel))).GetService<IVsEditorAdaptersFactoryService>();
        editorAdapterfactory.GetDataBuffer(this.m_Lines).Changed -= Editor_Changed;
      }
      if (this.m_TextView != null)
      {
        this.m_TextView.RemoveCommandFilter(this);
      }
      if (this.m_TextViewHost != null)
      {
        this.m_TextViewHost.Close();
      }
      this.m_Lines = null;
      this.m_TextView = null;
      this.m_TextViewHost = null;
    }

    /// <summary>
    /// Lock-free add: combine with the value just read, then CompareExchange; if another thread
    /// replaced the delegate in between, the exchange returns that newer value and the loop retries
    /// with it.
    /// </summary>
    internal void AddLineExecutedHandler(LineExecutedHandler value)
    {
      LineExecutedHandler originalHandler;
      LineExecutedHandler currentHandler = this.MarginMouseClick;
      do
      {
        originalHandler = currentHandler;
        LineExecutedHandler newHandler = (LineExecutedHandler)Delegate.Combine(originalHandler, value);
        currentHandler = System.Threading.Interlocked.CompareExchange(ref this.MarginMouseClick, newHandler, originalHandler);
      } while (currentHandler != originalHandler);
    }

    /// <summary>
    /// Same retry loop as AddLineExecutedHandler; removing a handler that is not in the list leaves
    /// the delegate as it was.
    /// </summary>
    internal void RemoveLineExecutedHandler(LineExecutedHandler value)
    {
      LineExecutedHandler originalHandler;
      LineExecutedHandler currentHandler = this.MarginMouseClick;
      do
      {
        originalHandler = currentHandler;
        LineExecutedHandler newHandler = (LineExecutedHandler)Delegate.Remove(originalHandler, value);
        currentHandler = System.Threading.Interlocked.CompareExchange(ref this.MarginMouseClick, newHandler, originalHandler);
      } while (currentHandler != originalHandler);
    }

    internal IWpfTextViewHost GetWpfTextViewHost()
    {
      return this.m_TextViewHost;
    }

    internal bool HasErrors()
    {
      return m_IsHaveErrors;
    }

    internal string GetText2()
    {
      return m_TextBuffer.CurrentSnapshot.GetText();
    }

    /// <summary>
    /// Null becomes an empty string. The read-only flag is lifted so the replacement can go through
    /// on a read-only editor, then restored to its earlier value.
    /// </summary>
    internal void SetText(string value)
    {
      if (value == null)
      {
        value = "";
      }

      bool isReadOnly = IsReadOnly;
      IsReadOnly = false;
      // Replaces the whole current snapshot, from 0 to Length; on an empty buffer this is a plain
      // insert.
      this.m_TextBuffer.Replace(new SnapshotSpan(m_TextBuffer.CurrentSnapshot, 0, m_TextBuffer.CurrentSnapshot.Length), value);
      IsReadOnly = isReadOnly;
      // Replace raised Changed, which set the flag and cleared the error tokens; resetting it here
      // keeps text set from code from counting as a pending edit.
      m_IsModifyed = false;
    }

    internal bool IsChangePending()
    {
      return m_IsModifyed;
    }

    internal void ClearPendingChange(bool value)
    {
      m_IsModifyed = false;
    }

    /// <summary>
    /// Works on the raw state flags of m_Lines. For example, flags 6 set to true become 7, and
    /// flags 7 set to false become 6.
    /// </summary>
    internal bool IsReadOnly
    {
      get
      {
        uint flags = 0;
        m_Lines.GetStateFlags(out flags);
        return (flags & ReadOnlyStateFlag) != 0;
      }
      set
      {
        uint flags = 0;
        m_Lines.GetStateFlags(out flags);
        uint newFlags = value ? flags | ReadOnlyStateFlag : (flags & ~ReadOnlyStateFlag);
        m_Lines.SetStateFlags(newFlags);
      }
    }

    internal bool HasViewFocus()
    {
      return m_TextViewHost.TextView.HasAggregateFocus;
    }

    internal IWpfTextView GetTextView()
    {
      return m_TextViewHost.TextView;
    }

    /// <summary>
    /// Stores the set in the buffer's property bag under the key typeof(HashSet&lt;string&gt;); a
    /// later call replaces the earlier set.
    /// </summary>
    internal void SetKeywords(HashSet<string> errorProvider)
    {
      m_TextBuffer.Properties[typeof (HashSet<string>)] = errorProvider;
    }

    /// <summary>
    /// Copies the WinForms message into a one-element MSG array for the view's
    /// TranslateAccelerator; the result is true only when that call returns S_OK.
    /// </summary>
    internal bool TranslateAccelerator2(ref System.Windows.Forms.Message msg)
    {
      MSG[] msgs = new MSG[1];
      msgs[0].hwnd = msg.HWnd;
      msgs[0].message = (uint)msg.Msg;
      msgs[0].wParam = msg.WParam;
      msgs[0].lParam = msg.LParam;

      return ((IVsWindowPane)m_TextView).TranslateAccelerator(msgs) == VSConstants.S_OK;
    }

    internal Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget GetCommandTarget()
    {
      return (Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget)m_TextView;
    }

    /// <summary>
    /// Acts only when the buffer holds an ErrorTokenHolder property; otherwise neither the tokens
    /// nor m_IsHaveErrors change. A null or empty array leaves the flag false.
    /// </summary>
    internal void SetErrorTokens(ErrorToken[] errorTokens)
    {
      ErrorTokenHolder tokenTagger;
      if (m_TextBuffer.Properties.TryGetProperty(typeof(ErrorTokenHolder), out tokenTagger))
      {
        tokenTagger.KUwqpZWlhq(errorTokens);
        m_IsHaveErrors = errorTokens != null && errorTokens.Length != 0;
      }
    }

    /// <summary>
    /// Runs on every edit through Editor_Changed. The flag is reset first so it ends up false even
    /// when SetErrorTokens finds no ErrorTokenHolder and returns without touching it.
    /// </summary>
    internal void ClearErrorTokens()
    {
      if(m_IsHaveErrors)
      {
        m_IsHaveErrors = false;
        SetErrorTokens(null);
      }
    }

    /// <summary>
    /// Until this is called, Exec and QueryStatus pass SHOWCONTEXTMENU on to the previous filter;
    /// afterwards they show and enable this menu.
    /// </summary>
    internal void SetContextMenuCommand(Guid groupGuid, uint commandId)
    {
      m_contextMenuCommandID = new CommandID(groupGuid, (int)commandId);
    }

   /// <summary>
   /// Tries the first language service id and, if that does not return S_OK, sets the second one,
   /// whose result is not checked.
   /// </summary>
   internal void SetLanguageServiceWithFallback()
    {
      Guid languageService = new Guid(StringLookup.QX0k207OgY(3680));
      if (m_Lines.SetLanguageServiceID(ref languageService) != VSConstants.S_OK)
      {
        languageService = new Guid(StringLookup.QX0k207OgY(3760));
        m_Lines.SetLanguageServiceID(ref languageService);
      }
    }
    /// <summary>
    /// Unlike SetLanguageServiceWithFallback, any failure here is turned into an exception by
    /// ThrowOnFailure.
    /// </summary>
    internal void SetPrimaryLanguageService()
    {
      Guid languageService = new Guid(StringLookup.QX0k207OgY(3840));
      ErrorHandler.ThrowOnFailure(m_Lines.SetLanguageServiceID(ref languageService));
    }
    internal void SetAlternateLanguageService()
    {
      Guid languageService = new Guid(StringLookup.QX0k207OgY(3920));
      ErrorHandler.ThrowOnFailure(m_Lines.SetLanguageServiceID(ref languageService));
    }
    internal void ClearLanguageService()
    {
      Guid NoneLangService = Guid.Empty;
      ErrorHandler.ThrowOnFailure(m_Lines.SetLanguageServiceID(ref NoneLangService));
    }

    /// <summary>
    /// Each Apply*ContentType method looks up a content type by name in the registry and, when that
    /// name is not registered, leaves the buffer's current content type unchanged.
    /// </summary>
    internal void ApplyFirstContentType()
    {
      IContentType contentType = ((IComponentModel)m_ServiceProvider.GetService(typeof(SComponentModel))).GetService<IContentTypeRegistryService>().GetContentType(StringLookup.QX0k207OgY(3996));
      if (contentType != null)
        this.m_TextBuffer.ChangeContentType(contentType, null);
    }

    internal void ApplySecondContentType()
    {
      IContentType contentType = ((IComponentModel)m_ServiceProvider.GetService(typeof(SComponentModel))).GetService<IContentTypeRegistryService>().GetContentType(StringLookup.QX0k207OgY(4026));
      if (contentType != null)
        this.m_TextBuffer.ChangeContentType(contentType, null);
    }

    internal void ApplyThirdContentType()
    {
      IContentType contentType = ((IComponentModel)m_ServiceProvider.GetService(typeof(SComponentModel))).GetService<IContentTypeRegistryService>().GetContentType(StringLookup.QX0k207OgY(4046));
      if (contentType != null)
        this.m_TextBuffer.ChangeContentType(contentType, null);
    }

    internal void ApplyFourthContentType()
    {
      IContentType contentType = ((IComponentModel)m_ServiceProvider.GetService(typeof(SComponentModel))).GetService<IContentTypeRegistryService>().GetContentType(StringLookup.QX0k207OgY(4082));
      if (contentType != null)
        this.m_TextBuffer.ChangeContentType(contentType, null);
    }

    #region Create editor

    /// <summary>
    /// Order matters: the buffer adapter is initialized before its document buffer is fetched, the
    /// view adapter is sited before its property category is read, the WPF host exists only after
    /// Initialize, and the command filter and Changed handler are attached last.
    /// </summary>
    private void CreateEditor()
    {
      this.m_MenuCommandService = (IMenuCommandService) m_ServiceProvider.GetService(typeof(IMenuCommandService));
      IComponentModel componentModel = (IComponentModel)m_ServiceProvider.GetService(typeof(SComponentModel));
      IServiceProvider serviceProvider = (IServiceProvider)m_ServiceProvider.GetService(typeof(IServiceProvider));
      ITextBufferFactoryService textBufferFactoryService = componentModel.GetService<ITextBufferFactoryService>();
      IVsEditorAdaptersFactoryService editorAdapterfactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();

      m_Lines = (IVsTextLines)editorAdapterfactory.CreateVsTextBufferAdapter(serviceProvider, textBufferFactoryService.TextContentType);
      // Gives the adapter empty initial content so the document buffer requested next exists.
      m_Lines.InitializeContent(string.Empty, 0);

      this.m_TextBuffer = editorAdapterfactory.GetDocumentBuffer(m_Lines);

      m_TextView = editorAdapterfactory.CreateVsTextViewAdapter(serviceProvider);
      ((IVsWindowPane)m_TextView).SetSite(serviceProvider);

      IVsTextEditorPropertyContainer editorProperty;
      IVsTextEditorPropertyCategoryContainer composedTextViewProp = (IVsTextEditorPropertyCategoryContainer)m_TextView;
      Guid guid = Microsoft.VisualStudio.Editor.DefGuidList.guidEditPropCategoryViewMasterSettings;
      ErrorHandler.ThrowOnFailure(composedTextViewProp.GetPropertyCategory(ref guid, out editorProperty));
      editorProperty.SetProperty(EnabledViewSetting, true);
      editorProperty.SetProperty(DisabledViewSetting, false);
      editorProperty.SetProperty(DisabledViewSetting, false);

      // Turns off the selection margin, widget margin and virtual space, and turns on
      // drag-and-drop move.
      INITVIEW[] viewInitializer = new INITVIEW[1];
      viewInitializer[0].fSelectionMargin = 0;
      viewInitializer[0].fWidgetMargin = 0;
      viewInitializer[0].fVirtualSpace = 0;
      viewInitializer[0].fDragDropMove = 1;

      m_TextView.Initialize(m_Lines, IntPtr.Zero, InitViewFlags, viewInitializer);
      this.m_TextViewHost = editorAdapterfactory.GetWpfTextViewHost(m_TextView);

      if (m_TextViewHost == null)
      {
        throw new InvalidOperationException("Failed to get IWpfTextViewHost from IVsTextView");
      }

      // Inserts this filter ahead of the view's current handler; m_PreviousFilter receives the
      // next target, to which Exec and QueryStatus pass everything they do not handle.
      this.m_TextView.AddCommandFilter(this, out this.m_PreviousFilter);

      editorAdapterfactory.GetDataBuffer(this.m_Lines).Changed += Editor_Changed;
    }

    /// <summary>
    /// Any edit, typed or made through SetText, drops the error highlights and marks the text as
    /// modified.
    /// </summary>
    private void Editor_Changed(object sender, TextContentChangedEventArgs e)
    {
      ClearErrorTokens();
      m_IsModifyed = true;
    }

    #endregion

    #region Overrides of IOleCommandTarget

    /// <summary>
    /// Handles only two VSStd2K commands. A context-menu request with no menu id set, or a margin
    /// click with no input or no handler, falls through to the previous filter like any other
    /// command.
    /// </summary>
    public int Exec(ref Guid guidCommandGroup, uint commandId, uint nCmdexecopt, IntPtr variantIn, IntPtr variantOut)
    {
      if (guidCommandGroup == typeof(VSConstants.VSStd2KCmdID).GUID)
      {
        if (commandId == (uint)VSConstants.VSStd2KCmdID.SHOWCONTEXTMENU)
        {
          if (m_contextMenuCommandID != null)
          { 
            // The menu opens at the current mouse position in screen coordinates, not at the
            // caret.
            Point currentPosition = System.Windows.Forms.Cursor.Position;
            m_MenuCommandService.ShowContextMenu(m_contextMenuCommandID, currentPosition.X, currentPosition.Y);
            return VSConstants.S_OK;
          }
        }
        else if (commandId == MarginClickCommandId)
        {
          if (variantIn != IntPtr.Zero)
          {
            // The input holds two VARIANTs side by side: the line number, then the margin one
            // VARIANT further on (16 bytes, or 24 bytes in a 64-bit process).
            int line = (int)Marshal.GetObjectForNativeVariant(variantIn);
            int margin = (int)Marshal.GetObjectForNativeVariant(new IntPtr(variantIn.ToInt64() + (IntPtr.Size == 8 ? 24 : 16)));
            if (this.MarginMouseClick != null)
            {
              // Handlers receive the text of the clicked line from the current snapshot, not its
              // number; GetLineFromLineNumber throws if the line is past the end of that snapshot.
              this.MarginMouseClick(this.m_TextBuffer.CurrentSnapshot.GetLineFromLineNumber(line).GetText(), margin);
              return VSConstants.S_OK;
            }
          }

        }
      }
      return m_PreviousFilter.Exec(ref guidCommandGroup, commandId, nCmdexecopt, variantIn, variantOut);
    }

    /// <summary>
    /// Reports SHOWCONTEXTMENU as supported and enabled only when a menu id is set, and it checks
    /// only the first entry of prgCmds; every other query is forwarded.
    /// </summary>
    public int QueryStatus(ref Guid guidCommandGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      if(m_contextMenuCommandID != null)
      if (guidCommandGroup == typeof (VSConstants.VSStd2KCmdID).GUID && prgCmds[0].cmdID == (uint) VSConstants.VSStd2KCmdID.SHOWCONTEXTMENU)
      {
        OLECMDF cmdf = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
          prgCmds[0].cmdf = (uint)cmdf;
          return VSConstants.S_OK;
      }
      return m_PreviousFilter.QueryStatus(ref guidCommandGroup, cCmds, prgCmds, pCmdText);
    }

    #endregion
  }
}
