using System;
using System.Reflection;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Resources;
using Devart.SytaTor.Vs;
using AddInWindowing;

namespace Devart.SytaTor.SqlServer.Addin.Shell {
	/// <summary>
	/// The object for implementing an Add-in.
	/// </summary>
	public abstract class ConnectBase : IDTExtensibility2, IDTCommandTarget, AddIn {

		/// <summary>
		/// Null until OnConnection loads it in a startup mode; QueryStatus checks for that before
		/// routing commands.
		/// </summary>
		private AddInShell shell;
		private EnvDTE80.DTE2 dte;
		private IProductInfo productInfo;
		/// <summary>
		/// Backs AddIn.Connected; set only after the shell has loaded, so a failed connect leaves
		/// it false.
		/// </summary>
		private bool _connected;

		/// <summary>
		/// Creates a new instance of <see cref="ConnectBase"/> class.
		/// </summary>
		public ConnectBase() {
		}

		/// <summary>
		/// Creates <see cref="IProductInfo"/> instance used as default for shell initialization.
		/// </summary>
		protected abstract IProductInfo CreateProductInfo();

		/// <summary>
		/// Gets the <see cref="IProductInfo"/> instance used as default for shell initialization.
		/// </summary>
		protected IProductInfo ProductInfo {
			get {
				// Created once on first use, so CreateProductInfo runs at most once per instance
				// unless it returns null.
				if (productInfo == null) {
					productInfo = CreateProductInfo();
				}
				return productInfo;
			}
		}

        /// <summary>
        /// Creates shell.
        /// </summary>
        /// <param name="application">The application</param>
        /// <param name="connectMode">The connect mode</param>
        /// <param name="addInInst">The add-in instance</param>
        /// <param name="custom">The custom parameter array</param>
		public virtual void OnConnection(object application, ext_ConnectMode connectMode,
			object addInInst, ref System.Array custom) {
			try {
				EnvDTE.AddIn addInInstance = (EnvDTE.AddIn)addInInst;
				// Falls back to the add-in's own DTE when the host object is not a DTE2.
				dte = application as EnvDTE80.DTE2 ?? (EnvDTE80.DTE2)addInInstance.DTE;
				if (connectMode == ext_ConnectMode.ext_cm_AfterStartup ||
					connectMode == ext_ConnectMode.ext_cm_Startup) {
					// The DTE has to be published before the shell starts, since LoadShell runs
					// right after it.
					ServicesSupplier.Dte = dte;
					LoadShell(addInInstance, dte, ProductInfo);
				}
				// In AfterStartup mode OnStartupComplete is not raised, so the shell is
				// initialised here; in Startup mode OnStartupComplete does it later.
				if (connectMode == ext_ConnectMode.ext_cm_AfterStartup) {
					InitShell();
				}
                _connected = true;
			}
			catch (Exception ex) {
                Tracer.WriteException(ex);
				ServiceManager.HandleException(this, ex);
				// Rethrown so the host sees the failure and can try to connect again.
				throw; // Visual Studio requires exception for next try to connect
			}
		}

