using Devart.Common;
using Devart.ErrorReport.ExceptionProcess;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Controls.Common;
using Devart.Shell.Interfaces;
using Devart.Shell.Resources;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell.ErrorReport
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Needed for error reporting")]
	sealed internal class ShellErrorHandler : ErrorHandlerBase
	{
		private const int VERTRES = 10;
		private const int DESKTOPVERTRES = 117;

		public ShellErrorHandler(IShell shell)
			: base(shell)
		{
		}

		[SuppressMessage("Microsoft.Security", "CA5350:DoNotUseWeakCryptographicAlgorithms", Justification = "Data is not secure.")]
		private static string DecodeString(byte[] bytes)
		{
			byte[] publicKey = typeof(ShellErrorHandler).Assembly.GetName().GetPublicKey();

			byte[] decodedBytes = new byte[bytes.Length];
			for (int i = 0; i < decodedBytes.Length; i++)
				decodedBytes[i] = (byte)(bytes[i] ^ publicKey[i % publicKey.Length]);
			return Encoding.Default.GetString(decodedBytes);
		}

		private void GenerateInfoSafe(StringBuilder builder, Action<StringBuilder> action)
		{
			StringBuilder temporaryBuilder = new StringBuilder();

			try
			{
				if (action != null)
				{
					action(temporaryBuilder);

					builder.Append(temporaryBuilder.ToString());
				}
			}
			catch (Exception exception)
			{
				builder.AppendFormat("{0}{1}Error Report Exception Information{2}", Environment.NewLine,
								 DelimiterTop, DelimiterBottom);
				GenerateExceptionInfoInternal(builder, exception, 0);
			}
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		public override void AddErrorReportText(ErrorReportInfoType contentType, StringBuilder text, object sender, IProductInfo productInfo, ErrorReportData errorReportData)
		{
			if (contentType == ErrorReportInfoType.General)
				GenerateInfoSafe(text, builder => GenerateGeneralInfo(builder, productInfo, shell));

			if (contentType == ErrorReportInfoType.Exception)
				GenerateInfoSafe(text, builder => GenerateExceptionInfo(builder, errorReportData));

			if (contentType == ErrorReportInfoType.Windows)
			{
				GenerateInfoSafe(text, builder => GenerateWindowsInfo(builder));
				GenerateInfoSafe(text, builder => GenerateProjectsInfo(builder));
			}

			if (contentType == ErrorReportInfoType.LoadedAssemblies)
				GenerateInfoSafe(text, builder => GenerateLoadedAssembliesInfo(builder));

			if (contentType == ErrorReportInfoType.SystemInfo)
				GenerateInfoSafe(text, builder => GenerateSystemInfo(builder));

			if (contentType == ErrorReportInfoType.ThreadInfo)
				GenerateInfoSafe(text, builder => GenerateThreadInfo(builder));

			if (contentType == ErrorReportInfoType.Misc)
				GenerateInfoSafe(text, builder => GenerateMiscInfo(builder));
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		internal static void GenerateExceptionInfo(StringBuilder text, ErrorReportData errorReportData)
		{
			if (errorReportData == null || errorReportData.Exception == null)
				return;

			Exception exception = errorReportData.Exception;

			text.AppendFormat("{0}{1}Exception Information{2}", Environment.NewLine, DelimiterTop,
							  DelimiterBottom).AppendLine();
			text.Append("Place: ");
			text.AppendLine(errorReportData.ExceptionPlace.ToString());
			text.Append("ExceptionId: ");
			text.AppendLine(errorReportData.ExceptionId.ToString());
			GenerateExceptionInfoInternal(text, exception, 0);
		}

		private static void GenerateExceptionInfoInternal(StringBuilder text, Exception exception, int depth)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Message: ").AppendLine(exception.Message);
			stringBuilder.Append("Source: ").AppendLine(exception.Source);
			stringBuilder.Append("TargetSite: ").Append(exception.TargetSite).AppendLine();
			stringBuilder.Append("HelpLink: ").AppendLine(exception.HelpLink);
			stringBuilder.Append("Type: ").AppendLine(exception.GetType().ToString());

			string stackTrace = exception.StackTrace;
			if (!string.IsNullOrEmpty(stackTrace))
			{
				stackTrace = stackTrace.Replace("DevExpress", "Controls");
				stackTrace = stackTrace.Replace("Xtra", "");
			}

			stringBuilder.AppendLine("Stack:");
			stringBuilder.AppendLine(stackTrace);
			if (exception.InnerException != null)
			{
				stringBuilder.AppendLine("Start of InnerException");
				AggregateException aggregateException = exception as AggregateException;
				if (aggregateException != null)
				{
					foreach (var ex in aggregateException.InnerExceptions)
						GenerateExceptionInfoInternal(stringBuilder, ex, depth + 1);
				}
				else
				{
					GenerateExceptionInfoInternal(stringBuilder, exception.InnerException, depth + 1);
				}

				stringBuilder.AppendLine("End of InnerException");
			}

			if (depth == 0)
			{
				text.Append(stringBuilder).AppendLine();
			}
			else
			{
				using (StringReader reader = new StringReader(stringBuilder.ToString()))
				{
					string tabulation = "\t";
					string line;
					while ((line = reader.ReadLine()) != null)
						text.Append(tabulation).AppendLine(line);
				}
			}
		}

		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters")]
		internal static void GenerateGeneralInfo(StringBuilder text, IProductInfo productInfo, IShell shell)
		{
			text.AppendFormat("{0}General{1}{2}", DelimiterTop.TrimStart(), DelimiterBottom, Environment.NewLine);
			if (productInfo != null && shell != null)
			{
				Assembly assembly = productInfo.GetType().Assembly;
				string applicationName = shell.ApplicationName;
				string shellBitness = shell.IsX86 ? " 32-bit" : String.Empty;
				string productName = productInfo.GetString(ProductInfoString.ProductName);

				if (!String.IsNullOrEmpty(applicationName))
					text.Append("Application: ").Append(applicationName).AppendLine(shellBitness);

				if (!String.IsNullOrEmpty(productName))
					text.Append("Product: ").AppendLine(productName);

				string productEdition = productInfo.GetString(ProductInfoString.ProductEdition);

				if (!String.IsNullOrEmpty(productEdition))
					text.Append("Product Edition: ").AppendLine(productEdition);

				text.Append("Product Locale: ").AppendLine(shell.LocaleInfo.EnglishName.Split(new char[] { '(' })[0]);

				ILicenseInfo hasLicense = productInfo as ILicenseInfo;
				string trialInfo = ShellSR.Activated;

				if (hasLicense != null)
				{
					if (hasLicense.EvaluationEnabled)
					{
						if (hasLicense.EvaluationExpired)
							trialInfo = ShellSR.TrialExpired;
						else
						{
							string evalStr = new StringResourceAttribute(typeof(ControlsRes), Encoding.UTF8.GetString(Convert.FromBase64String("Dk1ZRDBEODJLKzAzKzRDPUdfWVVWX1dGVV1bSmJ6ZHtvW2pnSVZFUFdRMVV2VlUqKTEsL1cyMjU5Lz8xS1ctOjgvP0pZeEU7Qj0+U1paWVdBRIoDFV05Tjs+UlZFRFJFRV0/Rz5AX1pXVkhaX1syMzkvO1VUWV9XVFVVXz9FXVo/S0w2Sjk9QUJFXlg8PTM3NzY0MzY1XzxGO1JWUFRQQTpAXlhWO0peVFNMRUA/RERJRkRFSkhbX0FHQl9tZnB1NjU1Q1JCREttX1hWSUJHUFk="))).GetValue();
							trialInfo = String.Format(CultureInfo.CurrentCulture, evalStr, hasLicense.EvaluationDaysLeft);
						}
					}
					text.Append("Trial Info: ").AppendLine(trialInfo);
					text.Append("HardwareID: ").AppendLine(hasLicense.HardwareId);
				}

				text.Append("Assembly: ");
				text.Append(assembly.FullName);
				text.Append(Environment.NewLine);
				text.Append(assembly.Location);
				text.AppendLine();
				text.Append("Global cache: ");
				text.AppendLine(assembly.GlobalAssemblyCache.ToString());
			}

			text.Append("Framework: ");
			text.Append(GetVersionFromRegistry());
		}

		static string GetVersionFromRegistry()
		{
			// Opens the registry key for the .NET Framework entry.
			using (RegistryKey ndpKey =
				RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).
				OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
			{
				if (ndpKey != null && ndpKey.GetValue("Release") != null)
				{
					return CheckFor45DotVersion((int)ndpKey.GetValue("Release"));
				}
				return Environment.Version.ToString();
			}
		}

		static string CheckFor45DotVersion(int release)
		{
			switch (release)
			{
				case 378389:
					return "4.5";
				case 378675: // .NET 4.5.1 installed on Windows 8.1 or Windows Server 2012R2
				case 378758: // .NET 4.5.1 installed on Windows 8, Windows 7 SP1, or Windows Vista SP2
					return "4.5.1";
				case 379893:
					return "4.5.2";
				case 393295: // .NET 4.6 installed on Windows 10
				case 393297: // .NET 4.6 installed on all other Windows OS versions
					return "4.6";
				case 394254: // .NET 4.6.1 installed on Windows 10
				case 394271: // .NET 4.6.1 installed on all other Windows OS versions
					return "4.6.1";
				case 394747: // .NET 4.6.2 installed on Windows 10 Anniversary Update
				case 394748: // .NET 4.6.2 installed on all other Windows OS versions
					return "4.6.2";
				default:
					return "4.6.2 or later";
			}
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		static void GenerateWindowsInfo(StringBuilder text)
		{
			IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
			if (windowService == null)
			{
				text.AppendLine("Window service is not loaded");
				return;
			}

			IWindow activeDocumentWindow = windowService.ActiveDocumentWindow;
			IWindow activeWindow = windowService.ActiveWindow;
			text.AppendFormat("{1}Window Layout{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
			if (activeDocumentWindow == null)
			{
				text.AppendLine("No active document window");
			}
			else
			{
				text.AppendFormat("Active document window: '{0}'", activeDocumentWindow.Caption);
				if (activeDocumentWindow is IDocumentWindow)
				{
					if (((IDocumentWindow)activeDocumentWindow).ActiveView != null)
						text.AppendFormat(" ({0})", ((IDocumentWindow)activeDocumentWindow).ActiveView.Name);
				}
				else if (activeDocumentWindow is IToolWindow)
				{
					text.Append(" (tabbed toolwindow)");
				}

				text.Append(Environment.NewLine);
			}

			if (activeWindow == null)
			{
				text.AppendLine("No active window");
			}
			else
			{
				string caption;
				try
				{
					caption = activeWindow.Caption;
				}
				catch
				{
					caption = "Unknown window";
				}

				text.AppendFormat("Active window: '{1}'{0}", Environment.NewLine, caption);
			}

			var documentService = ServiceManager.TryGetService<IDocumentService>();
			if (documentService != null && documentService.Count > 0)
			{
				try
				{
					if (documentService.ActiveDocument != null)
						text.AppendFormat("Active document '{0}'{1}", documentService.ActiveDocument.Name, Environment.NewLine);
					else
						text.AppendLine("No active document");
				}
				catch
				{
					text.AppendLine("Error getting active document");
				}

				text.AppendLine(Environment.NewLine + "Documents:");
				for (int i = 0; i < documentService.Count; i++)
				{
					IDocument document = documentService[i];
					if (document == null)
						text.AppendLine("NULL");
					else
					{
						text.AppendFormat("Name: '{0}', ", document.Name);
						if (document.Window != null)
						{
							string temp;
							try
							{
								temp = string.Format("Caption: '{0}', Visible: {1}, ", ((IWindow)document.Window).Caption, ((IWindow)document.Window).Visible);
								if (document.Window.ActiveView != null)
									temp += string.Format("Active view: '{0}', ", document.Window.ActiveView.Name);
							}
							catch
							{
								temp = "Unknown Window";
							}

							text.Append(temp);
						}

						text.AppendFormat("Initial view: '{0}'", document.InitialView);
						text.AppendLine();
						IAboutInfo info = document as IAboutInfo;
						if (info != null)
						{
							try
							{
								text.AppendLine(info.GetAboutInfo());
							}
							catch
							{
								text.AppendLine("Cannot get document info");
							}
						}
					}

					if (i < documentService.Count - 1)
						text.AppendLine();
				}
			}
			else
				text.AppendLine("No documents");

			text.AppendFormat("{0}Toolwindows (visible or have been shown in current session):{0}", Environment.NewLine);
			foreach (IWindow window in windowService)
			{
				if (window == null)
				{
					text.AppendLine("NULL");
					continue;
				}

				string common;
				try
				{
					common = string.Format("Caption: '{0}', Visible: '{1}', ", window.Caption, window.Visible);
				}
				catch
				{
					text.AppendLine("Unknown window");
					continue;
				}

				IDocumentWindow documentWindow = window as IDocumentWindow;
				if (documentWindow != null)
				{
					if (documentWindow.Document == null)
					{
						text.Append("Type: DocumentWindow, " + common);
						text.AppendLine("Document is NULL");
					}
				}
				else
				{
					IToolWindow toolWindow = window as IToolWindow;
					if (toolWindow != null)
					{
						if (toolWindow.Visible || toolWindow.IsControlCreated)
						{
							text.Append(common);
							text.AppendFormat("DefaultVisibility: '{0}', ", toolWindow.Visibility);
							text.AppendFormat("IsControlCreated: '{0}', ", toolWindow.IsControlCreated);
							if (toolWindow.IsControlCreated)
							{
								if (toolWindow.IsFloating)
									text.AppendLine("State: Floating");
								else if (toolWindow.AutoHides)
									text.AppendLine("State: AutoHidden");
								else if (toolWindow.Tabbed)
									text.AppendLine("State: Tabbed");
								else
									text.AppendLine("State: Docked");
							}
						}
					}
					else
					{
						IWindowEx win = window as IWindowEx;
						if (win != null)
						{
							text.AppendFormat("Type: {0}, ", win.WindowType);
							text.Append(common);
							text.AppendFormat("Kind: {0}, State: {1}, Id: {2} {3}", win.Kind, win.WindowState, win.Id, Environment.NewLine);
						}
						else
							text.AppendLine("Type: Unknown, " + common);
					}
				}
			}
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		static void GenerateProjectsInfo(StringBuilder text)
		{
			IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
			if (projectService != null)
			{
				IProject currentProject = projectService.CurrentProject;
				text.AppendFormat("{1}Projects{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
				if (currentProject == null)
				{
					text.AppendFormat("No projects{0}", Environment.NewLine);
					return;
				}
				text.AppendFormat("Current project: '{0}'{1}", currentProject.Name, Environment.NewLine);
			}
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		static void GenerateThreadInfo(StringBuilder text)
		{
			Thread currentThread = Thread.CurrentThread;
			if (currentThread != null)
			{
				text.AppendFormat("{1}Thread Information{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
				text.AppendFormat("Name: {0}{1}", currentThread.Name, Environment.NewLine);
				text.AppendFormat("Priority: {0}{1}", currentThread.Priority, Environment.NewLine);
				text.AppendFormat("ThreadState: {0}{1}", currentThread.ThreadState, Environment.NewLine);
				text.AppendFormat("CurrentCulture: {0}{1}", currentThread.CurrentCulture, Environment.NewLine);
				text.AppendFormat("ApartmentState: {0}{1}", currentThread.GetApartmentState(), Environment.NewLine);
				text.AppendFormat("IsThreadPoolThread: {0}{1}", currentThread.IsThreadPoolThread, Environment.NewLine);
				text.AppendFormat("IsAlive: {0}{1}", currentThread.IsAlive, Environment.NewLine);
				text.AppendFormat("IsBackground: {0}{1}", currentThread.IsBackground, Environment.NewLine);
			}
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		internal static void GenerateLoadedAssembliesInfo(StringBuilder text)
		{
			text.AppendFormat("{1}Loaded Assemblies{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
			LoadAssembliesInfo(text, false);
			text.AppendLine(Environment.NewLine + "Dynamic Assemblies :");
			LoadAssembliesInfo(text, true);
		}

		private static void LoadAssembliesInfo(StringBuilder text, bool isDynamic)
		{
			try
			{
				var assemblyFiles = AppDomain.CurrentDomain.GetAssemblies()
						   .Where(assembly => assembly.IsDynamic == isDynamic)
						   .OrderBy(assembly => assembly.FullName)
						   .Select(assembly => new
						   {
							   FileName = Path.GetFileName(isDynamic ? assembly.GetName().CodeBase : assembly.Location),
							   FullInfo = assembly.FullName,
							   Location = Path.GetDirectoryName(isDynamic ? new Uri(assembly.GetName().CodeBase).AbsolutePath : assembly.Location)
						   })
						   .GroupBy(m => m.Location);

				foreach (var group in assemblyFiles)
				{
					text.AppendLine(group.Key);
					// ReSharper disable once PossibleMultipleEnumeration
					foreach (var assemblyInfo in group)
						text.AppendFormat("   {0}" + Environment.NewLine + "   {1}" + Environment.NewLine, assemblyInfo.FileName, assemblyInfo.FullInfo);
				}
			}
			catch (Exception exception)
			{
				text.AppendLine("Generate Inner Exception" + Environment.NewLine + exception.Message);
			}
		}

		private float getScalingFactor()
		{
			IntPtr hwnd = Graphics.FromHwnd(IntPtr.Zero).GetHdc();
			int LogicalScreenHeight = UnsafeNativeMethods.GetDeviceCaps(hwnd, VERTRES);
			int PhysicalScreenHeight = UnsafeNativeMethods.GetDeviceCaps(hwnd, DESKTOPVERTRES);
			return (float)PhysicalScreenHeight / (float)LogicalScreenHeight;
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters")]
		internal static void GenerateSystemInfo(StringBuilder text)
		{
			text.AppendFormat("{1}System Information{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
			GenerateHardwareInfo(text);

			try
			{
				using (Process thisProcess = Process.GetCurrentProcess())
					text.AppendFormat("Process private memory size: {0}Mb{1}", thisProcess.PrivateMemorySize64 >> 20, Environment.NewLine);
			}
			catch (Exception)
			{
				text.AppendLine("Cannot get process memory information");
			}

			try
			{
				int iterator = 1;
				Screen currentDisplay = Screen.FromHandle(ServiceManager.MainWindow.Handle);
				AppendScreenInformation(text, currentDisplay, ref iterator);

				foreach (Screen display in Screen.AllScreens)
				{
					if (display.DeviceName != currentDisplay.DeviceName)
						AppendScreenInformation(text, display, ref iterator);
				}
			}
			catch
			{
				text.AppendLine("Cannot get screen resolution information");
			}

			text.Append(Environment.NewLine);

			RegistryKey os = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
			if (os != null)
			{
				text.Append("Operating System Name: " + os.GetValue("ProductName") + Environment.NewLine);
				os.Close();
			}

			text.Append("Operating System Version: " + Environment.OSVersion + Environment.NewLine);

			GenerateUACInfo(text);
		}

		private static void AppendScreenInformation(StringBuilder text, Screen screen, ref int iterator)
		{
			text.AppendFormat("Display{0}: {1}x{2}", iterator, screen.Bounds.Width, screen.Bounds.Height);

			IntPtr hdc = UnsafeNativeMethods.CreateDC(null, screen.DeviceName, null, IntPtr.Zero);
			int dpiX = UnsafeNativeMethods.GetDeviceCaps(hdc, WinUtils.LOGPIXELSX);
			UnsafeNativeMethods.ReleaseDC(IntPtr.Zero, hdc);

			text.AppendFormat(", {0}% DPI", (dpiX/96.0)*100.0).AppendLine();

			iterator++;
		}

		static void GenerateUACInfo(StringBuilder text)
		{
			if (!UACUtils.IsVistaOrLater) return;

			text.AppendLine("UAC status: " + UACUtils.GetUACStatus());
			text.AppendLine("UAC level: " + UACUtils.GetUACLevel());
			text.AppendLine("Is user in admin group: " + IsInAdminGroup());
			text.AppendLine("Is run as admin: " + IsRunAsAdmin());
			text.AppendLine("Is process elevated: " + IsProcessElevated());
			text.AppendLine("Elevation type: " + GetElevationType());
			text.AppendLine("Integrity level: " + GetIntegrityLevel());
		}

		private static string IsInAdminGroup()
		{
			string str;
			try
			{
				str = UACUtils.IsUserInAdminGroup().ToString();
			}
			catch (Exception exception)
			{
				str = exception.Message;
			}

			return str;
		}

		private static string IsRunAsAdmin()
		{
			string str;
			try
			{
				str = UACUtils.IsRunAsAdmin().ToString();
			}
			catch (Exception exception)
			{
				str = exception.Message;
			}

			return str;
		}

		private static string IsProcessElevated()
		{
			string str;
			try
			{
				str = UACUtils.IsProcessElevated().ToString();
			}
			catch (Exception exception)
			{
				str = exception.Message;
			}

			return str;
		}

		private static string GetIntegrityLevel()
		{
			try
			{
				return UACUtils.GetProcessIntegrityLevelString();
			}
			catch (Exception exception)
			{
				return exception.Message;
			}
		}

		private static string GetElevationType()
		{
			try
			{
				return UACUtils.GetElevationTypeString();
			}
			catch (Exception exception)
			{
				return exception.Message;
			}
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters")]
		private static void GenerateHardwareInfo(StringBuilder text)
		{
			bool isWow64 = false;
			if (IntPtr.Size == 4)
			{
				Version osVersion = Environment.OSVersion.Version;
				if (osVersion.Major > 5 || (osVersion.Major == 5 && osVersion.Minor >= 1))
				{
					UnsafeNativeMethods.IsWow64Process(Process.GetCurrentProcess().Handle, ref isWow64);
				}
			}

			NativeMethods.SYSTEMINFO systemInfo;
			WinUtils.GetInfo(out systemInfo, isWow64);

			if (isWow64)
			{
				text.AppendLine("Wow64 detected.");
			}

			string[] architecture =
			{
				"intel", "mips", "alpha", "ppc", "shx", "arm", "ia64",
				"alpha64", "msil", "amd64", "ia32_on_win64"
			};

			text.Append("Processor architecture: ");
			if (systemInfo.wProcessorArchitecture >= 0 && systemInfo.wProcessorArchitecture < architecture.Length)
				text.Append(architecture[systemInfo.wProcessorArchitecture]);
			else if (systemInfo.wProcessorArchitecture == 0xFFFF)
				text.Append("unknown");
			else
				text.Append(systemInfo.wProcessorArchitecture);

			text.AppendFormat("{1}Processor quantity: {0}{1}", systemInfo.dwNumberOfProcessors, Environment.NewLine);

			using (RegistryKey cpuInfo = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor"))
			{
				if (cpuInfo != null)
				{
					int index = 0;

					while (true)
					{
						RegistryKey cpu = cpuInfo.OpenSubKey(index.ToString());
						if (cpu == null)
							break;

						text.AppendFormat("{0}  {1}{2}", cpu.GetValue("ProcessorNameString"), cpu.GetValue("Identifier"), Environment.NewLine);
						cpu.Close();
						index++;
					}

					cpuInfo.Close();
				}
			}

			text.Append(Environment.NewLine);

			ulong memoryInfo;
			ulong totalVirtualMemory;
			ulong availableVirtualMemory;
			WinUtils.GetAvailableMemory(out memoryInfo, out totalVirtualMemory, out availableVirtualMemory);

			text.AppendFormat("Total physical memory: {0}Mb", memoryInfo >> 20);
			text.Append(Environment.NewLine);
			text.AppendFormat("Total available paginal memory: {0}Mb", totalVirtualMemory >> 20);
			text.Append(Environment.NewLine);
			text.AppendFormat("Process available virtual memory: {0}Mb", availableVirtualMemory >> 20);
			text.Append(Environment.NewLine);
		}

#if ANALYTICS
		[FileIOPermission(SecurityAction.Demand, Unrestricted = true)]
#endif
		internal static void GenerateMiscInfo(StringBuilder text)
		{
			int processCount = 0;
			var instances = MiscUtils.GetCurrentProcessInstances();
			if (instances != null)
				processCount = instances.Count;

			text.Append(Environment.NewLine); ;
			if (processCount != 0)
				text.Append("Instances: " + processCount);
			else
				text.Append("Instances: Unknown");

			text.Append(Environment.NewLine);
			text.Append("Culture: " + ServiceManager.OriginalCulture.EnglishName); text.Append(Environment.NewLine);
			text.Append("Process started at ");
			try
			{
				Process thisProcess = Process.GetCurrentProcess();
				text.Append(thisProcess.StartTime.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
			}
			catch (InvalidOperationException)
			{
				text.Append("[forbidden]");
			}

			text.Append(Environment.NewLine);
			text.Append("Report created at ");
			text.Append(DateTime.Now.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
		}
	}
}
