/*
 * Folder nodes of a project tree, plus the project root node. A folder adds files picked in an
 * open dialog, or through the new-item dialog. Each file is wrapped in a ProjectFile, optionally
 * opened in an editor, and then added to the hierarchy. Subfolders are created as ProjectFolder
 * instances that share the same project node. Deleting and renaming are blocked while the project
 * is locked. ProjectNode is its own project, takes its name from the project file path, and
 * renaming it moves that file and updates the solution paths.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor.UI.FindReplace;

namespace Devart.SytaTor.Projects
{
	public class ProjectFolder : FolderItem, IProjectItem
	{	
		/// <summary>
		/// The project root shared by every folder beneath it; a ProjectNode points to itself.
		/// </summary>
		protected ProjectNode project;
				
		public ProjectFolder(string folder, ProjectNode project) 
			: base(folder, true)
		{
			this.project = project;
		}
		
#region Methods

		public void AddFile(bool isNew)
		{
			// A folder missing on disk gets overlay 57 and receives no files.
			if (!Exists)
			{
				OverlayIndex = 57;
				return;
			}
			
			if (!isNew)
			{
				string initialDir = null;
				// A start directory is given only in the standalone IDE.
				if (ServiceManager.Shell.IdeType == IdeType.StandAlone)
					initialDir = project.ProjectPath;
				string[] fileNames = ServiceManager.UIShell.SelectDocumentFilesViaOpenDialog(initialDir, out _, null);
				if (fileNames != null)
					foreach(string fileName in fileNames)
					{
						// A file already in the project, found by its moniker, produces a warning
						// and is skipped.
						if (((ProjectHierarchy)ParentHierarchy).GetItemByMoniker(fileName, true) != null)
							ServiceManager.Messages.ShowWarning(null, string.Format(SR.FileItemAlreadyExists, fileName, project.Name));
						else
							AddFileItem(fileName);
					}
			}
			else
			{
				ServiceManager.UIShell.ShowNewItemDialog(new string[]{"SQL", "General", "Templates"}, ParentHierarchy as IProject, this);
			}
		}

		public ProjectFile AddFileItem(string fileName)
		{
			return AddFileItem(fileName, false, false);
		}

		public ProjectFile AddFileItem(string fileName, bool openDocument, bool isNew)
		{
			ProjectFile file = new ProjectFile(fileName, project);
			file.ParentNode = this;
			
			if (openDocument)
			{
				string editor;
				// A ".design" file beside the target selects the Design editor; for example,
				// "a.sql" with "a.sql.design" opens in Design.
				if (File.Exists(fileName + ".design"))
					editor = "Design";
				else
					editor = "Code";
				
				IDocument document = ServiceManager.Documents.CreateDocument(file.Name, editor, Guid.Empty, isNew, null, ParentHierarchy, file);
				
				// If no document is created, null is returned and the file is not added to the
				// hierarchy.
				if (document == null)
					return null;
				
				if (document.Window == null)
					ServiceManager.Windows.CreateDocumentWindow(document);
				document.Window.Activate();
			}
			else
			{
				IDocumentService ds = ServiceManager.TryGetService<IDocumentService>();
				if (ds != null)
				{
					// When not opening the file, a document already open for the same path is
					// linked to the new item.
					IDocument doc = ds.FindDocument(fileName);
					if (doc != null)
						doc.Item = file;
				}
			}
			((HierarchyBase)ParentHierarchy).AddObject(file);
			return file;
		}

		protected override FolderItem CreateNewFolder(string path)
		{
			// New subfolders inherit this folder's project node.
			return new ProjectFolder(path, project);
		}

#endregion Methods

#region Properties
		
		[Browsable(false)]
		public IProject Project
		{
			get { return ParentHierarchy as IProject; }
		}

		[Browsable(false)]
		public string Type
		{
			get { return "ProjectFolder"; }
		}
		
		public object GetProperty(string propertyName)
		{
			throw new NotSupportedException();
		}

		[Browsable(false)]
		public override bool CanDeleteNode
		{
			get
			{
				return base.CanDeleteNode && !((IProject)ParentHierarchy).IsLocked;
			}
		}		

		[Browsable(false)]
		public override bool CanEditText
		{
			get
			{
				return base.CanEditText && !((IProject)ParentHierarchy).IsLocked;
			}
		}

#endregion Properties
		
#region Handlers

		public override bool ConfirmDeleteNode()
		{
			return ServiceManager.Messages.AskQuestionFormatted(null, SR.ConfirmRemoveFolderFromProject, Name, project.Name);
		}
		
#endregion Handlers
	}

	public class ProjectNode : ProjectFolder
	{
		private string projectPath;

		public ProjectNode(string projectPath)
			: base("", null)
		{
			// The base constructor received a null project, so the root assigns itself here.
			project = this;
			ProjectPath = projectPath;
			objectType = "Project";
			CanDeleteNode = false;
			iconIndex = 102;
		}

		public string ProjectPath
		{
			get 
			{ 
				return projectPath; 
			}
			set
			{
				// Acts only on a change. The name is the file name without its extension, so
				// "C:\p\Sales.proj" gives "Sales".
				if (projectPath != value)
				{
					projectPath = value;
					name = System.IO.Path.GetFileNameWithoutExtension(projectPath);
					if (ParentHierarchy != null)
						ParentHierarchy.UpdateNodeStatus(this);
				}
			}
		}

		[Browsable(false)]
		public override string Path
		{
			get
			{
				return base.Path;
			}
		}

		protected override void Rename(string text)
		{
			text = text.Trim();
			if (string.IsNullOrEmpty(text))
				throw new MessageException(SR.TypeProjectFileName);
			// The name must survive ValidateDocumentName unchanged. Renaming "Sales.proj" to
			// "Orders" gives "Orders.proj" in the same directory.
			if (FileUtils.ValidateDocumentName(text) != text)
				throw new MessageException(DbErrorsRes.InvalidProjectName);
			
			string currentPath = ProjectPath;
			string extension = System.IO.Path.GetExtension(projectPath);
			string directory =  System.IO.Path.GetDirectoryName(projectPath);
			string newPath = System.IO.Path.Combine(directory, text + extension);
			
			// An unchanged path returns early. A path longer than 259 characters is rejected. The
			// file is moved only if it exists.
			if (currentPath == newPath)
				return;
			else if (newPath.Length > 259)
				throw new MessageException(SR.ProjectNameTooLong);
			else if (File.Exists(currentPath))
				File.Move(currentPath, newPath);
			
			ProjectPath = newPath;
			ProjectHierarchy hierarchy = (ProjectHierarchy)ParentHierarchy;
			// The solution paths and the project-changed notification both get the old path, so
			// listeners can match the previous entry.
			hierarchy.UpdateSolutionPaths(currentPath, newPath);
			ServiceManager.Projects.OnProjectItemChanged(hierarchy, this, currentPath);
		}

		public override bool HasDataObject
		{
			get
			{
				return false;
			}
		}

		public override bool ConfirmDeleteNode()
		{
			// The root is never confirmed for deletion, which matches CanDeleteNode being false.
			return false;
		}


	}
}
