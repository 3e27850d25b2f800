namespace Devart.SytaTor.Vs
{
    #region Using Directives

    using System;
    using System.Collections;

    using Microsoft.VisualStudio.Debugger.Interop;

    #endregion

    /// <summary>
    /// One object implements every event interface. The debugger learns which one to query from the
    /// GUID that Send passes for the kind given at construction. Arguments are positional and each
    /// kind reads only its own slots. When a slot is missing, or after Dispose, the getters fall
    /// back to null, an empty string or zero.
    /// </summary>
    public class VsDebugEvent : IDisposable
                               , IDebugEvent2
                               , IDebugActivateDocumentEvent2
                               , IDebugBreakEvent2
                               , IDebugBreakpointBoundEvent2
                               , IDebugBreakpointErrorEvent2
                               , IDebugBreakpointUnboundEvent2
                               , IDebugBreakpointEvent2
                               , IDebugCanStopEvent2
                               , IDebugDocumentTextEvents2
                               , IDebugEngineCreateEvent2
                               , IDebugEntryPointEvent2
                               , IDebugErrorEvent2
                               , IDebugExceptionEvent2
                               , IDebugExpressionEvaluationCompleteEvent2
                               , IDebugInterceptExceptionCompleteEvent2
                               , IDebugLoadCompleteEvent2
                               , IDebugMessageEvent2
                               , IDebugModuleLoadEvent2
                               , IDebugOutputStringEvent2
                               , IDebugProgramCreateEvent2
                               , IDebugProgramDestroyEvent2
                               , IDebugPropertyCreateEvent2
                               , IDebugPropertyDestroyEvent2
                               , IDebugReturnValueEvent2
                               , IDebugStopCompleteEvent2
                               , IDebugStepCompleteEvent2
                               , IDebugSymbolSearchEvent2
                               , IDebugThreadCreateEvent2
                               , IDebugThreadDestroyEvent2
                               , IDebugThreadNameChangedEvent2
                               , IDebugProcessCreateEvent2
                               , IDebugProcessDestroyEvent2
    {
        // Each row holds the interface GUID followed by the program, thread, synchronous and
        // entrypoint values that Send reads. Hashtable.Add throws on a duplicate key, which would
        // fail the type initializer and make the class unusable, so each DebugEvent value may
        // appear only once.
        private static readonly Hashtable s_events
                                        = new Hashtable();
        static VsDebugEvent()
        {
            s_events.Add(DebugEvent.ActivateDocument        ,new EVENTATTRIBUTE(typeof(IDebugActivateDocumentEvent2).GUID         , 2, 2, 0, 0));
            s_events.Add(DebugEvent.Break                   ,new EVENTATTRIBUTE(typeof(IDebugBreakEvent2).GUID                    , 1, 1, 1, 1));
            s_events.Add(DebugEvent.BreakpointBound         ,new EVENTATTRIBUTE(typeof(IDebugBreakpointBoundEvent2).GUID          , 2, 2, 0, 0));
            s_events.Add(DebugEvent.BreakpointError         ,new EVENTATTRIBUTE(typeof(IDebugBreakpointErrorEvent2).GUID          , 2, 2, 0, 0));
            s_events.Add(DebugEvent.BreakpointUnbound       ,new EVENTATTRIBUTE(typeof(IDebugBreakpointUnboundEvent2).GUID        , 2, 2, 0, 0));
            s_events.Add(DebugEvent.Breakpoint              ,new EVENTATTRIBUTE(typeof(IDebugBreakpointEvent2).GUID               , 1, 1, 1, 1));
            s_events.Add(DebugEvent.CanStop                 ,new EVENTATTRIBUTE(typeof(IDebugCanStopEvent2).GUID                  , 1, 1, 0, 0));
            s_events.Add(DebugEvent.DocumentText            ,new EVENTATTRIBUTE(typeof(IDebugDocumentTextEvents2).GUID            , 0, 0, 0, 0));
            s_events.Add(DebugEvent.EngineCreate            ,new EVENTATTRIBUTE(typeof(IDebugEngineCreateEvent2).GUID             , 0, 0, 0, 0));
            s_events.Add(DebugEvent.EntryPoint              ,new EVENTATTRIBUTE(typeof(IDebugEntryPointEvent2).GUID               , 1, 1, 1, 1));
            s_events.Add(DebugEvent.Error                   ,new EVENTATTRIBUTE(typeof(IDebugErrorEvent2).GUID                    , 2, 2, 2, 0));
            s_events.Add(DebugEvent.Exception               ,new EVENTATTRIBUTE(typeof(IDebugExceptionEvent2).GUID                , 1, 1, 1, 0));
            s_events.Add(DebugEvent.ExpressionEvaluationComplete,new EVENTATTRIBUTE(typeof(IDebugExpressionEvaluationCompleteEvent2).GUID , 2, 2, 2, 0));
            s_events.Add(DebugEvent.InterceptExceptionComplete, new EVENTATTRIBUTE(typeof(IDebugInterceptExceptionCompleteEvent2).GUID, 1, 1, 1, 0));
            s_events.Add(DebugEvent.LoadComplete            ,new EVENTATTRIBUTE(typeof(IDebugLoadCompleteEvent2).GUID             , 1, 1, 1, 1));
            s_events.Add(DebugEvent.Message                 ,new EVENTATTRIBUTE(typeof(IDebugMessageEvent2).GUID                  , 2, 2, 2, 0));
            s_events.Add(DebugEvent.ModuleLoad              ,new EVENTATTRIBUTE(typeof(IDebugModuleLoadEvent2).GUID               , 1, 2, 0, 0));
            s_events.Add(DebugEvent.OutputString            ,new EVENTATTRIBUTE(typeof(IDebugOutputStringEvent2).GUID             , 2, 2, 0, 0));
            s_events.Add(DebugEvent.ProgramCreate           ,new EVENTATTRIBUTE(typeof(IDebugProgramCreateEvent2).GUID            , 1, 2, 0, 0));
            s_events.Add(DebugEvent.ProgramDestroy          ,new EVENTATTRIBUTE(typeof(IDebugProgramDestroyEvent2).GUID           , 1, 2, 0, 0));
            s_events.Add(DebugEvent.PropertyCreate          ,new EVENTATTRIBUTE(typeof(IDebugPropertyCreateEvent2).GUID           , 1, 2, 0, 0));
            s_events.Add(DebugEvent.PropertyDestroy         ,new EVENTATTRIBUTE(typeof(IDebugPropertyDestroyEvent2).GUID          , 1, 2, 0, 0));
            s_events.Add(DebugEvent.ReturnValue             ,new EVENTATTRIBUTE(typeof(IDebugReturnValueEvent2).GUID              , 2, 2, 0, 0));
            s_events.Add(DebugEvent.StopComplete            ,new EVENTATTRIBUTE(typeof(IDebugStopCompleteEvent2).GUID             , 1, 1, 1, 0));
            s_events.Add(DebugEvent.StepComplete            ,new EVENTATTRIBUTE(typeof(IDebugStepCompleteEvent2).GUID             , 1, 1, 1, 0));
            s_events.Add(DebugEvent.SymbolSearch            ,new EVENTATTRIBUTE(typeof(IDebugSymbolSearchEvent2).GUID             , 2, 2, 0, 0));
            s_events.Add(DebugEvent.ThreadCreate            ,new EVENTATTRIBUTE(typeof(IDebugThreadCreateEvent2).GUID             , 1, 1, 0, 0));
            s_events.Add(DebugEvent.ThreadDestroy           ,new EVENTATTRIBUTE(typeof(IDebugThreadDestroyEvent2).GUID            , 1, 1, 0, 0));
            s_events.Add(DebugEvent.ThreadNameChanged       ,new EVENTATTRIBUTE(typeof(IDebugThreadNameChangedEvent2).GUID        , 2, 2, 0, 0));
            s_events.Add(DebugEvent.ProcessCreate           ,new EVENTATTRIBUTE(typeof(IDebugProcessCreateEvent2).GUID            , 0, 0, 0, 0));
            s_events.Add(DebugEvent.ProcessDestroy          ,new EVENTATTRIBUTE(typeof(IDebugProcessDestroyEvent2).GUID           , 0, 0, 0, 0));
        }
        private DebugEvent          _event;
        private DebugEventType      _eventType;
        VsDebugEngine               _engine;
        object[]                    _args;

        public VsDebugEvent(VsDebugEngine engine
                            ,DebugEvent ev
                            ,params object[] args)
        {
            _engine                 = engine;
            _event                  = ev;

            // An empty argument list leaves _args null, and every getter treats that as having no
            // arguments. Copying into a new array means later writes to a caller-supplied array do
            // not reach the event.
            if (args.Length > 0)
            {
                _args = new object[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    _args[i]        = args[i];
                }
            }
        }
        // Drops the references to the arguments, after which the getters return their null, empty
        // or zero fallbacks. The finalizer calls this method as well.
        public void Dispose()
        {
            if (_args != null)
            {
                for (int idx = 0; idx < _args.Length ; idx++ )
                {
                    _args[idx]          = null;
                }
            }
            _args                   = null;
        }
        ~VsDebugEvent()
        {
            Dispose();
        }

        #region Utility functions
        // The body is empty, so the trace text passed here is formatted and then discarded.
        public static void Out(string str)
        {
        }

        public int Send()
        {
            // This code is returned unchanged when no callback is registered, or when anything
            // throws before Event returns.
            int retcode                     = unchecked((int)0x80004003); // E_POINTER

            if (_engine.DebugEventCallback != null)
            {
                try
                {
                    // Unboxing copies the table entry, so passing riidEvent by ref below cannot
                    // alter the shared row. A kind with no row yields null here and the unboxing
                    // throws. Send then logs the exception and returns the initial E_POINTER.
                    EVENTATTRIBUTE oInfo        = (EVENTATTRIBUTE)s_events[_event];
                    IDebugProgram2 oAppDomain   = null;
                    IDebugThread2 oThread       = null;
                    // Send only tests each column for zero or nonzero, so 1 and 2 act alike. The
                    // entrypoint column picks a stopping type and the synchronous column picks the
                    // immediate variant. For example, Break (1,1,1,1) gives StopImmediate with
                    // program and thread supplied, Error (2,2,2,0) gives AsyncImmediate, and
                    // EngineCreate (0,0,0,0) gives Async with neither.
                    if (oInfo.entrypoint != 0)
                    {
                        // The type is kept on the instance because GetAttributes reports it back
                        // to the debugger. Before Send runs it holds the default value.
                        _eventType              = (oInfo.synchronous != 0) ? DebugEventType.StopImmediate : DebugEventType.StopBreak;
                    }
                    else
                    {
                        _eventType              = (oInfo.synchronous != 0) ? DebugEventType.AsyncImmediate : DebugEventType.Async;
                    }
                    if (oInfo.program != 0)
                    {
                        oAppDomain              = _engine.DebugProgram;
                    }
                    if (oInfo.thread != 0)
                    {
                        // The same program object is passed as the thread argument.
                        oThread                 = _engine.DebugProgram;
                    }
                    // The process argument is null when the program object does not implement
                    // IDebugProcess2.
                    retcode = _engine.DebugEventCallback.Event(_engine        // IDebugEngine2 pEngine
                                                       , (_engine.DebugProgram as IDebugProcess2) // IDebugProcess2 pProcess
                                                       , oAppDomain           // IDebugProgram2 pProgram
                                                       , oThread              // IDebugThread2 pThread
                                                       , this                 // IDebugEvent2 pEvent
                                                       , ref oInfo.riidEvent   // System.Guid riidEvent
                                                       , (uint)_eventType);	// uint dwAttrib

                    Out(string.Format("SendEvent ({0})  Event={1}, Type={2}", retcode, _event, _eventType));
                }
                catch (Exception ex)
                {
                    Devart.SytaTor.Utils.Tracer.WriteException(ex);
                }

            }
            return retcode;
        }
        #endregion 

        // Send tests the int fields only for zero or nonzero.
        struct EVENTATTRIBUTE
        {
            public EVENTATTRIBUTE(Guid riid, int prog, int thread, int sync
                                                 ,int entry)
            {
                this.riidEvent  = riid; 
                this.program    = prog;
                this.thread     = thread;
                this.synchronous= sync;
                this.entrypoint = entry;
            }
            public Guid riidEvent;            // Guid of the interface
            public int program;
            public int thread;
            public int synchronous;
            public int entrypoint;
        };
        #region IDebugEvent2 Members
        /// <summary>
        /// Gets the attributes of a debug event object.
        /// </summary>
        /// <param name="pdwAttrib">[out] Returns attributes of this event. This parameter
        /// is one or more of the values from the DebugEventType enumeration.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        public int GetAttributes(out uint pdwAttrib)
        {
            Out(string.Format("IDebugEvent2.GetAttributes  pdwAttrib={0}", _eventType));
            pdwAttrib = (uint)_eventType;
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugActivateDocumentEvent2 Members
        /// <summary>
        /// Gets the document associated with an IDebugActivateDocumentEvent2 event.
        /// </summary>
        /// <param name="ppDoc">[out] Returns an IDebugDocument2 interface representing
        /// the document to activate.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        /// <remarks>
        /// Visual Studio calls this function to retrieve the document that should be displayed by the
        /// debug engine.
        /// </remarks>
        int IDebugActivateDocumentEvent2.GetDocument(out IDebugDocument2 ppDoc)
        {
            Out("IDebugActivateDocumentEvent2.GetDocument");
            // For ActivateDocument, slot 0 holds the document; the document context is read from
            // slot 0 or, failing that, slot 1.
            ppDoc = ((_args != null) && (_args.Length > 0))
                        ? _args[0] as IDebugDocument2
                        : null;
            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Gets the document associated with an IDebugActivateDocumentEvent2 event.
        /// </summary>
        /// <param name="ppDocContext">[out] Returns an IDebugDocumentContext2 interface representing
        /// the document to activate.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        /// <remarks>
        /// Visual Studio calls this function to retrieve the document context associated
        /// with an IDebugActivateDocumentEvent2 event. The document context is used to
        /// specify the document to activate in the Visual Studio environment.
        /// </remarks>
        int IDebugActivateDocumentEvent2.GetDocumentContext(out IDebugDocumentContext2 ppDocContext)
        {
            Out("IDebugActivateDocumentEvent2.GetDocumentContext");
            ppDocContext = ((_args != null) && (_args.Length > 0))
                        ? (_args[0] as IDebugDocumentContext2 ?? (_args.Length > 1 ? _args[1] as IDebugDocumentContext2 : null))
                        : null;
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugBreakpointBoundEvent2 Members
        /// <summary>
        /// Gets the IEnumDebugBoundBreakpoints2 interface to enumerate the
        /// bound breakpoints for which this breakpoint event was generated.
        /// </summary>
        /// <param name="ppEnum">[out] Returns the IEnumDebugBoundBreakpoints2 interface.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        /// <remarks>
        /// A single IDebugBreakpointBoundEvent2 event object may represent more than
        /// one bound breakpoint. This typically occurs when a managed debugger binds
        /// the same breakpoint in more than one location in the same step-in target.
        /// In this situation, the bound breakpoint event occurs only once for all bound
        /// breakpoints, and you would use this method to retrieve the list of bound
        /// breakpoints.
        /// </remarks>
        int IDebugBreakpointBoundEvent2.EnumBoundBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
        {
            Out("IDebugBreakpointBoundEvent2.EnumBoundBreakpoints");
            // For BreakpointBound, slot 0 holds the bound breakpoint enumerator and slot 1 holds
            // the pending breakpoint.
            ppEnum = ((_args != null) && (_args.Length > 0))
                        ? _args[0] as IEnumDebugBoundBreakpoints2
                        : null;
            return NativeMethods.S_OK;
        }
        /// <summary>
        /// Gets the IDebugPendingBreakpoint2 interface for the pending breakpoint.
        /// </summary>
        /// <param name="ppPendingBP">[out] Returns the IDebugPendingBreakpoint2 interface.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        int IDebugBreakpointBoundEvent2.GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBP)
        {
            Out("IDebugBreakpointBoundEvent2.GetPendingBreakpoint");
            ppPendingBP = ((_args != null) && (_args.Length > 1))
                            ? _args[1] as IDebugPendingBreakpoint2
                            : null;
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugBreakpointErrorEvent2 Members

        /// <summary>
        /// Gets the IDebugErrorBreakpoint2 interface for the pending breakpoint that has an error.
        /// </summary>
        /// <param name="ppErrorBP">[out] Returns the IDebugErrorBreakpoint2 interface.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        int IDebugBreakpointErrorEvent2.GetErrorBreakpoint(out IDebugErrorBreakpoint2 ppErrorBP)
        {
            Out("IDebugBreakpointErrorEvent2.GetErrorBreakpoint");
            ppErrorBP = ((_args != null) && (_args.Length > 0))
                            ? _args[0] as IDebugErrorBreakpoint2
                            : null;
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugBreakpointUnboundEvent2 Members
        /// <summary>
        /// Gets the bound breakpoint for which this breakpoint event was generated.
        /// </summary>
        /// <param name="ppBP">[out] Returns an IDebugBoundBreakpoint2 interface.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        /// <remarks>
        /// This method cannot be used to enumerate more than one bound breakpoint. To
        /// retrieve a list of all bound breakpoints passed in an
        /// IDebugBreakpointEvent2 event object, use the EnumBreakpoints method.
        /// </remarks>
        int IDebugBreakpointUnboundEvent2.GetBreakpoint(out IDebugBoundBreakpoint2 ppBP)
        {
            Out("IDebugBreakpointUnboundEvent2.GetBreakpoint");
            // For BreakpointUnbound, slot 0 holds the bound breakpoint and slot 1 holds the
            // reason.
            ppBP = ((_args != null) && (_args.Length > 0))
                        ? _args[0] as IDebugBoundBreakpoint2
                        : null;
            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Gets the unbound reason.
        /// </summary>
        /// <param name="pdwUnboundReason">[out] Returns the reason the breakpoint is unbound.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        int IDebugBreakpointUnboundEvent2.GetReason(out uint pdwUnboundReason)
        {
            Out("IDebugBreakpointUnboundEvent2.GetReason");
            // Slot 1 must hold a boxed uint, because unboxing a boxed int or any other type throws
            // InvalidCastException. With no second argument the reason is 0.
            pdwUnboundReason = (uint)((_args != null) && (_args.Length > 1)
                                        ? (uint)_args[1] : 0);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugBreakpointEvent2 Members

        int IDebugBreakpointEvent2.EnumBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
        {
            Out("IDebugBreakpointEvent2.EnumBreakpoints");
            ppEnum = ((_args != null) && (_args.Length > 0))
                        ? _args[0] as IEnumDebugBoundBreakpoints2
                        : null;
            return NativeMethods.S_OK;
        }
        #endregion



        #region IDebugCanStopEvent2 Members
        // fCanStop is not read, and the call always reports S_OK.
        int IDebugCanStopEvent2.CanStop(int fCanStop)
        {
            Out("IDebugCanStopEvent2.CanStop");
            return NativeMethods.S_OK;
        }
        /// <summary>
        /// Gets the program on which the stepping input operation can be carried out.
        /// </summary>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        int IDebugCanStopEvent2.GetCodeContext(out IDebugCodeContext2 ppCodeContext)
        {
            Out("IDebugCanStopEvent2.GetCodeContext");
            // CanStop queries report no code context, no document context and a reason of 0.
            ppCodeContext = null;
            return NativeMethods.S_OK;
        }
        int IDebugCanStopEvent2.GetDocumentContext(out IDebugDocumentContext2 ppDocCxt)
        {
            Out("IDebugCanStopEvent2.GetDocumentContext");
            ppDocCxt = null;
            return NativeMethods.S_OK;
        }
        int IDebugCanStopEvent2.GetReason(out uint pcr)
        {
            Out("IDebugCanStopEvent2.GetReason");
            pcr = 0;
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugDocumentTextEvents2 Members
        // Document text notifications are accepted and ignored, and each one reports S_OK.
        int IDebugDocumentTextEvents2.onDestroy()
        {
            Out("IDebugDocumentTextEvents2.onDestroy");
            return NativeMethods.S_OK;
        }
        int IDebugDocumentTextEvents2.onInsertText(Microsoft.VisualStudio.Debugger.Interop.TEXT_POSITION pos,uint dwNumToInsert)
        {
            Out("IDebugDocumentTextEvents2.onInsertText");
            return NativeMethods.S_OK;
        }
        int IDebugDocumentTextEvents2.onRemoveText(Microsoft.VisualStudio.Debugger.Interop.TEXT_POSITION pos,uint dwNumToRemove)
        {
            Out("IDebugDocumentTextEvents2.onRemoveText");
            return NativeMethods.S_OK;
        }
        int IDebugDocumentTextEvents2.onReplaceText(Microsoft.VisualStudio.Debugger.Interop.TEXT_POSITION pos,uint dwNumToReplace)
        {
            Out("IDebugDocumentTextEvents2.onReplaceText");
            return NativeMethods.S_OK;
        }
        int IDebugDocumentTextEvents2.onUpdateDocumentAttributes(uint textdocattr)
        {
            Out("IDebugDocumentTextEvents2.onUpdateDocumentAttributes");
            return NativeMethods.S_OK;
        }
        int IDebugDocumentTextEvents2.onUpdateTextAttributes(Microsoft.VisualStudio.Debugger.Interop.TEXT_POSITION pos,uint dwNumToUpdate)
        {
            Out("IDebugDocumentTextEvents2.onUpdateTextAttributes");
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugEngineCreateEvent2 Members

        /// <summary>
        /// Gets the debug engine (DE) that was loaded.
        /// </summary>
        /// <param name="pEngine">[out] Returns an IDebugEngine2 interface representing
        /// the debug engine (DE) that was loaded.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        int IDebugEngineCreateEvent2.GetEngine(out IDebugEngine2 pEngine)
        {
            Out("IDebugEngineCreateEvent2.GetEngine");
            // Reports the engine passed at construction. Dispose does not clear this reference.
            pEngine = _engine;
            return NativeMethods.S_OK;
        }

        #endregion

        #region IDebugErrorEvent2 Members

        /// <summary>
        /// Gets an error message contained within an IDebugErrorEvent2 object.
        /// </summary>
        /// <param name="pMessageType">[out] 0x10 for modal, 0x20 for non-modal message.</param>
        /// <param name="pbstrErrorFormat">[out] Displayed error.</param>
        /// <param name="phrErrorReason">[out] Error HRESULT code.</param>
        /// <param name="pdwType">[out] Values taken set from Sdm.h (SPAPI_ Constants).</param>
        /// <param name="pbstrHelpFileName">[out] Help file name.</param>
        /// <param name="pdwHelpId">[out] Help ID.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        int IDebugErrorEvent2.GetErrorMessage(
                        out uint    pMessageType
                        , out string  pbstrErrorFormat
                        , out int   phrErrorReason
                        , out uint  pdwType
                        , out string  pbstrHelpFileName
                        , out uint  pdwHelpId)
        {
            Out("IDebugErrorEvent2.GetErrorMessage");
            // The Error event layout is: 0 message type (uint), 1 format text, 2 HRESULT (int), 3
            // type (uint), 4 help file name, 5 help id (uint). Numeric slots must hold exactly
            // these boxed types or the unboxing throws. A missing text slot gives an empty string,
            // but a present non-string gives null.
            pMessageType                = (uint)((_args != null) && (0 < _args.Length)
                                        ? (uint)_args[0]
                                        : (uint)0);
            pbstrErrorFormat            = ((_args != null) && (1 < _args.Length))
                                        ? _args[1] as string
                                        : string.Empty;
            phrErrorReason              = (int)((_args != null) && (2 < _args.Length)
                                        ? (int)_args[2]
                                        : (int)0);
            pdwType                     = (uint)((_args != null) && (3 < _args.Length)
                                        ? (uint)_args[3]
                                        : (uint)0);
            pbstrHelpFileName           = ((_args != null) && (4 < _args.Length)
                                        ? _args[4] as string
                                        : string.Empty);
            pdwHelpId                   = (uint)((_args != null) && (5 < _args.Length)
                                        ? (uint)_args[5]
                                        : (uint)0);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugExceptionEvent2 Members

        /// <summary>
        /// Determines whether the exception information can be sent to the program being
        /// debugged.
        /// </summary>
        /// <returns>Should return S_OK if the event information can be passed on to the program that is
        /// being debugged, S_FALSE if it cannot, or an error code otherwise.</returns>
        /// <remarks>
        /// Debug engines (DE) that support edit-and-continue need to choose which
        /// exceptions can be sent to the process that is being debugged. After being notified of the
        /// current debugger state, call this method to retrieve a result that indicates
        /// for which exceptions your debug engine will perform edit-and-continue. This
        /// method is typically called in other IDebugExceptionEvent2 methods.
        /// </remarks>
        int IDebugExceptionEvent2.CanPassToDebuggee()
        {
            Out("IDebugExceptionEvent2.CanPassToDebuggee");
            // Slot 0 must be a boxed int, and it is returned as the HRESULT. Without arguments the
            // answer is S_OK.
            return ((_args != null) && (_args.Length > 0)
                        ? (int)_args[0]
                        : NativeMethods.S_OK);
        }
        int IDebugExceptionEvent2.GetException(EXCEPTION_INFO[] pExceptionInfo)
        {
            Out("IDebugExceptionEvent2.GetException");
            // Fewer than two arguments report E_NOTIMPL. Otherwise slot 1 must be a boxed
            // EXCEPTION_INFO, and the caller's array must have at least one element.
            if ((_args == null) || (_args.Length <= 1))
                return unchecked((int)0x80004001); // E_NOTIMPL

            EXCEPTION_INFO XInfo = (EXCEPTION_INFO)_args[1];
            pExceptionInfo[0] = XInfo;

            return NativeMethods.S_OK;
        }
        int IDebugExceptionEvent2.GetExceptionDescription(out string  pbstrDescription)
        {
            Out("IDebugExceptionEvent2.GetExceptionDescription");
            // Slot 2 holds the description. A non-string in that slot gives null rather than an
            // empty string.
            pbstrDescription = ((_args != null) && (_args.Length > 2)
                                        ? _args[2] as string
                                        : string.Empty);
            return NativeMethods.S_OK;
        }
        int IDebugExceptionEvent2.PassToDebuggee(int fPass)
        {
            Out("IDebugExceptionEvent2.PassToDebuggee");
            // Slot 3 must hold an EventHandler, which is invoked whatever fPass is. Missing
            // arguments, a wrong type or an exception thrown by the handler are logged and
            // reported as E_FAIL.
            try
            {
                ((EventHandler)_args[3]).Invoke(this, null);
            }
            catch (Exception ex)
            {
                Devart.SytaTor.Utils.Tracer.WriteException(ex);
                return NativeMethods.E_FAIL;
            }
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugExpressionEvaluationCompleteEvent2 Members

        int IDebugExpressionEvaluationCompleteEvent2.GetExpression(out IDebugExpression2 ppExpr)
        {
            Out("IDebugExpressionEvaluationCompleteEvent2.GetExpression");
            // For expression evaluation, slot 0 holds the expression and slot 1 holds the result.
            ppExpr = ((_args != null) && (_args.Length > 0)
                        ? _args[0] as IDebugExpression2
                        : null);
            return NativeMethods.S_OK;
        }
        int IDebugExpressionEvaluationCompleteEvent2.GetResult(out IDebugProperty2 ppResult)
        {
            Out("IDebugExpressionEvaluationCompleteEvent2.GetResult");
            ppResult = ((_args != null) && (_args.Length > 1)
                        ? _args[1] as IDebugProperty2
                        : null);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugInterceptExceptionCompleteEvent2 Members
        int IDebugInterceptExceptionCompleteEvent2.GetInterceptCookie(out ulong pqwCookie)
        {
            Out("IDebugInterceptExceptionCompleteEvent2.GetInterceptCookie");
            // Slot 0 must be a boxed uint, which is widened to the 64-bit cookie. Only values up
            // to uint.MaxValue can be carried this way, and a boxed ulong throws on unboxing.
            pqwCookie = (uint)((_args != null) && (_args.Length > 0)
                                        ? (uint)_args[0]
                                        : (uint)0);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugMessageEvent2 Members
        int IDebugMessageEvent2.GetMessage(out uint pMessageType
                                    , out string  pbstrMessage
                                    , out uint pdwType
                                    , out string  pbstrHelpFileName
                                    , out uint pdwHelpId)
        {
            Out("IDebugMessageEvent2.GetMessage");
            // The Message layout has no HRESULT slot: 0 message type, 1 text, 2 type, 3 help file,
            // 4 help id. Every index after slot 1 is therefore one lower than in the Error event.
            // The same boxing rules apply.
            pMessageType                = (uint)((_args != null) && (0 < _args.Length)
                                        ? (uint)_args[0]
                                        : (uint)0);
            pbstrMessage                = ((_args != null) && (1 < _args.Length)
                                        ? _args[1] as string
                                        : string.Empty);
            pdwType                     = (uint)((_args != null) && (2 < _args.Length)
                                        ? (uint)_args[2]
                                        : (uint)0);
            pbstrHelpFileName           = ((_args != null) && (3 < _args.Length)
                                        ? _args[3] as string
                                        : string.Empty);
            pdwHelpId                   = (uint)((_args != null) && (4 < _args.Length)
                                        ? (uint)_args[4]
                                        : (uint)0);
            return NativeMethods.S_OK;
        }
        // The response is accepted and ignored.
        int IDebugMessageEvent2.SetResponse(uint dwResponse)
        {
            Out("IDebugMessageEvent2.SetResponse");
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugModuleLoadEvent2 Members
        int IDebugModuleLoadEvent2.GetModule(out IDebugModule2 pModule
                                            , ref string pbstrDebugMessage
                                            , ref int pbLoad)
        {
            Out("IDebugModuleLoadEvent2.GetModule");

            // Module load reports no module, an empty message and a zero load flag, whatever
            // arguments were supplied.
            pModule = null;

            pbstrDebugMessage = "";
            pbLoad = 0;
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugOutputStringEvent2 Members

        int IDebugOutputStringEvent2.GetString(out string  pbstrString)
        {
            Out("IDebugOutputStringEvent2.GetString");
            // A non-string in slot 0 gives null rather than an empty string.
            pbstrString = ((_args != null) && (_args.Length > 0)
                                        ? _args[0] as string
                                        : string.Empty);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugProgramDestroyEvent2 Members

        int IDebugProgramDestroyEvent2.GetExitCode(out uint  pdwExit)
        {
            Out("IDebugProgramDestroyEvent2.GetExitCode");
            // Slot 0 must hold a boxed uint exit code, so a boxed int such as -1 throws on
            // unboxing. With no arguments the exit code is 0.
            pdwExit = (uint)((_args != null) && (_args.Length > 0)
                                        ? (uint)(uint)_args[0]
                                        : (uint)0);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugPropertyCreateEvent2 Members

        int IDebugPropertyCreateEvent2.GetDebugProperty(out IDebugProperty2 ppProperty)
        {
            Out("IDebugPropertyCreateEvent2.GetDebugProperty");
            // Property create, property destroy and return value events all read slot 0 as an
            // IDebugProperty2.
            ppProperty = ((_args != null) && (_args.Length > 0)
                                        ? _args[0] as IDebugProperty2
                                        : null);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugPropertyDestroyEvent2 Members

        int IDebugPropertyDestroyEvent2.GetDebugProperty(out IDebugProperty2 ppProperty)
        {
            Out("IDebugPropertyDestroyEvent2.GetDebugProperty");
            ppProperty = ((_args != null) && (_args.Length > 0)
                                        ? _args[0] as IDebugProperty2
                                        : null);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugReturnValueEvent2 Members
        int IDebugReturnValueEvent2.GetReturnValue(out IDebugProperty2 ppReturnValue)
        {
            Out("IDebugReturnValueEvent2.GetReturnValue");
            ppReturnValue = ((_args != null) && (_args.Length > 0)
                                        ? _args[0] as IDebugProperty2
                                        : null);
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugSymbolSearchEvent2 Members
        /// <summary>
        /// Returns information about a module from a symbol search event.
        /// </summary>
        /// <param name="pModule">[out] Pointer to an IDebugModule2 object that defines the module on which the search is being performed.</param>
        /// <param name="pbstrDebugMessage">Returns a debug message.</param>
        /// <param name="pdwModuleInfoFlags">[out] Returns a bitmask of flags that indicate which information about the module is displayed in the dialog box. Values can be taken from the enumeration.</param>
        /// <returns>Should return S_OK if successful, or an error code otherwise.</returns>
        int IDebugSymbolSearchEvent2.GetSymbolSearchInfo(out IDebugModule3 pModule
                                    , ref string  pbstrDebugMessage
                                    , out uint pdwModuleInfoFlags)
        {
            // Symbol search reports no module, an empty message and no flags, whatever arguments
            // were supplied.
            pModule = null;
            Out("IDebugSymbolSearchEvent2.GetSymbolSearchInfo");
            pbstrDebugMessage = "";
            pdwModuleInfoFlags = 0;
            return NativeMethods.S_OK;
        }
        #endregion

        #region IDebugThreadDestroyEvent2 Members

        int IDebugThreadDestroyEvent2.GetExitCode(out uint  pdwExit)
        {
            Out("IDebugThreadDestroyEvent2.GetExitCode");
            // Slot 0 must hold a boxed uint exit code, so a boxed int such as -1 throws on
            // unboxing. With no arguments the exit code is 0.
            pdwExit = (uint)((_args != null) && (_args.Length > 0)
                                        ? (uint)(uint)_args[0]
                                        : (uint)0);
            return NativeMethods.S_OK;
        }
        #endregion
    }
}
