/*
 * Hands the code function found in the active document to the interactive window pane after
 * bringing its compiled output up to date. ExecuteActiveDocument stores the request in
 * pendingSourceInfo. In design mode it starts a solution build and resumes in UpdateSolution_Done;
 * a web site is then precompiled on a worker task whose result is marshalled back to the UI
 * dispatcher. The request is cleared once it is handed over or fails, and isPrecompiling keeps
 * build events away from it while the worker owns it.
 */
namespace LinqInsight.VisualStudio.Build {
	using EnvDTE;
	using EnvDTE80;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell.Interop;
	using Devart.LinqInsight;
	using Devart.LinqInsight.VSPackage;
	using Devart.LinqInsight.VSPackage.UI;
	using System;
	using System.IO;
	using System.Web.Compilation;
	using System.Windows;
	using System.Xml;

	internal sealed class SolutionBuildListener: IVsUpdateSolutionEvents, IDisposable {
		private DTE dte;
		private IVsSolutionBuildManager buildManager;
		private StatusReporter statusReporter;
		private ServiceHolder<LINQInteractiveWindowPane> windowPaneHolder;
		private ViewState viewState;
		private UInt32 updateEventsCookie;
		private CodeFunctionLocator codeFunctionLocator;

		/// <summary>
		/// A non-null value means a request is in flight: it disables CanExecute and tells
		/// UpdateSolution_Done that the finished build belongs to this listener.
		/// </summary>
		private SourceCodeInfo pendingSourceInfo;
		/// <summary>
		/// Set while the background precompilation runs, because the worker is still reading and
		/// rewriting pendingSourceInfo.
		/// </summary>
		private Boolean isPrecompiling;
		private Boolean isWebSiteProject;
		private Boolean isInCodeFolder;
		private String documentFileName;
		private String tempFolder;

		internal SolutionBuildListener(
			DTE application, 
			CodeFunctionLocator locator,
			IVsSolutionBuildManager solutionBuildManager, 
			StatusReporter reporter,
			ServiceHolder<LINQInteractiveWindowPane> paneHolder, 
			ViewState state) {

			dte = application;
			buildManager = solutionBuildManager;
			statusReporter = reporter;
			windowPaneHolder = paneHolder;
			viewState = state;
			codeFunctionLocator = locator;
			// Root for precompilation output under the system temp path, with one subfolder per
			// site; Dispose deletes the whole root.
			tempFolder = Path.Combine(Path.GetTempPath(), StringTable.iPSrPc19U8(262));
			buildManager.AdviseUpdateSolutionEvents(this, out updateEventsCookie);
		}

		internal Boolean CanExecute() {
			// True only when no request is pending and every editor, build-manager, project and
			// code-function check passes.
			return (pendingSourceInfo == null) & HasActiveDocument() & IsBuildManagerIdle() & HasExpectedProjectProperty() & HasCurrentCodeFunction();
		}

		internal void ExecuteActiveDocument() {
			Document document = dte.ActiveDocument;
			EnvDTE.CodeFunction codeFunction = codeFunctionLocator.L0CIrZvD7(document);
			if (codeFunction != null) {
				Project project = document.ProjectItem.ContainingProject;
				isWebSiteProject = ProjectTypeChecker.onRTn9Zgfq(project);
				if (isWebSiteProject) {
					isInCodeFolder = IsInCodeFolder(document.ProjectItem);
					documentFileName = document.ProjectItem.get_FileNames(0);
				}
				try {
					pendingSourceInfo = codeFunctionLocator.GetSourceCodeInfo(codeFunction);
					// In design mode the build is started without waiting for it, and
					// UpdateSolution_Done continues the request. While debugging no build is
					// started, so a web site goes straight to precompilation and any other project
					// is handed over at once.
					if (dte.Debugger.CurrentMode == dbgDebugMode.dbgDesignMode) {
						windowPaneHolder.XRuTlkKnEx().RWVlo0qTju();
						dte.Solution.SolutionBuild.Build(false);
					}
					else if (isWebSiteProject) {
						windowPaneHolder.XRuTlkKnEx().RWVlo0qTju();
						StartPrecompilation();
					}
					else {
						try {
							windowPaneHolder.XRuTlkKnEx().jLnlEJapBd(pendingSourceInfo);
						}
						finally {
							pendingSourceInfo = null;
						}
					}
				}
				catch (Exception) {
					pendingSourceInfo = null;
					throw;
				}
			}
			else {
				statusReporter.LbM8xpfAbK(StringTable.iPSrPc19U8(336));
			}
		}

