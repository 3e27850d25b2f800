using Devart.Shell;

namespace eAhcE7r0t84d0WVJ8l8
{
	/// <summary>
	/// The host IDE's Output tool window as the add-in's output service holds it: an IWindow on
	/// the IDE's window, whose panes HdgVzH1DFE() hands out.
	/// </summary>
	internal sealed class OutputWindow : IWindow
	{
		private readonly EnvDTE.Window window;

		public OutputWindow(EnvDTE.Window window)
		{
			this.window = window;
		}

		/// <summary>The IDE's output window object, which holds the panes.</summary>
		public EnvDTE.OutputWindow HdgVzH1DFE()
		{
			return (EnvDTE.OutputWindow)window.Object;
		}

		public string Caption
		{
			get { return window.Caption; }
			set { window.Caption = value; }
		}

		public bool Visible
		{
			get { return window.Visible; }
			set { window.Visible = value; }
		}

		public IHelpContext HelpContext { get; set; }

		public void Activate()
		{
			window.Activate();
		}

		public void Show()
		{
			window.Visible = true;
			window.Activate();
		}

		public void ShowNoActivate()
		{
			window.Visible = true;
		}

		public bool Close()
		{
			window.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo);
			return true;
		}

		public void Dispose()
		{
		}
	}
}
