/*
 * Adapts a debugger stack frame (IStackFrame) to the Visual Studio IDebugStackFrame2 interface.
 * The constructor stores the frame, its owning thread and the language, and builds one document
 * context and one expression context up front, so the interface methods hand back those same
 * objects on every call. GetFrameInfo fills a FRAMEINFO with only the fields the caller asks for.
 * Property enumeration, the debug property and the physical stack range are answered with
 * E_NOTIMPL (0x80004001) and null or zero outputs. Every IDebugStackFrame2 method first logs its
 * entry and arguments through TraceLog.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Debugger;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// Represents a stack frame for Visual Studio debugger.
  /// </summary>
  public class VsDebugStackFrame : IDebugStackFrame2
  {
    private IStackFrame m_stackFrame;
    private IDebugThread2 m_debugThread;
    private string m_languageName;
    private Guid m_languageId;
    private VsDebugDocumentContext debugDocumentContext;
    private VsDebugExpressionContext debugExpressionContext;

    /// <summary>
    /// Initializes a new instance of a VsDebugStackFrame class.
    /// </summary>
    /// <param name="frame">Stack frame to be wrapped in</param>
    /// <param name="debugThread">Execution thread</param>
    /// <param name="engine">Debug engine</param>
    /// <param name="languageName">Language name</param>
    /// <param name="languageId">Language GUID</param>
    public VsDebugStackFrame(IStackFrame frame, IDebugThread2 debugThread, VsDebugEngine engine, string languageName, Guid languageId)
    {
      this.m_stackFrame = frame;
      this.m_debugThread = debugThread;
      this.m_languageName = languageName;
      this.m_languageId = languageId;
      // One context object answers both GetCodeContext and GetDocumentContext, and GetLanguageInfo
      // delegates to it, so the language passed here is what the debugger sees.
      this.debugDocumentContext = new VsDebugDocumentContext(frame.DocumentContext, languageName, languageId);
      // The engine is used only here, to build the expression context; the frame does not keep it.
      this.debugExpressionContext = new VsDebugExpressionContext(frame, engine);
    }

    public FRAMEINFO GetFrameInfo(enum_FRAMEINFO_FLAGS requiredFields)
    {
      FRAMEINFO res = new FRAMEINFO();
      // Accumulates only the flags whose fields were actually filled, for example a request of
      // FIF_FUNCNAME | FIF_ARGS yields m_dwValidFields = FIF_FUNCNAME, because FIF_ARGS has no
      // branch below.
      enum_FRAMEINFO_FLAGS valid = 0;
      if (requiredFields.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME))
      {
        res.m_bstrFuncName = this.m_stackFrame.Name;
        valid |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME;
      }
      if (requiredFields.HasFlag(enum_FRAMEINFO_FLAGS.FIF_FRAME))
      {
        // The frame pointer is this wrapper itself, so later calls on it reach the same contexts.
        res.m_pFrame = this;
        valid |= enum_FRAMEINFO_FLAGS.FIF_FRAME;
      }
      if (requiredFields.HasFlag(enum_FRAMEINFO_FLAGS.FIF_LANGUAGE))
      {
        res.m_bstrLanguage = this.m_languageName;
        valid |= enum_FRAMEINFO_FLAGS.FIF_LANGUAGE;
      }
      if (requiredFields.HasFlag(enum_FRAMEINFO_FLAGS.FIF_DEBUGINFO))
      {
        // These two values are fixed: every frame claims debug info and non-stale code, whatever
        // the wrapped frame holds.
        res.m_fHasDebugInfo = 1;
        valid |= enum_FRAMEINFO_FLAGS.FIF_DEBUGINFO;
      }
      if (requiredFields.HasFlag(enum_FRAMEINFO_FLAGS.FIF_STALECODE))
      {
        res.m_fStaleCode = 0;
        valid |= enum_FRAMEINFO_FLAGS.FIF_STALECODE;
      }
      res.m_dwValidFields = (uint)valid;
      return res;
    }

    #region IDebugStackFrame2 Members

    public int EnumProperties(uint dwFields, uint nRadix, ref Guid guidFilter, uint dwTimeout, out uint pcelt, out IEnumDebugPropertyInfo2 ppEnum)
    {
      TraceLog.TraceEnter(new object[] { dwFields, nRadix, guidFilter, dwTimeout });
      pcelt = 0;
      ppEnum = null;
      return unchecked((int)(0x80004001)); //not implemented
    }

    public int GetCodeContext(out IDebugCodeContext2 ppCodeCxt)
    {
      TraceLog.TraceEnter(new object[] { });
      ppCodeCxt = this.debugDocumentContext;
      return 0;
    }

    public int GetDebugProperty(out IDebugProperty2 ppProperty)
    {
      TraceLog.TraceEnter(new object[] { });
      ppProperty = null;
      return unchecked((int)(0x80004001)); //not implemented
    }

    public int GetDocumentContext(out IDebugDocumentContext2 ppCxt)
    {
      TraceLog.TraceEnter(new object[] { });
      ppCxt = this.debugDocumentContext;
      return 0;
    }

    public int GetExpressionContext(out IDebugExpressionContext2 ppExprCxt)
    {
      TraceLog.TraceEnter(new object[] { });
      ppExprCxt = this.debugExpressionContext;
      return 0;
    }

    public int GetInfo(uint dwFieldSpec, uint nRadix, FRAMEINFO[] pFrameInfo)
    {
      TraceLog.TraceEnter(new object[] { dwFieldSpec, nRadix });
      // Writes only element zero, so the caller must pass an array with at least one element.
      pFrameInfo[0] = GetFrameInfo((enum_FRAMEINFO_FLAGS)dwFieldSpec);
      return 0;
    }

    public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage)
    {
      TraceLog.TraceEnter(new object[] { });
      return this.debugDocumentContext.GetLanguageInfo(ref pbstrLanguage, ref pguidLanguage);
    }

    public int GetName(out string pbstrName)
    {
      TraceLog.TraceEnter(new object[] { });
      pbstrName = m_stackFrame.Name;
      return 0;
    }

    public int GetPhysicalStackRange(out ulong paddrMin, out ulong paddrMax)
    {
      TraceLog.TraceEnter(new object[] { });
      paddrMax = 0;
      paddrMin = 0;
      return unchecked((int)(0x80004001)); //not implemented
    }

    public int GetThread(out IDebugThread2 ppThread)
    {
      TraceLog.TraceEnter(new object[] { });
      // Returns the thread given at construction, which is the VsDebugThread that built this frame
      // while enumerating its stack.
      ppThread = m_debugThread;
      return 0;
    }

    #endregion
  }
}
