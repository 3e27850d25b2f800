using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;

namespace Devart.LinqInsight
{
	/// <summary>
	/// Finds the method at the caret of a Visual Studio document and tells where it stands: the
	/// file, the caret, the method, the project's built assembly and the configuration files of the
	/// solution's projects.
	/// </summary>
	internal class CodeFunctionLocator
	{
		private const string CSharpLanguage = "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";

		/// <summary>
		/// The method around the caret, or null when the caret is in none.
		/// </summary>
		internal CodeFunction L0CIrZvD7(Document document)
		{
			try
			{
				var selection = document.Selection as TextSelection;
				FileCodeModel codeModel = document.ProjectItem == null ? null : document.ProjectItem.FileCodeModel;
				if (selection == null || codeModel == null)
					return null;
				return codeModel.CodeElementFromPoint(selection.ActivePoint, vsCMElement.vsCMElementFunction) as CodeFunction;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return null;
			}
		}

		internal virtual SourceCodeInfo GetSourceCodeInfo(CodeFunction codeFunction)
		{
			ProjectItem item = codeFunction.ProjectItem;
			Project project = item.ContainingProject;
			var info = new SourceCodeInfo
			{
				FilePath = item.get_FileNames(1),
				MethodName = codeFunction.Name,
				Language = String.Equals(codeFunction.Language, CSharpLanguage, StringComparison.OrdinalIgnoreCase) ? KnownLanguages.CSharp : KnownLanguages.VisualBasic,
				AssemblyLocation = GetOutputAssembly(project)
			};
			var selection = item.Document == null ? null : item.Document.Selection as TextSelection;
			if (selection != null)
			{
				info.CaretLine = selection.ActivePoint.Line;
				info.CaretColumn = selection.ActivePoint.LineCharOffset;
			}
			foreach (Project other in project.DTE.Solution.Projects)
				AddConfigFile(other, info.ConfigFiles);
			return info;
		}

		/// <summary>
		/// The assembly that the project's active configuration builds; a web site's folder.
		/// </summary>
		private static string GetOutputAssembly(Project project)
		{
			string folder = Path.GetDirectoryName(project.FullName);
			if (ProjectTypeChecker.onRTn9Zgfq(project))
				return project.FullName.TrimEnd('\\', '/');
			string outputPath = (string)project.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value;
			string fileName = (string)project.Properties.Item("OutputFileName").Value;
			return Path.Combine(Path.Combine(folder, outputPath), fileName);
		}

		/// <summary>
		/// The project's app.config or web.config, under its assembly name.
		/// </summary>
		private static void AddConfigFile(Project project, Dictionary<string, string> configFiles)
		{
			try
			{
				if (project == null || String.IsNullOrEmpty(project.FullName))
					return;
				string folder = ProjectTypeChecker.onRTn9Zgfq(project) ? project.FullName : Path.GetDirectoryName(project.FullName);
				foreach (string name in new[] { "app.config", "web.config" })
				{
					string path = Path.Combine(folder, name);
					if (File.Exists(path))
					{
						string key = ProjectTypeChecker.onRTn9Zgfq(project) ? project.FullName.TrimEnd('\\', '/') : (string)project.Properties.Item("AssemblyName").Value;
						configFiles[key] = path;
						return;
					}
				}
			}
			catch (ArgumentException)
			{
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}
	}
}
