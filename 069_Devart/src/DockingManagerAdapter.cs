/*
 * Implements IDockingManager by passing both AddPanel overloads, docked by side or floating at a
 * point, straight to the shell window service.
 */
using Devart.Shell;
using Devart.Windows.Forms.Drawing;

internal class DockingManagerAdapter : IDockingManager
{
    /// <summary>
    /// The window service is read once at construction. The as-cast leaves this null when that
    /// service is not a DockingSiteManager.
    /// </summary>
    private readonly DockingSiteManager myManager = ServiceManager.Windows as DockingSiteManager;

    #region IDockingManager Members

    public IToolWindow AddPanel(DockingSide dockSide, string caption, IToolWindowControl content, ImageResource image)
    {
        return myManager.AddPanel(dockSide, caption, content, image);
    }

    public IToolWindow AddPanel(System.Drawing.Point absolutePos, string caption, IToolWindowControl content, ImageResource image)
    {
        return myManager.AddPanel(absolutePos, caption, content, image);
    }

    #endregion
}
