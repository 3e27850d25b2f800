/*
 * Specializes the cacheable UI context service so that the contexts it creates show or hide tool
 * windows while the window is flagged as being changed from a UI context callback. The flag is
 * cleared in a finally block, so it is reset even if setting Visible throws.
 */
namespace Devart.Shell.Studio.ShellImpl.UI
{
  internal class UIContextsServiceCacheable : Devart.Shell.Studio.Services.UIContexts.UIContextsServiceCacheable
  {
    private readonly UIContextsServiceCallbacks _callbacks;

    public UIContextsServiceCacheable() : base()
    {
      _callbacks = new UIContextsServiceCallbacks(this);
    }

    internal override UIContextImpl CreateContextIntance(string contextGuid)
    {
      return new UIContextImplCacheable(contextGuid);
    }

    #region Private members

    private class UIContextImplCacheable : UIContextImpl
    {
      public UIContextImplCacheable(string contextGuid) : base(contextGuid)
      {
      }

      protected override void SetIsActive(IToolWindow wnd, bool val)
      {
        // The cast requires every tool window passed here to be the concrete ToolWindow type; any
        // other implementation throws InvalidCastException.
        ToolWindow wndImpl = (ToolWindow)wnd;
        wndImpl.SetFromUIContextCallBack(true);
        try
        {
          wndImpl.Visible = val;
        }
        finally
        {
          wndImpl.SetFromUIContextCallBack(false);
        }
      }
    }

    #endregion Private members
  }
}
