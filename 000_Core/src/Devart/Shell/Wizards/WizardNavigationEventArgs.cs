using System;

namespace Devart.Shell.Wizards
{
  /// <summary>Raised by a wizard that asks its window to show the page with the given id.</summary>
  public class WizardNavigationEventArgs : EventArgs
  {
    private readonly string pageId;

    public WizardNavigationEventArgs(string pageId)
    {
      this.pageId = pageId;
    }

    public string PageId
    {
      get { return pageId; }
    }
  }
}