		/// <summary>
		/// Disposes shell.
		/// </summary>
		/// <param name="disconnectMode">The disconnect mode</param>
		/// <param name="custom">The custom parameter array</param>
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom) {
			try {
				if (disconnectMode == ext_DisconnectMode.ext_dm_UserClosed ||
					disconnectMode == ext_DisconnectMode.ext_dm_HostShutdown) {
					// Only these two modes dispose the shell; any other mode only clears the
					// connected flag.
					if (shell != null) {
						shell.Dispose();
					}
				}
				_connected = false;
			}
			catch (Exception ex) {
				ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// (no description)
		/// </summary>
		/// <param name="custom">The custom parameter array</param>
		public void OnAddInsUpdate(ref System.Array custom) {
		}

		/// <summary>
		/// Inits if shell is not initialized.
		/// </summary>
		/// <param name="custom">The custom parameter array</param>
		public void OnStartupComplete(ref System.Array custom) {
			try {
				InitShell();
			}
			catch (Exception ex) {
				ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// Stops shell before VS shutting down.
		/// </summary>
		/// <param name="custom">The custom parameter array</param>
		public virtual void OnBeginShutdown(ref System.Array custom) {
			try {
				// The cast assumes the window service is always a ShellWindowService; otherwise
				// the handler reports the exception.
				ShellWindowService productWindows = (ShellWindowService)ServiceManager.Windows;
				productWindows.CloseAllWindows();
			}
			catch (Exception ex) {
				ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// Auto update is switched off first so the only update check is the optional one driven by
		/// the CheckUpdatesOnStartup option.
		/// </summary>
		private void InitShell() {
			UpdateHelper.SetAutoUpdate(false);
            // The cast throws if the option is missing or not a bool, skipping the window
            // registrations below.
            if ((bool)ServiceManager.Options.GetValue("Shell", "CheckUpdatesOnStartup")) {
                UpdateHelper.CheckUpdatesStartup(ServiceManager.Shell.ProductInfo);
            }
			ShellWindowService productWindows = (ShellWindowService)ServiceManager.Windows;
			productWindows.LoadToolWindowRegistrations();
		}

		/// <summary>
		/// Creates shell instance. Override this method to provide add-in specific shell.
		/// </summary>
		/// <param name="initParams">The initialization parameters</param>
		protected virtual AddInShell CreateShell(AddInInitParameters initParams) {
			return new AddInShell(initParams);
		}

		private void LoadShell(EnvDTE.AddIn addInInstance, EnvDTE80.DTE2 application, IProductInfo productInfo) {
			AddInInitParameters initParams = new AddInInitParameters(productInfo, application, addInInstance);
			// CreateShell is virtual, so derived add-ins can supply their own shell before Start
			// runs.
			this.shell = CreateShell(initParams);
			this.shell.Start();
		}

		/// <summary>
		/// Implements the Exec method of the IDTCommandTarget interface.
		/// </summary>
		/// <param name="CmdName">Name of the command being invoked</param>
		/// <param name="ExecuteOption">Determines how the command is to be invoked</param>
		/// <param name="VariantIn">arguments</param>
		/// <param name="VariantOut">output values</param>
		/// <param name="Handled">a value that indicates whether the command was handled (true) or not handled (false)</param>
		public void Exec(string CmdName, vsCommandExecOption ExecuteOption,
			ref object VariantIn, ref object VariantOut, ref bool Handled) {
			try {
				AddinCommandName commandName = AddInCommandNameHelper.Split(CmdName);
				bool commandSupported = true;
				ICommandService commandService = ServiceManager.GetService<ICommandService>();
				ICommand commandInstance = commandService.FindCommand(commandName.Command, commandName.Group);
				// A list command (combo) is answered here and invoked only when a value to select
				// arrives in VariantIn.
				IListCommand combo = commandInstance as IListCommand;
				if (combo != null) {
					commandSupported = false;
					// With a parameter in the command name the host asks for the list items, e.g.
					// three items give a three-string array in VariantOut.
					if (commandName.Parameter != null) {
						commandService.UpdateCommand(commandInstance, true);
						if (combo.Items.Length > 0) {
							string[] validList = new string[combo.Items.Length];
							for (int i = 0; i < combo.Items.Length; i++) {
								validList[i] = combo.Items[i].Text;
							}
							VariantOut = validList;
						}
						Handled = true;
					}
					else {
						if (VariantIn != null && VariantIn is string) {
							string searchDatabase = (string)VariantIn;
							commandSupported = true;
							// Selects the item whose text equals the input; no match gives index
							// -1.
							combo.SelectedIndex = Array.FindIndex(combo.Items, i => i.Text == searchDatabase);
						}
						else {
							commandService.UpdateCommand(commandInstance, false);
							// With no input the host asks for the current value, returned as the
							// highlighted item.
							VariantOut = combo.HighlightItem;
							Handled = true;
						}
					}
				}
				if (commandSupported) {
					CommandStatus status = ServiceManager.GetService<ICommandService>().InvokeCommand(commandName.Command, commandName.Group, null);
					// Handled is true only when the command reports CSSupported.
					Handled = (status == CommandStatus.CSSupported);
				}
			}
			catch (Exception ex) {
				ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// Implements the QueryStatus method of the IDTCommandTarget interface.
		/// This is called when the command's availability is updated
		/// </summary>
		/// <param name="CmdName">Name of the command to determine state for</param>
		/// <param name="NeededText">Text that is needed for the command</param>
		/// <param name="StatusOption">The state of the command in the user interface.</param>
		/// <param name="CommandText">Text requested by the NeededText parameter</param>
		public void QueryStatus(string CmdName, vsCommandStatusTextWanted NeededText, ref vsCommandStatus StatusOption, ref object CommandText) {
			try {
				// Nothing is reported while unloading or before the command service exists, so the
				// host keeps its own default status.
				if (ServiceManager.IsUnloading || !ServiceManager.IsServiceLoaded<ICommandService>()) {
					return;
				}
				if (this.shell == null || this.shell.ProductInfo == null) {
					return;
				}
				AddinCommandName commandName = AddInCommandNameHelper.Split(CmdName);
				// Only commands carrying this add-in's product prefix are answered; others are
				// left to their owners.
				if (commandName.IsValid && commandName.Product == AddInCommandNameHelper.GetProductPrefix()) {
					ICommandService commandService = ServiceManager.GetService<ICommandService>();
					ICommand command = commandService.FindCommand(commandName.Command, commandName.Group);
					if (command != null) {
						// Refreshes the command state first so the status and text reflect current
						// conditions.
						commandService.UpdateCommand(command, null);
						StatusOption = AddInCommandNameHelper.GetCommandStatus(command);
						CommandText = command.Text;
					}
				}
			}
			catch (Exception ex) {
				ServiceManager.HandleException(this, ex);
			}
		}

		string AddIn.Description {
			get {
				// The assembly description wins; the product full name is used only when the
				// attribute is absent.
				object[] attributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
				if (attributes.Length > 0) {
					return ((AssemblyDescriptionAttribute)attributes[0]).Description;
				}
				else {
					return ProductInfo.GetString(ProductInfoString.ProductFullName);
				}
			}
			set {
			}
		}

		global::EnvDTE.AddIns AddIn.Collection {
			get { return null; }
		}

		string AddIn.ProgID {
			get { return this.GetType().FullName; }
		}

		string AddIn.Guid {
			get { return this.GetType().GUID.ToString(); }
		}

		bool AddIn.Connected {
			get { return _connected; }
			set { _connected = value; }
		}

		object AddIn.Object {
			get { return this; }
			set { }
		}

		EnvDTE.DTE AddIn.DTE {
			// Throws if read before OnConnection has assigned the DTE.
			get { return dte.DTE; }
		}

		string AddIn.Name {
			get {
				string title = null;
				object[] attributes = this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				if (attributes.Length > 0) {
					title = ((AssemblyTitleAttribute)attributes[0]).Title;
				}
				else {
					title = ProductInfo.GetString(ProductInfoString.ProductFullName);
				}
				return string.Format("{0} {1}", title, ProductInfo.Version.ToString(3));
			}
		}

		string AddIn.SatelliteDllPath {
			get { return this.GetType().Assembly.Location; }
		}

		void AddIn.Remove() {
		}
	}
}
