/*
 * Lists kinds of debugger events, from breakpoint binding and stepping to the start and end of
 * threads, programs and modules.
 */
using System;

namespace Devart.Shell.Vs
{
    /// <summary>
    /// No explicit values are given, so members number from zero in declaration order; reordering
    /// or inserting a member changes the number of every member after it.
    /// </summary>
    public enum DebugEvent
    {
        ActivateDocument,
        Break,
        BreakpointBound,
        BreakpointError,
        BreakpointUnbound,
        Breakpoint,
        CanStop,
        DocumentText,
        EngineCreate,
        EntryPoint,
        Error,
        Exception,
        ExpressionEvaluationComplete,
        InterceptExceptionComplete,
        LoadComplete,
        Message,
        ModuleLoad,
        OutputString,
        ProgramCreate,
        ProgramDestroy,
        PropertyCreate,
        PropertyDestroy,
        ReturnValue,
        StopComplete,
        StepComplete,
        SymbolSearch,
        ThreadCreate,
        ThreadDestroy,
        ThreadNameChanged
    }
}
