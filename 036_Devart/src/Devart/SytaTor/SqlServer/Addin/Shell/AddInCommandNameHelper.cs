/*
 * Builds and parses the names under which shell commands are registered in the host IDE, and maps
 * command state onto IDE status flags. FullName joins the space-free product name, the group and
 * the command with underscores. NativeName prefixes that with the add-in ProgID and a dot, and
 * Split breaks such a name back into an AddinCommandName. The ProgID is read from the shell
 * service's init parameters, so those calls need the shell registered.
 */
namespace Devart.SytaTor.SqlServer.Addin.Shell {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using EnvDTE;
	using EnvDTE80;
	using Microsoft.VisualStudio.CommandBars;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.Shell.Interop;
	using MsoButtonState = Microsoft.VisualStudio.CommandBars.MsoButtonState;
	using Button = DevExpress.XtraBars.BarButtonItem;
	using Devart.Shell;
	using Devart.Shell.Utils;
	using Devart.Shell.Resources;

	/// <summary>
	/// The default instance has every part null, so IsValid is false; Split returns it for
	/// unparseable names.
	/// </summary>
	public struct AddinCommandName {
		#region Fields

		string _Product;
		string _Group;
		string _Command;
		string _Parameter;
		#endregion

		#region Constructors
		public AddinCommandName(string product, string group, string command, string parameter) {
			_Product = product;
			_Group = group;
			_Command = command;
			_Parameter = parameter;
		}
		#endregion

		#region Properties

		public string Product {
			get { return _Product; }
		}

		public string Group {
			get { return _Group; }
		}

		public string Command {
			get { return _Command; }
		}

		public string Parameter {
			get { return _Parameter; }
		}

		/// <summary>
		/// Parameter is optional and is not checked here.
		/// </summary>
		public bool IsValid {
			get { return !String.IsNullOrEmpty(_Product) && !String.IsNullOrEmpty(_Group) && !String.IsNullOrEmpty(_Command); }
		}
		#endregion
	}


	public static class AddInCommandNameHelper {
		public static string InvalidComandNameCharacters {
			get { return new string(s_invalidComandNameChars); }
		}

		#region Fields

		/// <summary>
		/// A dot is rejected because NativeName uses dots as separators and Split splits on them.
		/// </summary>
		private static readonly char[] s_invalidComandNameChars = new char[] { '.' };

		#endregion

		#region Properties

		private static string AddinProgId {
			get {
				// The "as" cast gives null when the init parameters are of another type, and the
				// next line then throws NullReferenceException.
				AddInInitParameters ip = ((ShellBase)ServiceManager.GetService<IShell>()).InitParameters as AddInInitParameters;
				return ip.AddInInstance.ProgID;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// For example, parts "sytaTor", "Edit" and "Run" give "sytaTor_Edit_Run".
		/// </summary>
		private static string Join(params string[] nameParts) {
			return String.Join("_", nameParts);
		}

		public static AddinCommandName Split(string fullName) {
			if (String.IsNullOrEmpty(fullName)) {
				throw new ArgumentException();
			} else {
				// The ProgID itself is a separator. With ProgID "A.Connect", the name
				// "A.Connect.Prod_Edit_Run" yields "Prod", "Edit", "Run"; empty pieces between
				// separators are dropped.
				string[] names = fullName.Split(new string[] { AddinProgId, ".", "_" }, StringSplitOptions.RemoveEmptyEntries);

				if (names.Length >= 3) {
					string product = names[0];
					string group = names[1];
					string command = names[2];
					// Underscores inside a part also split, so any segments past the fourth are
					// discarded.
					string parameter = names.Length > 3 ? names[3] : null;

					return new AddinCommandName(product, group, command, parameter);
				}
			}

			return new AddinCommandName();
		}

		public static bool IsSystemCommand(Devart.Shell.ICommand command) {
			return command.Name == "Refresh";
		}

		/// <summary>
		/// The caller supplies isSystem, for example from IsSystemCommand; system commands map to a
		/// fixed built-in IDE command instead of the add-in name.
		/// </summary>
		public static string NativeName(Devart.Shell.ICommand iCommand, bool isSystem) {
			if (isSystem) {
				return "Edit.RefreshLocalCache";
			} else {
				return AddinProgId + "." + FullName(iCommand);
			}
		}

		/// <summary>
		/// For example, a product name "My Product" gives "MyProduct".
		/// </summary>
		public static string GetProductPrefix() {
			return ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.Name).Replace(" ", "");
		}

		public static string FullName(Devart.Shell.ICommand iCommand) {
			return Join(GetProductPrefix(), iCommand.Group, iCommand.Name);
		}

		/// <summary>
		/// Command's name can't contains "."
		/// </summary>
		public static bool IsCommandNameValid(string commandName) {
			return commandName.IndexOfAny(s_invalidComandNameChars) == -1;
		}

		/// <summary>
		/// A visible, enabled and unchecked command gives Supported|Enabled; a checked one adds
		/// Latched; null gives 0.
		/// </summary>
		public static vsCommandStatus GetCommandStatus(Devart.Shell.ICommand iCommand) {
			vsCommandStatus status = 0;
			if (iCommand != null) {
				status = vsCommandStatus.vsCommandStatusSupported;
				if (!iCommand.Visible)
					status |= vsCommandStatus.vsCommandStatusInvisible;
				if (iCommand.Enabled)
					status |= vsCommandStatus.vsCommandStatusEnabled;
				if (iCommand.Checked)
					status |= vsCommandStatus.vsCommandStatusLatched;
			}
			return status;
		}

		/// <summary>
		/// Same mapping for OLE command state, except Checked is not reflected.
		/// </summary>
		public static OLECMDF GetOleCmdState(Devart.Shell.ICommand command) {
			OLECMDF state = 0;
			if (command != null) {
				state = OLECMDF.OLECMDF_SUPPORTED;
				if (!command.Visible)
					state |= OLECMDF.OLECMDF_INVISIBLE;
				if (command.Enabled)
					state |= OLECMDF.OLECMDF_ENABLED;
			}
			return state;
		}

		#endregion
	}
}