		/// <summary>
		/// Final step after a build or precompile. On success the request goes to the pane. On
		/// failure the pane is notified, and the error text is reported with a prefix; when there
		/// is no text, as after a failed solution build, the view state handles it. The finally
		/// clears the request even if the pane throws.
		/// </summary>
		private void OnBuildCompleted(Boolean success, String errorText) {
			try {
				if (!success) {
					windowPaneHolder.XRuTlkKnEx().IQYlNyf7jt();
					if (String.IsNullOrEmpty(errorText)) {
						viewState.sSaTC6NTLR();
					}
					else {
						statusReporter.Fqp8Lq4wYp(StringTable.iPSrPc19U8(480) + errorText);
					}

					return;
				}
				windowPaneHolder.XRuTlkKnEx().jLnlEJapBd(pendingSourceInfo);
			}
			finally {
				pendingSourceInfo = null;
			}
		}

		private Boolean HasActiveDocument() {
			return (dte != null)
				&& dte.Solution.IsOpen
				&& (dte.ActiveWindow != null)
				&& (dte.ActiveWindow.Document != null)
				&& (dte.ActiveDocument.ProjectItem != null);
		}

		private Boolean IsBuildManagerIdle() {
			Int32 busy;
			return (buildManager.QueryBuildManagerBusy(out busy) == VSConstants.S_OK) && (busy == 0);
		}

		private Boolean HasExpectedProjectProperty() {
			try {
				if ((dte.ActiveDocument == null) || (dte.ActiveDocument.ProjectItem == null) ||
					(dte.ActiveDocument.ProjectItem.ContainingProject == null)) {
					return false;
				}

				// Only a string value with the expected prefix qualifies; a missing or non-string
				// value, or a COM failure while reading it, yields false.
				var propertyValue = dte.ActiveDocument.ProjectItem.ContainingProject.Properties.Item(StringTable.iPSrPc19U8(536)).Value as String;
				return (!String.IsNullOrEmpty(propertyValue) && propertyValue.StartsWith(StringTable.iPSrPc19U8(584)));
			}
			catch (System.Runtime.InteropServices.COMException) {
				return false;
			}
		}

		private Boolean HasCurrentCodeFunction() {
			return ((dte.ActiveDocument != null) && (codeFunctionLocator.L0CIrZvD7(dte.ActiveDocument) != null));
		}

		private static Boolean IsInCodeFolder(ProjectItem item) {
			// Checks ancestors only, not the item itself. It climbs through each collection's
			// parent until a name matches case-insensitively, and returns false at the project
			// root, where the parent is no longer a ProjectItem.
			do {
				if (item.Collection == null) {
					return false;
				}
				item = item.Collection.Parent as ProjectItem;
				if (item == null) {
					return false;
				}
			}
			while (!String.Equals(item.Name, StringTable.iPSrPc19U8(614), StringComparison.CurrentCultureIgnoreCase));
			return true;
		}

		private void StartPrecompilation() {
			isPrecompiling = true;
			System.Threading.Tasks.Task.Factory
				.StartNew(PrecompileWebSite)
				.ContinueWith(OnPrecompilationFinished);
		}

