/*
 * Builds the text sections of an error report. AddErrorReportText picks one or two generators for
 * the requested report info type and runs each through AppendReportSection. That method renders
 * into a private buffer and copies the result into the shared report only when the generator
 * finishes. The generators read live state: shell, product and licence data, the exception chain,
 * window, document and project services, loaded assemblies, the calling thread, the registry,
 * native display and memory queries, and UAC helpers. Each writes labelled lines under a
 * DelimiterTop/DelimiterBottom header, and many risky probes have their own try blocks so a failed
 * query becomes an error line instead of ending the section.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Configuration;
using Devart.Shell.ErrorReport;
using Devart.Common;
using NativeMethod = Devart.Common.NativeMethods;
using NativeMethods = Devart.Common.UnsafeNativeMethods;

namespace ErrorReporting
{
	/// <summary>
	///  Collects diagnostic information for error reports.
	/// </summary>
	sealed class ErrorReportHandler : ErrorHandlerBase 
	{
		#region Constructors

		/// <summary>
		/// Stores the shell in the base class; the General section later reads it through the
		/// inherited shell field.
		/// </summary>
		public ErrorReportHandler(IShell shell) : base(shell)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Runs one section generator in isolation so a generator that throws halfway leaves none
		/// of its partial text in the report. A null evaluator appends nothing. On failure the
		/// report gets an "Error Report Exception Information" header and the exception text at
		/// indent level 0 instead of the section.
		/// </summary>
		private static void AppendReportSection(StringBuilder report, Action<StringBuilder> reportEvaluator)
		{
			// The separate buffer is what makes the section all-or-nothing; writing straight into
			// report would keep half-built lines when an exception occurs.
			StringBuilder builder = new StringBuilder();
			try
			{
				if (reportEvaluator != null)
				{
					reportEvaluator(builder);
					report.Append(builder.ToString());
				}
			}
			catch (Exception ex)
			{
				report.AppendFormat("{0}{1}Error Report Exception Information{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);
				GenerateExceptionText(report, ex, 0);
			}
		}

		/// <summary>
		/// Maps each report info type to its generators; an unlisted type adds nothing.
		/// WindowService adds two independent sections, so a failure in window layout still lets
		/// the projects section be written.
		/// </summary>
		public override void AddErrorReportText(ErrorReportInfoType reportInfoType, StringBuilder report, object data, IProductInfo productInfo, ErrorReportData reportData)
		{
			switch (reportInfoType)
			{
				case ErrorReportInfoType.General:
					AppendReportSection(report, builder => GenerateGeneralInformation(builder, productInfo, shell));
					break;
				case ErrorReportInfoType.Exception:
					AppendReportSection(report, (builder) => GenerateExceptionInformation(builder, reportData));
					break;
				case ErrorReportInfoType.WindowService:
					AppendReportSection(report, (builder) => GenerateWindowLayoutInformation(builder));
					AppendReportSection(report, (builder) => GenerateProjectsInformation(builder));
					break;
				case ErrorReportInfoType.LoadedAssemblies:
					AppendReportSection(report, (builder) => GenerateLoadedAssembliesInformation(builder));
					break;
				case ErrorReportInfoType.Threads:
					AppendReportSection(report, (builder) => GenerateThreadInformation(builder));
					break;
				case ErrorReportInfoType.System:
					AppendReportSection(report, (builder) => GenerateSystemInformation(builder));
					break;
				case ErrorReportInfoType.Environment:
					AppendReportSection(report, (builder) => GenerateEnvironmentInformation(builder));
					break;
			}
		}

		internal static void GenerateExceptionInformation(StringBuilder report, ErrorReportData reportData)
		{
			// Without report data or an exception there is no section at all, not even a header.
			if (reportData == null || reportData.Exception == null)
			{
				return;
			}
			Exception exception = reportData.Exception;
			report.AppendFormat("{0}{1}Exception Information{2}", Environment.NewLine, DelimiterTop, DelimiterBottom).AppendLine();
			report.Append("Place: ");
			report.AppendLine(reportData.ExceptionPlace.ToString());
			report.Append("ExceptionId: ");
			report.AppendLine(reportData.ExceptionId.ToString());
			GenerateExceptionText(report, exception, 0);
		}

		/// <summary>
		/// Writes one exception and, recursively, its inner exceptions into a local buffer. Each
		/// nested level is prefixed with one tab when it is copied into its parent's buffer, so
		/// depth adds tabs. For example, an inner exception at level 2 gets one tab when copied
		/// into the level-1 buffer, and level 1 adds another when copied into the top level: two
		/// tabs in total.
		/// </summary>
		private static void GenerateExceptionText(StringBuilder report, Exception ex, int indentLevel)
		{
			StringBuilder builder = new StringBuilder();

			builder.Append("Message: ").AppendLine(ex.Message);
			builder.Append("Source: ").AppendLine(ex.Source);
			builder.Append("TargetSite: ").Append(ex.TargetSite).AppendLine();
			builder.Append("HelpLink: ").AppendLine(ex.HelpLink);
			builder.Append("Type: ").AppendLine(ex.GetType().ToString());
			string stack = ex.StackTrace;
			// Stack text is rewritten only when present; a null stack still prints the "Stack:"
			// label followed by an empty line.
			if (!string.IsNullOrEmpty(stack))
			{
				// Two fixed substrings are rewritten in the stack frames before they reach the
				// report.
				stack = stack.Replace("DevExpress", "Controls");
				stack = stack.Replace("Xtra", "");
			}
			builder.AppendLine("Stack:");
			builder.AppendLine(stack);

			if (ex.InnerException != null)
			{
				builder.AppendLine("Start of InnerException");
				// An AggregateException lists every inner exception through InnerExceptions, while
				// InnerException gives only the first one, so each child is written separately.
				AggregateException aggregateException = ex as AggregateException;
				if (aggregateException != null)
				{
					foreach (Exception e in aggregateException.InnerExceptions)
					{
						GenerateExceptionText(builder, e, indentLevel + 1);
					}
				}
				else
				{
					GenerateExceptionText(builder, ex.InnerException, indentLevel + 1);
				}
				builder.AppendLine("End of InnerException");
			}
			// Only the top-level call writes straight to the caller's report and adds a trailing
			// blank line; nested calls go through the line-by-line indenting below.
			if (indentLevel == 0)
			{
				report.Append(builder).AppendLine();
				return;
			}

			using (TextReader tr = new StringReader(builder.ToString()))
			{
				string indent = "\t";
				string line;
				while ((line = tr.ReadLine()) != null)
				{
					report.Append(indent).AppendLine(line);
				}
			}
		}

		/// <summary>
		/// Writes product, licence, assembly and framework details. The product and licence lines
		/// need both productInfo and shell; without them only the header and the framework line
		/// appear.
		/// </summary>
		internal static void GenerateGeneralInformation(StringBuilder report, IProductInfo productInfo, IShell shell)
		{
			// TrimStart drops any leading whitespace of DelimiterTop, whereas the other sections
			// put a newline before the delimiter.
			report.AppendFormat("{0}General{1}{2}", DelimiterTop.TrimStart(), DelimiterBottom, Environment.NewLine);
			if (productInfo != null && shell != null)
			{
				Assembly productAssembly = productInfo.GetType().Assembly;

				string applicationName = shell.ApplicationName;
				// Only 32-bit builds get a suffix; other builds print the bare application name.
				string applicationType = shell.IsX86 ? " 32-bit" : String.Empty;
				string formName = productInfo.GetString(ProductInfoString.FullProductName);
				string productEdition = productInfo.GetString(ProductInfoString.ProductEdition);
				if (!String.IsNullOrEmpty(applicationName))
				{
					report.Append("Application: ").Append(applicationName).AppendLine(applicationType);
				}
				if (!String.IsNullOrEmpty(formName))
				{
					report.Append("Product: ").AppendLine(formName);
				}
				if (!String.IsNullOrEmpty(productEdition))
				{
					report.Append("Product Edition: ").AppendLine(productEdition);
				}

				//culture
				report.Append("Product Locale: ").AppendLine(shell.LocaleInfo.EnglishName.Split('(')[0]);

				//trial
				ILicenseInfo licInfo = productInfo as ILicenseInfo;
				// Stays "Activated" unless evaluation is enabled. The licence lines appear only
				// when the product info also implements ILicenseInfo.
				string trialState = ShellSR.Activated;
				if (licInfo != null)
				{
					if (licInfo.EvaluationEnabled)
					{
						if (licInfo.EvaluationExpired)
						{
							trialState = ShellSR.TrialExpired;
						}
						else
						{
							// The format string comes from a resource and is filled with the
							// number of evaluation days left under the current culture.
							string resourceString = new StringResourceAttribute(typeof(ControlsRes), Encoding.UTF8.GetString(Convert.FromBase64String(ControlsRes.IlIli))).GetValue();
							trialState = String.Format(CultureInfo.CurrentCulture, resourceString, licInfo.EvaluationDaysLeft);
						}
					}
					report.Append("Trial Info: ").AppendLine(trialState);
					report.Append("HardwareID: ").AppendLine(licInfo.HardwareId);
					if (licInfo.Owner != null)
					{
						report.Append("LicenseID: ").AppendLine(licInfo.Owner.LicenseNumber);
					}
				}

				// assembly
				report.Append("Assembly: ");
				report.Append(productAssembly.FullName);
				report.Append(Environment.NewLine);
				report.Append(productAssembly.Location);
				report.AppendLine();
				report.Append("Global cache: ");
				report.AppendLine(productAssembly.GlobalAssemblyCache.ToString());
			}

			// framework
			report.Append("Framework: ");
			// The framework line ends without a newline; whatever follows continues on the same
			// line.
			report.Append(GetFrameworkVersion());
		}

		/// <summary>
		/// Reads the Release value of the .NET 4 Full setup key and maps it to a version name. When
		/// the key or value is missing it falls back to the version of the running CLR.
		/// </summary>
		private static string GetFrameworkVersion()
		{

			using (RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
			{
				if (rk != null && rk.GetValue("Release") != null)
				{
					return CheckFor45DotVersion((int)rk.GetValue("Release"));
				}
				else
				{
					return Environment.Version.ToString();
				}
			}
		}

		/// <summary>
		/// Maps known Release numbers to framework versions, for example 379893 gives "4.5.2". Any
		/// number not listed falls to the default text.
		/// </summary>
		private static string CheckFor45DotVersion(int releaseKey)
		{
			switch (releaseKey)
			{
				case 378389:
					return "4.5";
				case 378675:
				case 378758:
					return "4.5.1";
				case 379893:
					return "4.5.2";
				case 393295:
				case 393297:
					return "4.6";
				case 394254:
				case 394271:
					return "4.6.1";
				case 394747:
				case 394748:
					return "4.6.2";
				default:
					return "4.6.2 or later";
			}
		}

		private static void GenerateWindowLayoutInformation(StringBuilder report)
		{
			// Without the window service the section is a single line with no header.
			IWindowService windows = ServiceManager.TryGetService<IWindowService>();
			if (windows == null)
			{
				report.AppendLine("Window service is not loaded");
				return;
			}

			IWindow activeDoc = windows.ActiveDocumentWindow;
			IWindow active = windows.ActiveWindow;
			report.AppendFormat("{1}Window Layout{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
			if (activeDoc == null)
			{
				report.AppendLine("No active document window");
			}
			else
			{
				report.AppendFormat("Active document window: '{0}'", activeDoc.Caption);
				// A document window may show its active view name in parentheses; a tool window
				// docked as a tab is marked as such.
				if (activeDoc is IDocumentWindow)
				{
					if (((IDocumentWindow)activeDoc).ActiveView != null)
					{
						report.AppendFormat(" ({0})", ((IDocumentWindow)activeDoc).ActiveView.Name);
					}
				}
				else if (activeDoc is IToolWindow)
				{
					report.Append(" (tabbed toolwindow)");
				}
				report.Append(Environment.NewLine);
			}

			if (active == null)
			{
				report.AppendLine("No active document window");
			}
			else
			{
				string activeCaption;
				// Reading a caption can throw, so the failure is replaced with a placeholder
				// instead of losing the section.
				try
				{
					activeCaption = active.Caption;
				}
				catch
				{
					activeCaption = "Unknown window";
				}

				report.AppendFormat("Active window: '{1}'{0}", Environment.NewLine, activeCaption);
			}

			IDocumentService docs = ServiceManager.TryGetService<IDocumentService>();
			// Document details are written only when the service exists and holds at least one
			// document.
			if (docs != null && docs.Count > 0)
			{
				// The active document is read in its own try so a failure there still lets the
				// document list be written.
				try
				{
					if (docs.ActiveDocument != null)
					{
						report.AppendFormat("Active document '{0}'{1}", docs.ActiveDocument.Name, Environment.NewLine);
					}
					else
					{
						report.AppendLine("No active document");
					}
				}
				catch
				{
					report.AppendLine("Error getting active document");
				}

				report.AppendLine(Environment.NewLine + "Documents:");
				for (int i = 0; i < docs.Count; i++)
				{
					IDocument doc = docs[i];
					if (doc == null)
					{
						report.AppendLine("NULL");
					}
					else
					{
						report.AppendFormat("Name: '{0}', ", doc.Name);
						if (doc.Window != null)
						{
							string str;
							// Caption, visibility and view are gathered into one string before
							// appending, so a throwing property yields only "Unknown Window"
							// rather than a half-written entry.
							try
							{
								str = String.Format("Caption: '{0}', Visible: {1}, ", doc.Window.Caption, doc.Window.Visible);
								if (doc.Window.ActiveView != null)
								{
									str += String.Format("Active view: '{0}', ", doc.Window.ActiveView.Name);
								}
							}
							catch
							{
								str = "Unknown Window";
							}
							report.Append(str);
						}

						report.AppendFormat("Initial view: '{0}'", doc.InitialView);
						report.AppendLine();
						IAboutInfo info = doc as IAboutInfo;
						if (info != null)
						{
							try
							{
								report.AppendLine(info.GetAboutInfo());
							}
							catch
							{
								report.AppendLine("Cannot get document info");
							}
						}
					}
					// A blank line separates entries, with none after the last document.
					if (i < docs.Count - 1)
					{
						report.AppendLine();
					}
				}
			}
			else
			{
				report.AppendLine("No documents");
			}
			report.AppendFormat("{0}Toolwindows (visible or have been shown in current session):{0}", Environment.NewLine);

			// Walks every window in the service. The type checks are ordered, so a window that
			// matches several interfaces is reported under the first match only: document window,
			// then tool window, then IWindowEx, then Unknown.
			foreach (IWindow iWindow in windows)
			{
				if (iWindow == null)
				{
					report.AppendLine("NULL");
					continue;
				}

				string active2;
				try
				{
					// If caption or visibility cannot be read, the window gets one "Unknown
					// window" line and the loop moves on.
					active2 = String.Format("Caption: '{0}', Visible: '{1}', ", iWindow.Caption, iWindow.Visible);
				}
				catch
				{
					report.AppendLine("Unknown window");
					continue;
				}

				IDocumentWindow doc = iWindow as IDocumentWindow;
				if (doc != null)
				{
					// Document windows are listed only when they have lost their document; healthy
					// ones are already covered by the document list above.
					if (doc.Document == null)
					{
						report.Append("Type: DocumentWindow, " + active2);
						report.AppendLine("Document is NULL");
					}
					continue;
				}

				IToolWindow tWindow = iWindow as IToolWindow;
				if (tWindow != null)
				{
					// Tool windows never shown in this session are skipped. The dock state is read
					// only once the control exists.
					if (tWindow.Visible || tWindow.IsControlCreated)
					{
						report.Append(active2);
						report.AppendFormat("DefaultVisibility: '{0}', ", tWindow.Visibility);
						report.AppendFormat("IsControlCreated: '{0}', ", tWindow.IsControlCreated);
						if (tWindow.IsControlCreated)
						{
							if (tWindow.IsFloating)
							{
								report.AppendLine("State: Floating");
							}
							else if (tWindow.AutoHides)
							{
								report.AppendLine("State: AutoHidden");
							}
							else if (tWindow.Tabbed)
							{
								report.AppendLine("State: Tabbed");
							}
							else
							{
								report.AppendLine("State: Docked");
							}
						}
					}
					continue;
				}

				IWindowEx wEx = iWindow as IWindowEx;
				if (wEx != null)
				{
					report.AppendFormat("Type: {0}, ", wEx.WindowType);
					report.Append(active2);
					report.AppendFormat("Kind: {0}, State: {1}, Id: {2} {3}", wEx.Kind, wEx.WindowState, wEx.Id, Environment.NewLine);
					continue;
				}

				report.AppendLine("Type: Unknown, " + active2);
			}
		}

		/// <summary>
		/// Writes nothing at all when the project service is absent. Otherwise it writes a header,
		/// then either "No projects" or the current project's name.
		/// </summary>
		private static void GenerateProjectsInformation(StringBuilder report)
		{
			IProjectService projects = ServiceManager.TryGetService<IProjectService>();
			if (projects != null)
			{
				IProject activeProject = projects.CurrentProject;

				report.AppendFormat("{1}Projects{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
				if (activeProject == null)
				{
					report.AppendFormat("No projects{0}", Environment.NewLine);
					return;
				}

				report.AppendFormat("Current project: '{0}'{1}", activeProject.Name, Environment.NewLine);
			}
		}

		/// <summary>
		/// Describes the thread that runs this generator, which is the thread producing the report.
		/// </summary>
		private static void GenerateThreadInformation(StringBuilder report)
		{
			Thread th = Thread.CurrentThread;
			if (th != null)
			{
				report.AppendFormat("{1}Thread Information{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
				report.AppendFormat("Name: {0}{1}", th.Name, Environment.NewLine);
				report.AppendFormat("Priority: {0}{1}", th.Priority, Environment.NewLine);
				report.AppendFormat("ThreadState: {0}{1}", th.ThreadState, Environment.NewLine);
				report.AppendFormat("CurrentCulture: {0}{1}", th.CurrentCulture, Environment.NewLine);
				report.AppendFormat("ApartmentState: {0}{1}", th.GetApartmentState(), Environment.NewLine);
				report.AppendFormat("IsThreadPoolThread: {0}{1}", th.IsThreadPoolThread, Environment.NewLine);
				report.AppendFormat("IsAlive: {0}{1}", th.IsAlive, Environment.NewLine);
				report.AppendFormat("IsBackground: {0}{1}", th.IsBackground, Environment.NewLine);
			}
		}

		/// <summary>
		/// Non-dynamic assemblies are listed first, then dynamic ones under their own label; each
		/// half catches its own failures.
		/// </summary>
		internal static void GenerateLoadedAssembliesInformation(StringBuilder report)
		{
			report.AppendFormat("{1}Loaded Assemblies{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);
			GenerateMultipleAssemblyInfo(report, false);
			report.AppendLine(Environment.NewLine + "Dynamic Assemblies :");
			GenerateMultipleAssemblyInfo(report, true);
		}

		/// <summary>
		/// Lists the assemblies in the current AppDomain whose IsDynamic equals the flag, sorted by
		/// full name and grouped under their directory. Groups appear in the order their directory
		/// first occurs in that sorted sequence.
		/// </summary>
		private static void GenerateMultipleAssemblyInfo(StringBuilder report, bool dynamic)
		{
			try
			{
				// Dynamic assemblies take file and directory from the CodeBase URI, while the
				// others use Location. The query is deferred, so any exception is raised inside
				// the loop below, and groups already written stay in the report.
				var assemblies = from assembly in AppDomain.CurrentDomain.GetAssemblies() where assembly.IsDynamic == dynamic orderby assembly.FullName select new { FileName = Path.GetFileName(dynamic ? assembly.GetName().CodeBase : assembly.Location), FullInfo = assembly.FullName, Location = Path.GetDirectoryName(dynamic ? new Uri(assembly.GetName().CodeBase).AbsolutePath : assembly.Location) };
				var assembliesGroups = from assembly in assemblies group assembly by assembly.Location;
				foreach (var group in assembliesGroups)
				{
					report.AppendLine(group.Key);
					foreach (var assembly in group)
						report.AppendFormat("   {0}{2}   {1}{2}", assembly.FileName, assembly.FullInfo, Environment.NewLine);
				}
			}
			catch (Exception e)
			{
				// A failure ends this half of the listing with the exception message only.
				report.AppendLine("Generate Inner Exception" + Environment.NewLine + e.Message);
			}
		}

		/// <summary>
		/// Each probe runs in its own try, so one failing query records its exception text and the
		/// remaining probes still run.
		/// </summary>
		internal static void GenerateSystemInformation(StringBuilder report)
		{
			report.AppendFormat("{1}System Information{2}{0}", Environment.NewLine, DelimiterTop, DelimiterBottom);

			try
			{
				Cpu(report);
			}
			catch (Exception ex)
			{
				report.AppendLine("Cannot get processor architecture:").AppendLine(ex.ToString()).AppendLine();
			}

			try
			{
				CpuInfo(report);
			}
			catch (Exception ex)
			{
				report.AppendLine("Cannot get CPU information:").AppendLine(ex.ToString()).AppendLine();
			}

			try
			{
				MemoryInfo(report);
			}
			catch (Exception ex)
			{
				report.AppendLine("Cannot get memory information:").AppendLine(ex.ToString()).AppendLine();
			}

			try
			{
				using (Process proc = Process.GetCurrentProcess())
				{
					// Shifting right by 20 converts bytes to megabytes, for example 524288000 >>
					// 20 = 500.
					report.AppendFormat("Process private memory size: {0}Mb{1}", proc.PrivateMemorySize64 >> 20,
						Environment.NewLine);
				}
			}
			catch (Exception ex)
			{
				report.AppendLine("Cannot get process memory information:").AppendLine(ex.ToString()).AppendLine();
			}

			try
			{
				// The index is passed by ref so numbering continues across calls: the main
				// window's screen is always Display1, and the other screens follow as 2, 3, and so
				// on.
				int currentDisplayGlobalIndex = 1;
				Screen mainWindowScreen = Screen.FromHandle(ServiceManager.MainWindow.Handle);

				// 1. Display of main window
				GenerateCurrentScreenResolution(report, mainWindowScreen, ref currentDisplayGlobalIndex);

				// 2. Addittional displays (if have any)
				foreach (Screen screen in Screen.AllScreens)
				{
					// Screens are matched by device name so the main window's display is not
					// listed twice.
					if (screen.DeviceName == mainWindowScreen.DeviceName)    // 1. Display of main window
						continue;
					GenerateCurrentScreenResolution(report, screen, ref currentDisplayGlobalIndex);
				}
			}
			catch (Exception ex)
			{
				report.AppendLine("Cannot get screen resolution information:").AppendLine(ex.ToString());
			}
			report.Append(Environment.NewLine);

			// Operating System Name
			RegistryKey localKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
			if (localKey != null)
			{
				report.Append("Operating System Name: " + localKey.GetValue("ProductName") + Environment.NewLine);
				localKey.Close();
			}

			report.Append("Operating System Version: " + Environment.OSVersion + Environment.NewLine);

			GenerateUACSettings(report);
		}

		/// <summary>
		/// Writes instance count, original culture, process start time and report time. Times are
		/// formatted with the invariant culture so they read the same in every locale.
		/// </summary>
		internal static void GenerateEnvironmentInformation(StringBuilder report)
		{
			int processCount = 0;
			IList<Process> processesInfo = MiscUtils.GetCurrentProcessInstances();
			if (processesInfo != null)
				processCount = processesInfo.Count;
			report.Append(Environment.NewLine);
			// A count of zero is treated like a missing list and reported as "Unknown".
			if (processCount != 0)
			{
				report.Append("Instances: " + processCount.ToString());
			}
			else
			{
				report.Append("Instances: Unknown");
			}
			report.Append(Environment.NewLine);
			report.Append("Culture: " + ServiceManager.OriginalCulture.EnglishName);
			report.Append(Environment.NewLine);
			report.Append("Process started at ");
			try
			{
				Process currentProcess = Process.GetCurrentProcess();
				report.Append(currentProcess.StartTime.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
			}
			catch (InvalidOperationException)
			{
				report.Append("[forbidden]");
			}
			report.Append(Environment.NewLine);
			report.Append("Report created at ");
			report.Append(DateTime.Now.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
		}

		/// <summary>
		/// Writes pixel bounds and the horizontal DPI as a percentage of 96, then advances the
		/// shared display index. For example, a LOGPIXELSX of 120 gives 120 / 96 * 100 = 125%.
		/// </summary>
		private static void GenerateCurrentScreenResolution(StringBuilder report, Screen screen, ref int currentDisplayGlobalIndex)
		{
			report.AppendFormat("Display{0}: {1}x{2}", currentDisplayGlobalIndex, screen.Bounds.Width, screen.Bounds.Height);
			// A device context is created for this screen's device name so the DPI is read for
			// that display, not the primary one.
			IntPtr hdc = NativeMethods.CreateDC(null, screen.DeviceName, null, IntPtr.Zero);
			int dpiX = NativeMethods.GetDeviceCaps(hdc, WinUtils.LOGPIXELSX);
			NativeMethods.ReleaseDC(IntPtr.Zero, hdc);
			report.AppendFormat(", {0}% DPI", ((double)dpiX / 96.0) * 100.0).AppendLine();

			++currentDisplayGlobalIndex;
		}

		/// <summary>
		/// Writes UAC lines only on operating systems that support UAC. Each value comes through a
		/// wrapper that returns the exception message, so one failing query does not stop the rest.
		/// </summary>
		private static void GenerateUACSettings(StringBuilder report)
		{
			if (UACUtils.IsOsSupportUAC())
			{
				report.AppendLine("UAC status: " + UACUtils.GetUACStatus());
				report.AppendLine("UAC level: " + UACUtils.GetElevationPolicy());
				report.AppendLine("Is user in admin group: " + GetIsUserInAdminGroup());
				report.AppendLine("Is run as admin: " + GetIsRunAsAdmin());
				report.AppendLine("Is process elevated: " + GetIsProcessElevated());
				report.AppendLine("Elevation type: " + GetElevationTypeString());
				report.AppendLine("Integrity level: " + GetIntegrityLevelString());
			}
		}

		/// <summary>
		/// Returns the result as text, or the exception message when the check throws.
		/// </summary>
		private static string GetIsUserInAdminGroup()
		{
			string retValue;

			try
			{
				retValue = UACUtils.IsUserInAdminGroup().ToString();
			}
			catch (Exception ex)
			{
				retValue = ex.Message;
			}

			return retValue;
		}

		private static string GetIsRunAsAdmin()
		{
			string retValue;

			try
			{
				retValue = UACUtils.IsRunAsAdmin().ToString();
			}
			catch (Exception ex)
			{
				retValue = ex.Message;
			}

			return retValue;
		}

		private static string GetIsProcessElevated()
		{
			string retValue;

			try
			{
				retValue = UACUtils.IsProcessElevated().ToString();
			}
			catch (Exception ex)
			{
				retValue = ex.Message;
			}

			return retValue;
		}

		private static string GetIntegrityLevelString()
		{
			try
			{
				return UACUtils.GetIntegrityLevel();
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		private static string GetElevationTypeString()
		{
			try
			{
				return UACUtils.GetElevationType();
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		private static void Cpu(StringBuilder report)
		{
			// A 32-bit process on a 64-bit OS is running under WOW64; this flag is also passed to
			// the system info query.
			bool isWow64 = !Environment.Is64BitProcess && Environment.Is64BitOperatingSystem;
			if (isWow64)
			{
				report.AppendLine("Wow64 detected.");
			}

			// Names are indexed by the processor architecture code, for example code 9 gives
			// "amd64".
			string[] arch = {"intel", "mips", "alpha", "ppc", "shx", "arm", "ia64", "alpha64", "msil", "amd64", "ia32_on_win64"};

            NativeMethod.SYSTEMINFO sysInfo = new NativeMethod.SYSTEMINFO();
			WinUtils.GetInfo(ref sysInfo, isWow64);

			report.Append("Processor architecture: ");
			if (sysInfo.wProcessorArchitecture >= 0 && sysInfo.wProcessorArchitecture < arch.Length)
			{
				report.Append(arch[sysInfo.wProcessorArchitecture]);
			}
			else if (sysInfo.wProcessorArchitecture == 0xffff)
			{
				report.Append("unknown");
			}
			else
			{
				report.Append(sysInfo.wProcessorArchitecture);
			}

			report.AppendFormat("{1}Processor quantity: {0}{1}", sysInfo.dwNumberOfProcessors, Environment.NewLine);
		}

		/// <summary>
		/// Converts the three byte counts to megabytes by shifting right by 20, for example
		/// 17179869184 &gt;&gt; 20 = 16384.
		/// </summary>
		private static void MemoryInfo(StringBuilder report)
		{
			ulong qwTotalPhys;
			ulong qwAvailPageFile;
			ulong qwAvailVirtual;
			WinUtils.GetAvailableMemory(out qwTotalPhys, out qwAvailPageFile, out qwAvailVirtual);

			report.AppendLine().AppendFormat("Total physical memory: {0}Mb", qwTotalPhys >> 20)
				.AppendLine().AppendFormat("Total available paginal memory: {0}Mb", qwAvailPageFile >> 20)
				.AppendLine().AppendFormat("Process available virtual memory: {0}Mb", qwAvailVirtual >> 20).AppendLine();
		}

		/// <summary>
		/// Reads the numbered processor subkeys 0, 1, 2 and so on, stopping at the first missing
		/// number, and writes one name and identifier line per key. Each key is closed after
		/// reading.
		/// </summary>
		private static void CpuInfo(StringBuilder report)
		{
			RegistryKey processorRoot = Registry.LocalMachine.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor");
			if (processorRoot != null)
			{
				for (int i = 0; ; i++)
				{
					RegistryKey processor = processorRoot.OpenSubKey(i.ToString());
					if (processor == null)
					{
						break;
					}
					report.AppendFormat("{0}  {1}{2}", processor.GetValue("ProcessorNameString"), processor.GetValue("Identifier"), Environment.NewLine);
					processor.Close();

				}
				processorRoot.Close();
			}
		}
        #endregion // Methods
    }
}
