/*
 * Exposes a list of debug programs as IEnumDebugPrograms2, with the enumeration itself done by
 * EnumBase.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Devart.Shell.Vs
{
  internal class MyProgramEnumerator : EnumBase<IDebugProgram2, IEnumDebugPrograms2>, IEnumDebugPrograms2
  {
    #region Constructors And Destructors

    public MyProgramEnumerator(IList<IDebugProgram2> programs)
      : base(programs)
    {
    }

    #endregion
  }
}
