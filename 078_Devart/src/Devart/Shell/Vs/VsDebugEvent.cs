/*
 * Packs one debugger notification into a single object that implements a large set of Visual
 * Studio debug event interfaces. It holds the engine, a DebugEvent kind, attribute flags and a
 * positional object array. Most interface getters read a typed value from a fixed slot of that
 * array through GetObject, and return a default when the slot is missing or holds another type.
 * Code that builds an event must put each payload object in the slot the matching interface reads;
 * for example, the error event expects message type, format, reason, type, help file and help id
 * in slots 0 through 5. Several interfaces return fixed values or do nothing, and every method
 * returns an HRESULT.
 */
using System;
using System.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using Devart.Shell.Debugger;

namespace Devart.Shell.Vs {
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class VsDebugEvent : IDebugEvent2, IDebugActivateDocumentEvent2, 
		IDebugBreakEvent2, IDebugBreakpointBoundEvent2, IDebugBreakpointErrorEvent2, 
		IDebugBreakpointUnboundEvent2, IDebugBreakpointEvent2, IDebugCanStopEvent2,
		IDebugDocumentTextEvents2, IDebugEngineCreateEvent2, IDebugEntryPointEvent2, 
		IDebugErrorEvent2, IDebugExceptionEvent2, IDebugExpressionEvaluationCompleteEvent2,
		IDebugInterceptExceptionCompleteEvent2, IDebugLoadCompleteEvent2, IDebugMessageEvent2,
		IDebugModuleLoadEvent2, IDebugOutputStringEvent2, IDebugProgramCreateEvent2, 
		IDebugProgramDestroyEvent2, IDebugPropertyCreateEvent2, IDebugPropertyDestroyEvent2,
		IDebugReturnValueEvent2, IDebugStopCompleteEvent2, IDebugStepCompleteEvent2, 
		IDebugSymbolSearchEvent2, IDebugThreadCreateEvent2, IDebugThreadDestroyEvent2, 
		IDebugThreadNameChangedEvent2, IDebugProcessCreateEvent2, IDebugProcessDestroyEvent2 {

		/// <summary>
		/// The objects array is kept as the same reference, not copied, so later changes to it by
		/// the creator are seen by every getter.
		/// </summary>
		public VsDebugEvent(IDebugEngine2 debugEngine, DebugEvent eventType,
			enum_EVENTATTRIBUTES attributes, object[] objects) {
			this.debugEngine = debugEngine;
			this.eventType = eventType;
			this.attributes = attributes;
			this.eventData = objects;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public DebugEvent EventType {
			get { return eventType; }
		}

		/// <summary>
		/// True only when the array exists and has an element at index; for a two-element array,
		/// index 1 is valid and index 2 is not.
		/// </summary>
		private bool IsValidParamIndex(int index) {
			return eventData != null && eventData.Length > index;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		private T GetObject<T>(int index, T defaultValue = default(T)) {
			if (IsValidParamIndex(index)) {
				object obj = eventData[index];
				if (obj is T)
					return (T)obj;
			}
			return defaultValue;
		}

		#region IDebugEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		public int GetAttributes(out uint pdwAttrib) {
			TraceLog.TraceEnter();
			// The attribute flags go to the caller as their raw numeric value.
			pdwAttrib = (uint)attributes;
			return VSConstants.S_OK;
		}

		#endregion

		#region IDebugActivateDocumentEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugActivateDocumentEvent2.GetDocument(out IDebugDocument2 ppDoc) {
			TraceLog.TraceEnter();
			// The document is read from slot 0; its context from slot 0 or, failing that, slot 1.
			ppDoc = GetObject<IDebugDocument2>(0);
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugActivateDocumentEvent2.GetDocumentContext(out IDebugDocumentContext2 ppDocContext) {
			TraceLog.TraceEnter();
			ppDocContext = GetObject<IDebugDocumentContext2>(0) ?? GetObject<IDebugDocumentContext2>(1);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugBreakpointBoundEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugBreakpointBoundEvent2.EnumBoundBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum) {
			TraceLog.TraceEnter();
			// The enumerator of bound breakpoints is in slot 0 and the pending breakpoint is in
			// slot 1, which GetPendingBreakpoint reads.
			ppEnum = GetObject<IEnumDebugBoundBreakpoints2>(0);
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugBreakpointBoundEvent2.GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBP) {
			TraceLog.TraceEnter();
			ppPendingBP = GetObject<IDebugPendingBreakpoint2>(1);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugBreakpointErrorEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugBreakpointErrorEvent2.GetErrorBreakpoint(out IDebugErrorBreakpoint2 ppErrorBP) {
			TraceLog.TraceEnter();
			ppErrorBP = GetObject<IDebugErrorBreakpoint2>(0);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugBreakpointUnboundEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugBreakpointUnboundEvent2.GetBreakpoint(out IDebugBoundBreakpoint2 ppBP) {
			TraceLog.TraceEnter();
			ppBP = GetObject<IDebugBoundBreakpoint2>(0);
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugBreakpointUnboundEvent2.GetReason(out uint pdwUnboundReason) {
			TraceLog.TraceEnter();
			// The breakpoint sits in slot 0 and the reason in slot 1; a uint in slot 0 is still
			// accepted as the reason.
			pdwUnboundReason = GetObject<uint>(1, GetObject<uint>(0));
			return VSConstants.S_OK;
		}

		#endregion

		#region IDebugBreakpointEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugBreakpointEvent2.EnumBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum) {
			TraceLog.TraceEnter();
			// Reads the same slot 0 enumerator as the bound-breakpoint event.
			ppEnum = GetObject<IEnumDebugBoundBreakpoints2>(0);
			return VSConstants.S_OK;
		}

		#endregion

		#region IDebugCanStopEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugCanStopEvent2.CanStop(int fCanStop) {
			// The caller's fCanStop answer is ignored and success is returned.
			TraceLog.TraceEnter();
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugCanStopEvent2.GetCodeContext(out IDebugCodeContext2 ppCodeContext) {
			TraceLog.TraceEnter();
			ppCodeContext = GetObject<IDebugCodeContext2>(0);
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugCanStopEvent2.GetDocumentContext(out IDebugDocumentContext2 ppDocCxt) {
			TraceLog.TraceEnter();
			// The document context and the reason are fixed at null and 0, whatever the event data
			// holds.
			ppDocCxt = null;
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugCanStopEvent2.GetReason(out uint pcr) {
			TraceLog.TraceEnter();
			pcr = 0;
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugDocumentTextEvents2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugDocumentTextEvents2.onDestroy() {
			// The document text callbacks do nothing beyond returning success.
			TraceLog.TraceEnter();
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugDocumentTextEvents2.onInsertText(TEXT_POSITION pos, uint dwNumToInsert) {
			TraceLog.TraceEnter();
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugDocumentTextEvents2.onRemoveText(TEXT_POSITION pos, uint dwNumToRemove) {
			TraceLog.TraceEnter();
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugDocumentTextEvents2.onReplaceText(TEXT_POSITION pos, uint dwNumToReplace) {
			TraceLog.TraceEnter();
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugDocumentTextEvents2.onUpdateDocumentAttributes(uint textdocattr) {
			TraceLog.TraceEnter();
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugDocumentTextEvents2.onUpdateTextAttributes(TEXT_POSITION pos, uint dwNumToUpdate) {
			TraceLog.TraceEnter();
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugEngineCreateEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugEngineCreateEvent2.GetEngine(out IDebugEngine2 pEngine) {
			TraceLog.TraceEnter();
			// Returns the engine given to the constructor, not a value from the event data.
			pEngine = debugEngine;
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugErrorEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugErrorEvent2.GetErrorMessage(out uint pMessageType, out string pbstrErrorFormat, out int phrErrorReason, out uint pdwType, out string pbstrHelpFileName, out uint pdwHelpId) {
			TraceLog.TraceEnter();
			// Numeric fields default to 0 and strings to empty when their slot is missing or of
			// another type.
			pMessageType = GetObject<uint>(0);
			pbstrErrorFormat = GetObject<string>(1, string.Empty);
			phrErrorReason = GetObject<int>(2);
			pdwType = GetObject<uint>(3);
			pbstrHelpFileName = GetObject<string>(4, string.Empty);
			pdwHelpId = GetObject<uint>(5);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugExceptionEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugExceptionEvent2.CanPassToDebuggee() {
			TraceLog.TraceEnter();
			// With no slot 0 the answer is S_OK. Otherwise slot 0 is returned directly as the
			// HRESULT; a non-int value there gives 0, which equals S_OK.
			if (!IsValidParamIndex(0))
				return VSConstants.S_OK;
			return GetObject<int>(0);
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugExceptionEvent2.GetException(EXCEPTION_INFO[] pExceptionInfo) {
			TraceLog.TraceEnter();
			// Requires at least two slots. Slot 1 is copied into the caller's array element 0, and
			// a non-EXCEPTION_INFO value there writes a default struct.
			if (!IsValidParamIndex(1))
				return VSConstants.E_NOTIMPL;
			pExceptionInfo[0] = GetObject<EXCEPTION_INFO>(1);
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugExceptionEvent2.GetExceptionDescription(out string pbstrDescription) {
			TraceLog.TraceEnter();
			// The description comes from slot 2, defaulting to an empty string.
			pbstrDescription = GetObject<string>(2, string.Empty);
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugExceptionEvent2.PassToDebuggee(int fPass) {
			TraceLog.TraceEnter();
			try {
				// Slot 3 must hold an EventHandler, which is invoked with this event and null
				// arguments; fPass is not used. If the slot is missing or of another type the call
				// throws, and the exception is logged and turned into E_FAIL.
				GetObject<EventHandler>(3)(this, null);
			}
			catch (Exception exc) {
				TraceLog.LogException(exc);
				return VSConstants.E_FAIL;
			}
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugExpressionEvaluationCompleteEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugExpressionEvaluationCompleteEvent2.GetExpression(out IDebugExpression2 ppExpr) {
			TraceLog.TraceEnter();
			ppExpr = GetObject<IDebugExpression2>(1);
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Gets the result of the evaluation.
		/// </summary>
		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugExpressionEvaluationCompleteEvent2.GetResult(out IDebugProperty2 ppResult) {
			TraceLog.TraceEnter();
			// Reads slot 1 and gives null when it holds no IDebugProperty2.
			ppResult = GetObject<IDebugProperty2>(1);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugInterceptExceptionCompleteEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugInterceptExceptionCompleteEvent2.GetInterceptCookie(out ulong pqwCookie) {
			TraceLog.TraceEnter();
			// The cookie must be boxed as ulong in slot 0; any other type gives 0.
			pqwCookie = GetObject<ulong>(0);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugMessageEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugMessageEvent2.GetMessage(out uint pMessageType, out string pbstrMessage, out uint pdwType, out string pbstrHelpFileName, out uint pdwHelpId) {
			TraceLog.TraceEnter();
			// Same order as the error event without the reason: type, text, type flags, help file,
			// help id in slots 0 through 4.
			pMessageType = GetObject<uint>(0);
			pbstrMessage = GetObject<string>(1, string.Empty);
			pdwType = GetObject<uint>(2);
			pbstrHelpFileName = GetObject<string>(3, string.Empty);
			pdwHelpId = GetObject<uint>(4);
			return VSConstants.S_OK;
		}

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugMessageEvent2.SetResponse(uint dwResponse) {
			// The response is discarded.
			TraceLog.TraceEnter();
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugModuleLoadEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugModuleLoadEvent2.GetModule(out IDebugModule2 pModule,
			ref string pbstrDebugMessage, ref int pbLoad) {
			TraceLog.TraceEnter();
			// The ref arguments are overwritten with fixed values, so a module is never reported
			// and loading is reported as 0.
			pModule = null;
			pbstrDebugMessage = "";
			pbLoad = 0;
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugOutputStringEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugOutputStringEvent2.GetString(out string pbstrString) {
			TraceLog.TraceEnter();
			// The output text is in slot 0, defaulting to empty.
			pbstrString = GetObject<string>(0, string.Empty);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugProgramDestroyEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugProgramDestroyEvent2.GetExitCode(out uint pdwExit) {
			TraceLog.TraceEnter();
			// Slot 0 must hold a boxed uint; a boxed int there yields exit code 0.
			pdwExit = GetObject<uint>(0);
			TraceLog.TraceExit(pdwExit);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugPropertyCreateEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugPropertyCreateEvent2.GetDebugProperty(out IDebugProperty2 ppProperty) {
			TraceLog.TraceEnter();
			// Property create, property destroy and return value events all read their property
			// from slot 0.
			ppProperty = GetObject<IDebugProperty2>(0);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugPropertyDestroyEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugPropertyDestroyEvent2.GetDebugProperty(out IDebugProperty2 ppProperty) {
			TraceLog.TraceEnter();
			ppProperty = GetObject<IDebugProperty2>(0);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugReturnValueEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugReturnValueEvent2.GetReturnValue(out IDebugProperty2 ppReturnValue) {
			TraceLog.TraceEnter();
			ppReturnValue = GetObject<IDebugProperty2>(0);
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugSymbolSearchEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugSymbolSearchEvent2.GetSymbolSearchInfo(out IDebugModule3 pModule, ref string pbstrDebugMessage, out uint pdwModuleInfoFlags) {
			TraceLog.TraceEnter();
			// Reports no module, an empty message and no flags regardless of the event data.
			pModule = null;
			pbstrDebugMessage = string.Empty;
			pdwModuleInfoFlags = 0;
			return VSConstants.S_OK;
		}
		#endregion

		#region IDebugThreadDestroyEvent2 Members

		[Obfuscation(Exclude = true, ApplyToMembers = false)]
		int IDebugThreadDestroyEvent2.GetExitCode(out uint pdwExit) {
			TraceLog.TraceEnter();
			// Reads the exit code like the program destroy event, from slot 0 as uint.
			pdwExit = GetObject<uint>(0);
			return VSConstants.S_OK;
		}
		#endregion
		#region Object Members
		public override string ToString() {
			// Formats the kind and attributes by their enum text.
			return string.Format("EventType: '{0}', Attributes: '{1}'", eventType, attributes);
		}
		#endregion
		#region Private Fields
		IDebugEngine2 debugEngine;
		DebugEvent eventType;
		enum_EVENTATTRIBUTES attributes;
		/// <summary>
		/// Positional payload; the meaning of each slot depends only on which interface method
		/// reads it.
		/// </summary>
		object[] eventData;
		#endregion
	}
}
