/*
 * Two enumerators that expose lists of error breakpoints and bound breakpoints through the
 * debugger's COM enumeration interfaces; the constructors only pass the list to EnumBase, which
 * does all the enumeration.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
  internal class MyErrorBreakpointEnumerator: EnumBase<IDebugErrorBreakpoint2, IEnumDebugErrorBreakpoints2>, IEnumDebugErrorBreakpoints2
  {
    #region Constructors And Destructors

    public MyErrorBreakpointEnumerator(IList<IDebugErrorBreakpoint2> errorBreakpoints)
      : base(errorBreakpoints)
    {
    }

    #endregion
  }
  internal class MyBoundBreakpointEnumerator: EnumBase<IDebugBoundBreakpoint2, IEnumDebugBoundBreakpoints2>, IEnumDebugBoundBreakpoints2
  {
    #region Constructors And Destructors

    public MyBoundBreakpointEnumerator(IList<IDebugBoundBreakpoint2> boundBreakpoints)
      : base(boundBreakpoints)
    {
    }

    #endregion
  }
}
