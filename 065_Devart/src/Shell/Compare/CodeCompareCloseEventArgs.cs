/*
 * Event data that carries a result file path, exposed both as a public readonly field and through
 * a read-only property.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.Shell.Interfaces.Compare;

namespace Devart.Shell.Compare
{
  public class CodeCompareCloseEventArgs : EventArgs
  {
    public readonly String resultFilePath;

    /// <summary>
    /// The parameterless form uses an empty path, not null.
    /// </summary>
    [ MethodImpl( MethodImplOptions.NoInlining )]
    public CodeCompareCloseEventArgs()
      : this(String.Empty)
    {
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public CodeCompareCloseEventArgs(String resultFilePath)
    {
      this.resultFilePath = resultFilePath;
    }

    public String ResultFilePath
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get { return resultFilePath; }
    }
  }
}