		/// <summary>
		/// Returns null on success, or an error message. On success AssemblyLocation, which held
		/// the site's folder, is replaced with the compiled assembly path.
		/// </summary>
		private String PrecompileWebSite() {
			try {
				String applicationName = Path.GetFileNameWithoutExtension(pendingSourceInfo.AssemblyLocation);
				String targetFolder = Path.Combine(tempFolder, applicationName);
				if (Directory.Exists(targetFolder)) {
					Directory.Delete(targetFolder, true);
				}
				Directory.CreateDirectory(targetFolder);
				ClientBuildManagerParameter parameter = new ClientBuildManagerParameter();
				parameter.PrecompilationFlags = (PrecompilationFlags.OverwriteTarget | PrecompilationFlags.ForceDebug);
				String assemblyPath;
				using (var clientBuildManager = new ClientBuildManager(applicationName, pendingSourceInfo.AssemblyLocation, targetFolder, parameter)) {
					clientBuildManager.PrecompileApplication();
				}
				targetFolder = Path.Combine(targetFolder, StringTable.iPSrPc19U8(634));
				assemblyPath = null;
				if (isInCodeFolder) {
					assemblyPath = Path.Combine(targetFolder, StringTable.iPSrPc19U8(644));
				}
				else {
					// With the site at C:\Site and the document at C:\Site\Pages\A.aspx.cs, the
					// remainder \Pages\A.aspx.cs becomes /Pages/A.aspx.cs and is appended to the
					// prefix and the name Site.
					String virtualPath = StringTable.iPSrPc19U8(672) + applicationName + documentFileName.Substring(pendingSourceInfo.AssemblyLocation.Length).Replace('\\', '/');
					assemblyPath = FindCompiledAssembly(targetFolder, virtualPath);
				}
				if (String.IsNullOrEmpty(assemblyPath) || !File.Exists(assemblyPath)) {
					return String.Format(StringTable.iPSrPc19U8(678), applicationName);
				}
				String configFile;
				// The config file keyed by the site folder is copied under the new assembly's file
				// name, since the lookup key changes with AssemblyLocation below.
				if ((pendingSourceInfo.ConfigFiles != null) && pendingSourceInfo.ConfigFiles.TryGetValue(pendingSourceInfo.AssemblyLocation, out configFile)) {
					pendingSourceInfo.ConfigFiles[Path.GetFileNameWithoutExtension(assemblyPath)] = configFile;
				}
				pendingSourceInfo.AssemblyLocation = assemblyPath;
				return null;
			}
			catch (Exception exception) {
				return exception.Message;
			}
			finally {
				isPrecompiling = false;
			}
		}

		private static String FindCompiledAssembly(String folder, String virtualPath) {
			var settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			// The first XML file whose root element has a path attribute that is a
			// case-insensitive prefix of virtualPath decides the result. If that file lacks the
			// assembly-name attribute, the search ends with null.
			foreach (var fileName in Directory.GetFiles(folder, StringTable.iPSrPc19U8(782))) {
				using (var reader = XmlReader.Create(fileName, settings)) {
					if ((reader.MoveToContent() == XmlNodeType.Element) && (reader.LocalName == StringTable.iPSrPc19U8(806))
						&& reader.MoveToAttribute(StringTable.iPSrPc19U8(826)) && !String.IsNullOrEmpty(reader.Value)
						&& virtualPath.StartsWith(reader.Value, StringComparison.CurrentCultureIgnoreCase)) {
						if (reader.MoveToAttribute(StringTable.iPSrPc19U8(852))) {
							return Path.Combine(folder, reader.Value + StringTable.iPSrPc19U8(872));
						}

						break;
					}
				}
			}

			return null;
		}

		public Int32 OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy) => VSConstants.S_OK;

		public Int32 UpdateSolution_Begin(ref Int32 pfCancelUpdate) => VSConstants.S_OK;

		public Int32 UpdateSolution_Cancel() {
			if (!isPrecompiling) {
				pendingSourceInfo = null;
			}

			return VSConstants.S_OK;
		}

		public Int32 UpdateSolution_Done(Int32 succeeded, Int32 modified, Int32 cancelCommand) {
			// Ignores builds not started by ExecuteActiveDocument and builds ending during
			// precompilation. A web site is precompiled after a successful build, and the request
			// stays pending until then.
			if ((pendingSourceInfo != null) && !isPrecompiling) {
				if (succeeded != 1) {
					OnBuildCompleted(false, null);
				}
				else if (isWebSiteProject) {
					StartPrecompilation();
				}
				else {
					OnBuildCompleted(true, null);
				}
			}

			return VSConstants.S_OK;
		}

		public Int32 UpdateSolution_StartUpdate(ref Int32 pfCancelUpdate) => VSConstants.S_OK;

		public void Dispose() {
			Devart.LinqInsight.IO.SafeDeleteFolder(tempFolder);
			buildManager.UnadviseUpdateSolutionEvents(updateEventsCookie);
			dte = null;
			buildManager = null;
			statusReporter = null;
			windowPaneHolder = null;
			pendingSourceInfo = null;
		}

		private System.Windows.Threading.DispatcherOperation OnPrecompilationFinished(System.Threading.Tasks.Task<String> task) {
			// A null or empty result counts as success, and the same string is passed along as the
			// error text.
			return System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<Boolean, String>(OnBuildCompleted), new Object[] { String.IsNullOrEmpty(task.Result), task.Result });
		}
	}
}
