using System.Windows.Forms;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// IComparableHost represents a control that contains a TextEditor inside, adds controls such as line numbers, sync screen, push changes, mergescreen.
	/// </summary>
	public interface IComparableHost : System.IDisposable
    {
        /// <summary>
        /// Occurs when the IComparableHost needs to render. 
        /// </summary>
        event RenderEventHandler Render;
		
		/// <summary>
		/// Returns the inner editor.
        /// </summary>
        ITextEditorEx GetEditor();

		/// <summary>
		/// Must be called before the host is shown. It provides the service provider and the
		/// Windows Forms parent control.
		/// </summary>
		void SetParent(System.IServiceProvider svcProvider, Control parentControl);
	}
}
