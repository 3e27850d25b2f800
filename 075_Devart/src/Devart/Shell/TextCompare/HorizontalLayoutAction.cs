/*
 * Latched toggle for the layout manager's CompareMode flag: it is always enabled, and its latched
 * state mirrors the current flag.
 */
using Devart.IoC;

namespace Devart.Shell.TextCompare
{
	public class HorizontalLayoutAction : ILatchedAction
	{
		private readonly TextCompareControl compareControl;

		public HorizontalLayoutAction(TextCompareControl compareControl)
		{
			this.compareControl = compareControl;
		}

    #region ILatchedAction Members

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return "Horizontal Layout"; }
    }

    public bool Execute(params object[] args)
    {
    	// Each call flips the flag, so a second call restores it; the result is true even though
    	// nothing is checked.
    	compareControl.LayoutManager.CompareMode = !compareControl.LayoutManager.CompareMode;
      return true;
    }

    public bool Latched
    {
      get { return compareControl.LayoutManager.CompareMode; }
    }

    #endregion
  }
}
