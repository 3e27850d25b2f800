/*
 * Exposes VsDebugEngine to COM under its own fixed GUID, adding no members.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
  [ComVisible(true), Guid("5EEC1FEB-5211-43d3-9C04-6FAFFE170CDB")]
  public class VsDebugEngine100 : VsDebugEngine
  {
  }
}
