/*
 * Event data with one direction flag, which only the constructor sets, through a private setter.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Compare
{
  public class TabEventArgs : EventArgs
  {
    Boolean forward;

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public TabEventArgs(Boolean forward)
    {
      Forward = forward;
    }

    public Boolean Forward
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return forward;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      private set {
        forward = value;
      }
    }
  }
}
