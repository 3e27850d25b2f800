namespace Devart.SytaTor.UI.Editors
{
    /// <summary>
    /// Defines common behavior for controls that can toggled between the Viewer and Editor state.
    /// </summary>
    public interface IValueViewer
    {
        /// <summary>
        /// true puts the control in the Viewer state, false in the Editor state.
        /// </summary>
        bool IsViewer { get; set; }
    }
}
