/*
 * Supplies an ICallStackManager with no real frames. CallStack is always a new empty list, and its
 * setter, along with those of CurrentFrame and Unload, does nothing. CurrentFrame only reports
 * whether the Visual Studio debugger currently has a stack frame.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Debugger;

namespace Devart.SytaTor.ZalbeLia.Integration
{
  class AddinCallStackManager: ICallStackManager
  {
    public IList<IStackFrame> CallStack
    {
      get
      {
        return new List<IStackFrame>();
      }
      set
      {
      }
    }

    public event EventHandler CallStackChanged;
    /// <summary>
    /// A single placeholder frame is shared by every CurrentFrame read. Every member of FakeFrame
    /// throws, so callers may test it for null but must not read from it.
    /// </summary>
    FakeFrame fakeFrame = new FakeFrame();

    class FakeFrame : IStackFrame
    {
      #region IStackFrame Members

      public IDocumentContext DocumentContext
      {
        get { throw new NotImplementedException(); }
      }

      public FrameInfo Info
      {
        get { throw new NotImplementedException(); }
      }

      public string Name
      {
        get { throw new NotImplementedException(); }
      }

      public int StackDepth
      {
        get { throw new NotImplementedException(); }
      }

      #endregion
    }

    public IStackFrame CurrentFrame
    {
      get
      {
        // If the integrated service provider or DTE2 service cannot be resolved, this chain fails
        // rather than returning null.
        if (ServiceManager.GetService<Integration.IIntegratedServiceProvider>().GetService<EnvDTE80.DTE2>().Debugger.CurrentStackFrame != null)
          return fakeFrame;
        else
          return null;
      }
      set
      {
      }
    }

    public event EventHandler<FrameChangedEventArgs> CurrentFrameChanged;

    public void Unload()
    {
    }
  }
}
