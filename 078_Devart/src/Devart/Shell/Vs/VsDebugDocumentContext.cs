/*
 * Serves one source location from a debugger IDocumentContext both as a document context and as a
 * code context, so the debugger can move between the two without a separate object. It carries the
 * language name and id given at construction, plus a VsDebugDocument built over the same context.
 * Source and statement ranges come from the context's rectangles, while the code-context info
 * reuses the document string for both function and module. Comparison, seeking, enumeration and
 * address arithmetic return E_NOTIMPL.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
    public class VsDebugDocumentContext : IDebugDocumentContext2, IDebugCodeContext2
    {
        /// <summary>
        /// m_file is created once in the constructor, so GetDocument hands out the same object
        /// every time.
        /// </summary>
        Devart.Shell.Debugger.IDocumentContext m_context;
        string m_languageName;
        Guid m_languageId;
        VsDebugDocument m_file;
        public VsDebugDocumentContext(Devart.Shell.Debugger.IDocumentContext cxt, string languageName, Guid languageId)
        {
            m_context = cxt;
            m_languageName = languageName;
            m_languageId = languageId;
            m_file = new VsDebugDocument(m_context);
        }

        #region IDebugDocumentContext2 Members

        /// <summary>
        /// There are two Compare overloads because both interfaces declare one; they differ only in
        /// the element type of the array.
        /// </summary>
        public int Compare(uint Compare, IDebugDocumentContext2[] rgpDocContextSet, uint dwDocContextSetLen, out uint pdwDocContext)
        {
            TraceLog.TraceEnter();
            pdwDocContext = 0;
            return VsDebugConstants.E_NOTIMPL;
        }


        public int EnumCodeContexts(out IEnumDebugCodeContexts2 ppEnumCodeCxts)
        {
            TraceLog.TraceEnter();
            ppEnumCodeCxts = null;
            return VsDebugConstants.E_NOTIMPL;
        }

        public int GetDocument(out IDebugDocument2 ppDocument)
        {
            TraceLog.TraceEnter();
            ppDocument = m_file;
            return VsDebugConstants.S_OK;
        }

        /// <summary>
        /// Both ref arguments are overwritten, whatever the caller passed in.
        /// </summary>
        public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage)
        {
            TraceLog.TraceEnter();
            pbstrLanguage = m_languageName;
            pguidLanguage = m_languageId;
            return VsDebugConstants.S_OK;
        }

        /// <summary>
        /// Gives the same result as VsDebugDocument.GetName: gnType is only traced, and the
        /// Document string goes through StoreGlobalString.
        /// </summary>
        public int GetName(uint gnType, out string pbstrFileName)
        {
            TraceLog.TraceEnter(gnType);
            pbstrFileName = DebuggerServiceWrapper.StoreGlobalString(m_context.Document);
            TraceLog.TraceExit(pbstrFileName);
            return VsDebugConstants.S_OK;
        }

        /// <summary>
        /// Rectangle edges map to text positions: Top and Left form the start, Bottom and Right
        /// form the end, each cast to uint. Example: Top 4, Left 0, Bottom 4, Right 12 give start
        /// (4,0) and end (4,12). The caller must supply at least one element in each array.
        /// </summary>
        public int GetSourceRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition)
        {
            TraceLog.TraceEnter();
            pBegPosition[0].dwLine = (uint)m_context.SourceRange.Top;
            pBegPosition[0].dwColumn = (uint)m_context.SourceRange.Left;
            pEndPosition[0].dwLine = (uint)m_context.SourceRange.Bottom;
            pEndPosition[0].dwColumn = (uint)m_context.SourceRange.Right;
            return VsDebugConstants.S_OK;
        }

        /// <summary>
        /// Uses the same mapping as GetSourceRange but reads StatementRange, so the two ranges
        /// differ only when the context reports different rectangles.
        /// </summary>
        public int GetStatementRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition)
        {
            TraceLog.TraceEnter();
            pBegPosition[0].dwLine = (uint)m_context.StatementRange.Top;
            pBegPosition[0].dwColumn = (uint)m_context.StatementRange.Left;
            pEndPosition[0].dwLine = (uint)m_context.StatementRange.Bottom;
            pEndPosition[0].dwColumn = (uint)m_context.StatementRange.Right;
            return VsDebugConstants.S_OK;
        }

        public int Seek(int nCount, out IDebugDocumentContext2 ppDocContext)
        {
            TraceLog.TraceEnter();
            ppDocContext = null;
            return VsDebugConstants.E_NOTIMPL;
        }

        #endregion


        #region IDebugCodeContext2 Members

        /// <summary>
        /// Address arithmetic on this context is not supported, so no memory context is produced.
        /// </summary>
        public int Add(ulong dwCount, out IDebugMemoryContext2 ppMemCxt)
        {
            TraceLog.TraceEnter();
            ppMemCxt = null;
            return VsDebugConstants.E_NOTIMPL;
        }

        public int Compare(uint Compare, IDebugMemoryContext2[] rgpMemoryContextSet, uint dwMemoryContextSetLen, out uint pdwMemoryContext)
        {
            TraceLog.TraceEnter();
            pdwMemoryContext = 0;
            return VsDebugConstants.E_NOTIMPL;
        }


        /// <summary>
        /// Returns itself, since this object implements both interfaces.
        /// </summary>
        public int GetDocumentContext(out IDebugDocumentContext2 ppSrcCxt)
        {
            TraceLog.TraceEnter();
            ppSrcCxt = this;
            return VsDebugConstants.S_OK;
        }

        /// <summary>
        /// Answers only CIF_FUNCTION, CIF_MODULEURL and CIF_ADDRESSOFFSET. Other requested bits are
        /// left out of the returned dwFields, so the caller knows which members were not filled.
        /// </summary>
        public int GetInfo(uint dwFields, CONTEXT_INFO[] pinfo)
        {
            TraceLog.TraceEnter();
            enum_CONTEXT_INFO_FIELDS dwInfoField = 0;
            pinfo[0].dwFields = 0;

            uint dwFieldsLocal = dwFields;

            if ((dwFields  & (uint)enum_CONTEXT_INFO_FIELDS.CIF_FUNCTION) != 0)
            {
                // The function name reuses the document string, the same value used for the module
                // URL below.
                pinfo[0].bstrFunction = m_context.Document;
                dwInfoField |= enum_CONTEXT_INFO_FIELDS.CIF_FUNCTION;
            }
          
            if ((dwFieldsLocal & (uint)enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL) != 0)
            {
                pinfo[0].bstrModuleUrl = m_context.Document;
                dwInfoField |= enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL;
            }
          
            if ((dwFieldsLocal & (uint)enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSOFFSET) != 0)
            {
                // The address is the statement rectangle's Y written as decimal text. Example: a Y
                // of 42 gives "42".
                pinfo[0].bstrAddress = m_context.StatementRange.Y.ToString();
                dwInfoField |= enum_CONTEXT_INFO_FIELDS.CIF_ADDRESSOFFSET;
            }
        
            pinfo[0].dwFields = (uint)dwInfoField;

            return VsDebugConstants.S_OK;
        }

        /// <summary>
        /// The memory-context name is the language name, not the document.
        /// </summary>
        public int GetName(out string pbstrName)
        {
            TraceLog.TraceEnter();
            pbstrName = m_languageName;
            return VsDebugConstants.S_OK;
        }

        public int Subtract(ulong dwCount, out IDebugMemoryContext2 ppMemCxt)
        {
            TraceLog.TraceEnter();
            ppMemCxt = null;
            return VsDebugConstants.E_NOTIMPL;
        }

        #endregion
    }
}
