using Devart.Shell;
using Devart.Shell.UI;

namespace Devart.SytaTor.ZalbeLia.ToolWindows.CodeSnippets.UI
{
	/// <summary>
	/// Provides tool window information for code snippets toolwindow.
	/// </summary>
	internal class CodeSnippetsToolWindowInfo : ToolWindowInfo
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="CodeSnippetsToolWindowInfo"/> class.
		/// </summary>
		public CodeSnippetsToolWindowInfo()
			: base(Devart.SytaTor.ToolWindows.CodeSnippets, ZalbeLiaSR.CodeSnippetsCaption, new ImageDescriptor(909))
		{
		}

		#endregion
		#region Properties

		/// <summary>
		/// Gets the associated feature id of toolWindow.
		/// </summary>
		public override string Feature
		{
			// The feature identifier that links this tool window to its feature.
			get { return "CodeSnippets"; }
		}

		#endregion

		/// <summary>
		/// Creates the tool window control.
		/// </summary>
		public override IToolWindowControl CreateToolWindowControl()
		{
			// A new control is created on every call.
			return new CodeSnippetsToolWindow();
		}
	}
}
