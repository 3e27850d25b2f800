namespace Devart.Shell.Vs
{
    /// <summary>
    /// Editor exposes only a window handle; callers that need more must cast to the concrete
    /// control.
    /// </summary>
    public interface IVsDocumentWindow
    {
        //
        // Summary:
        //     Returns an editor object, which is usually a control or window.
        //
        // Returns:
        //     The editor object.
        System.Windows.Forms.IWin32Window Editor { get;}
    }
}
