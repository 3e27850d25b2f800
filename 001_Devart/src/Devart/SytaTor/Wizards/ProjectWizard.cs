/*
 * Abstract wizard that creates a database project and can import DDL for objects from a database
 * connection into it. The constructor creates the project through the project factory and, outside
 * Visual Studio, proposes a path in the directory of the last saved project. Page visibility and
 * sequence steps depend on the importing flag and ImmediateExecution. On execution, the subclass's
 * InitObjectTypes fills objectTypes and objectDirectories, then per-type project folders are
 * built, PrepareAndGenerate writes DDL files when importing, and unless aborted the subclass
 * configures the project before it is saved. Changing the import connection or database calls
 * ChangeSequence, which clears the selected objects.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Wizards;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using Devart.SytaTor.Wizards;
using Devart.Shell.Wizard;
using Devart.Shell.TextEditor.Interfaces;

namespace Devart.SytaTor.Wizards
{
    /// <summary>
    /// Implementation of project wizard.
    /// </summary>
    public abstract class ProjectWizard : SytaTorWizard
    {
        #region Fields
        /// <summary>
        /// Set from outside; while true, IsPageValid keeps the project name page invalid.
        /// </summary>
        private bool nameValidationFailed;
        private bool importing;
        /// <summary>
        /// Created in the constructor; the wizard's properties read and change this one instance.
        /// </summary>
        private IDbProject project;
        /// <summary>
        /// Null until PrepareAndGenerate creates it; Abort checks for null before aborting it.
        /// </summary>
        private IDdlGenerator ddlGenerator;
        protected IDataConnection importConnection;
        private string importDatabase;
        private string identifierCase;
        private bool createFoldersForObjectTypes;
        private bool createFoldersOnDisk;
        private bool importIntoSingleScript;
        /// <summary>
        /// Filled by the subclass in InitObjectTypes; it lists the object types to import.
        /// </summary>
        protected string[] objectTypes;
        /// <summary>
        /// Maps object type to folder name. Types with no entry are skipped when objects are
        /// written one per file.
        /// </summary>
        protected Hashtable objectDirectories;
        /// <summary>
        /// Maps object type to the project folder node; filled only when folders are created for
        /// object types.
        /// </summary>
        private Hashtable folders;
        protected int objectsCount;
        /// <summary>
        /// Keeps the last "owner.object" message so progress events without names repeat it.
        /// </summary>
        private string progressStatusText;
        protected string optionGroupName;
        /// <summary>
        /// Lazily cloned copy of the named option group; see OptionGroup.
        /// </summary>
        private IOptionGroup optionGroup;
        /// <summary>
        /// Defaults to true, so the object selection page is skipped until this is cleared.
        /// </summary>
        private bool includeAllObjects = true;
        protected string predeploymentText;
        protected string postdeploymentText;
        private bool quoteIdentifierChanged;

        /// <summary>
        /// Static, so it is shared by all wizard instances. It is set after a project is saved and
        /// used by later constructors to propose a path.
        /// </summary>
        private static string lastCreatedDir;

        private string projectDirectory;
        private Icon icon;
        #endregion

        /// <summary>
        /// Must fill objectTypes and objectDirectories; DoExecuteInternal calls it first with the
        /// server information of the import connection, or of the project connection when not
        /// importing.
        /// </summary>
        protected abstract void InitObjectTypes(IServerInformation serverInformation);
        /// <summary>
        /// Called after any import, only when not aborted, and before the project is saved.
        /// </summary>
        protected abstract void ConfigureProject();

        #region constructor
        protected ProjectWizard(Guid projectFactoryId)
        {
            MinimalSizeCorrection = new Point(100, 70);
            project = (IDbProject)ServiceManager.Projects.CreateProject(projectFactoryId, null, true);
            // Only outside Visual Studio and only after an earlier wizard saved a project: the
            // path becomes "NewProject" plus the project's current extension, placed in that
            // directory.
            if (ServiceManager.Shell.IdeType != IdeType.VisualStudio && !String.IsNullOrEmpty(lastCreatedDir))
            {
                bool createProjectFolder = true;

                // Reads the shell's saved choice for the new project dialog; when the key is
                // missing, createProjectFolder stays true.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Dialogs\SaveNewProjectForm");
                if (key != null)
                {
                    createProjectFolder = Convert.ToBoolean(key.GetValue("Create Project Directory", createProjectFolder));
                    key.Close();
                }

                project.ProjectPath = MiscUtils.GenerateProjectPath("NewProject",
                                                                    Path.GetExtension(project.ProjectPath),
                                                                    lastCreatedDir, createProjectFolder);
            }
            HeaderImage = MiscUtils.GetImage(System.Reflection.Assembly.GetExecutingAssembly(), "Project.png");
            Name = "ProjectWizard";
            Caption = SR.ProjectWizard_Caption;
            actionText = SR.ProjectWizard_Create;
            if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
            {
                allowBackOut = true;
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the connection of the wizard.
        /// </summary>
        public override IDataConnectionSupport ConnectionSupport
        {
            get { return base.ConnectionSupport; }
            // Passing a new connection support also updates ImportConnection, which may move
            // ProjectConnection along with it.
            set
            {
                base.ConnectionSupport = value;
                ImportConnection = value.DataConnection;
            }
        }

        /// <summary>
        /// Sets a value indicating if the name validation is failed.
        /// </summary>
        public bool NameValidationFailed
        {
            set { nameValidationFailed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the database will be imported into project.
        /// </summary>
        public bool Import
        {
            get { return importing; }
            set { importing = value; }
        }

        /// <summary>
        /// Gets the project created on wizard execution.
        /// </summary>
        public IProject Project
        {
            get { return project; }
        }

        /// <summary>
        /// Gets the DDL generator for the wizard.
        /// </summary>
        protected DdlGenerator Generator
        {
            get { return ddlGenerator as DdlGenerator; }
        }

        /// <summary>
        /// Gets or sets the connection for the project.
        /// </summary>
        public IDataConnection ProjectConnection
        {
            get { return project.Connection; }
            set { project.Connection = value; }
        }

        /// <summary>
        /// Gets or sets if the folders should be created for each type of objects.
        /// </summary>
        public bool CreateFoldersForObjectTypes
        {
            get { return createFoldersForObjectTypes; }
            set { createFoldersForObjectTypes = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the DDL be generated in a single script file.
        /// </summary>
        public bool ImportIntoSingleScript
        {
            get { return importIntoSingleScript; }
            set { importIntoSingleScript = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the folders should be created on disk in addition to project structure.
        /// </summary>
        public bool CreateFoldersOnDisk
        {
            get { return createFoldersOnDisk; }
            // Turning on folders on disk also turns on project folders, so each written file can
            // be placed in folders[type]; turning it off leaves the other flag as it is.
            set
            {
                createFoldersOnDisk = value;
                if (createFoldersOnDisk)
                    createFoldersForObjectTypes = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if all objects of source database should be included into project.
        /// </summary>
        public bool IncludeAllObjects
        {
            get { return includeAllObjects; }
            set { includeAllObjects = value; }
        }

        public bool QuoteIdentifier
        {
            set { quoteIdentifierChanged = value; }
        }

        /// <summary>
        /// Gets or sets the connection string to import objects from.
        /// </summary>
        public IDataConnection ImportConnection
        {
            get { return importConnection; }
            // Runs only on an actual change. If the project connection was the same object as the
            // old import connection, it follows the new one. ChangeSequence runs before the field
            // is replaced, and the import database is reset to the new connection's database.
            set
            {
                if (importConnection != value)
                {
                    if (ProjectConnection == importConnection)
                        ProjectConnection = value;
                    ChangeSequence();
                    importConnection = value;
                    importDatabase = importConnection.ConnectionSupport.Database;
                }
            }
        }

        /// <summary>
        /// Gets or sets the database to import objects from.
        /// </summary>
        public string ImportDatabase
        {
            get { return importDatabase; }
            // Equal values are ignored, so resetting the same database does not clear the
            // selection.
            set
            {
                if (importDatabase != value)
                {
                    ChangeSequence();
                    importDatabase = value;
                }
            }
        }

        /// <summary>
        /// Sets the identifiers case option.
        /// </summary>
        public string IdentifierCase
        {
            set { identifierCase = value; }
        }

        /// <summary>
        /// Gets the name of the group, status of options of which will be saved.
        /// </summary>
        public string OptionGroupName
        {
            get { return optionGroupName; }
        }

        internal string ProjectDirectory
        {
            get { return projectDirectory; }
            set { projectDirectory = value; }
        }

        protected virtual Type ProjectImportPageType
        {
            get { return typeof(ProjectImportPage); }
        }

        /// <summary>
        /// Clones the group returned by the options service on first use, so the wizard works on
        /// the copy. It returns null while OptionGroupName is empty.
        /// </summary>
        private IOptionGroup OptionGroup
        {
            get
            {
                if (optionGroup == null && !String.IsNullOrEmpty(OptionGroupName))
                    optionGroup = (IOptionGroup)((ICloneable)ServiceManager.Options.GetOptionGroup(OptionGroupName)).Clone();
                return optionGroup;
            }
        }
        #endregion

        protected virtual string ProjectOptionsPageKeyword
        {
            get { return DbHelpKeywords.ProjectOptionsPage; }
        }

        protected override Icon Icon
        {
            get
            {
                // Loaded from the assembly resource once and cached.
                if (icon == null)
                    icon = MiscUtils.GetIcon(System.Reflection.Assembly.GetExecutingAssembly(), "project-wizard.ico");
                return icon;
            }
        }

        #region methods
        protected override void RegisterPages()
        {
            // Pages are registered in display order; the ids given here are the ones tested in
            // CanShowPage, GetUISequenceStep and IsPageValid.
            RegisterPage(typeof(ProjectNamePage), "PageProjectName", SR.ProjectWizard_NamePage_Caption,
                SR.ProjectWizard_NamePage_Description, DbHelpKeywords.ProjectNamePage);
            RegisterPage(ProjectImportPageType, "PageProjectImport", SR.ProjectWizard_ImportPage_Caption,
                SR.ProjectWizard_ImportPage_Description, DbHelpKeywords.ProjectImportPage);
            RegisterPage(typeof(ObjectSelectPage), "PageObjectSelect", SR.ProjectWizard_ObjectPage_Caption,
                SR.ProjectWizard_ObjectPage_Description, DbHelpKeywords.ProjectObjectsPage);
            RegisterPage(typeof(DdlOptionsPage), "PageDdlOptions", SR.DdlOptionsPage_CaptionForSchemaExport,
                SR.DdlOptionsPage_DescriptionForSchemaExport, DbHelpKeywords.DdlOptionsProjectWizardPage);
            RegisterPage(typeof(ProjectOptionsPage), "PageProjectOptions", SR.ProjectWizard_OptionsPage_Caption,
                SR.ProjectWizard_OptionsPage_Description, ProjectOptionsPageKeyword);
            RegisterPage(typeof(ProgressPage), "PageProgress", SR.ProjectWizard_ProgressPage_Caption,
                SR.ProjectWizard_ProgressPage_Description, DbHelpKeywords.ProjectProgressPage);
        }

        protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
        {
            // Backward moves are left to the base class.
            if (!forward)
                return base.CanShowPage(forward, currentPageId, candidateId);
            if (ImmediateExecution)
            {
                // With immediate execution and no import, no further page is shown; with import,
                // only the progress page is.
                if (!importing)
                    return false;
                return candidateId == "PageProgress";
            }
            else
            {
                // Otherwise the object page is hidden when all objects are included. Import,
                // object, DDL options and progress pages are shown only when importing: for
                // example, with importing false, "PageProjectOptions" passes and "PageDdlOptions"
                // does not.
                if (candidateId == "PageObjectSelect" && IncludeAllObjects)
                    return false;
                else
                    return candidateId != "PageProjectImport" && candidateId != "PageObjectSelect" &&
                        candidateId != "PageDdlOptions" && candidateId != "PageProgress" || importing;
            }
        }

        protected override UISequenceSteps GetUISequenceStep(string pageId)
        {
            // Immediate execution without import goes straight to the progress step whatever the
            // page.
            if (ImmediateExecution && !importing)
                return UISequenceSteps.Progress;
            if (pageId == "PageProgress")
                return UISequenceSteps.Final;
            // The options page counts as the import step when importing and as the options step
            // otherwise.
            if (pageId == "PageProjectOptions")
                if (importing)
                    return UISequenceSteps.Import;
                else
                    return UISequenceSteps.Options;
            return base.GetUISequenceStep(pageId);
        }

        protected override bool CanExecuteNow()
        {
            // Without import this is always true. With import it needs a database name and either
            // all objects or at least one selected object; for example, database "Sales" with
            // IncludeAllObjects false and 0 selected gives false.
            return !importing || (!String.IsNullOrEmpty(ImportDatabase)) &&
                    (IncludeAllObjects || SelectedObjects.Count > 0);
        }

        protected override void ChangeSequenceInternal()
        {
            // Leaving the import page with changed settings forces the object page to reload its
            // list. The selection is cleared in every case.
            if (CurrentPageId == "PageProjectImport")
                ForcePagesReload("PageObjectSelect");
            SelectedObjects.Clear();
        }

        protected override void DoExecuteInternal()
        {
            InitObjectTypes(importing ? importConnection.ConnectionSupport.ServerInformation :
                                        ProjectConnection.ConnectionSupport.ServerInformation);
            folders = new Hashtable(objectTypes.Length);
            // Child 0 under a null parent is taken as the project's root node, used as the parent
            // for type folders.
            Projects.ProjectNode projectRoot = (Projects.ProjectNode)((IHierarchy)project).GetChild(null, 0);
            if (createFoldersForObjectTypes)
                foreach (string ot in objectTypes)
                {
                    // Folder names come from objectDirectories, so every type in objectTypes needs
                    // an entry here.
                    Projects.ProjectFolder folder = new Projects.ProjectFolder((string)objectDirectories[ot], projectRoot);
                    folder.ParentNode = projectRoot;
                    folder.ParentHierarchy = project;
                    projectRoot.Add(folder);
                    folders[ot] = folder;
                }

            if (importing)
            {
                // Records the selected count even when all objects are included.
                objectsCount = SelectedObjects.Count;

                PrepareAndGenerate();
            }

            // On abort the project is neither configured nor saved, and lastCreatedDir keeps its
            // old value.
            if (!Aborted)
            {
                ConfigureProject();

                ServiceManager.UIShell.SaveProject(project, SaveOptions.NoPromt);

                // Uses projectDirectory as set through the internal property, not the project
                // path.
                lastCreatedDir = projectDirectory;
            }
        }

        /// <summary>
        /// Hook called after the generator is set up and before objects are added to it; the base
        /// does nothing.
        /// </summary>
        protected virtual void UpdateDatabase()
        {
        }

        protected virtual void PrepareAndGenerate()
        {
            // Pre- and post-deployment scripts are added only in the one-file-per-object mode.
            if (!importIntoSingleScript && !String.IsNullOrEmpty(predeploymentText))
                AddScriptToProject("PreDeployment.sql", predeploymentText);

            // The generator comes from the import connection's factory. The progress handler must
            // be attached before GetDdlCollection runs so progress is reported.
            ddlGenerator = (IDdlGenerator)((IFactory)importConnection.ConnectionSupport.Factory).CreateObject("DdlGenerator");
            ddlGenerator.AnalyseDependencies = true;
            ddlGenerator.ConnectionSupport = importConnection.ConnectionSupport;
            ddlGenerator.Progress += new EventHandler<DescribeProgressEventArgs>(GeneratorProgress);
            ddlGenerator.Options = OptionGroup;

            UpdateDatabase();

            // All objects: one request per object type for importDatabase with no names.
            // Otherwise: one request per selected object with its owner, type, schema and name.
            if (IncludeAllObjects)
                foreach (string objectType in objectTypes)
                    ddlGenerator.AddObjectInfo(importDatabase, objectType, null, (ICollection<string>)null);
            else
                foreach (IDbObject obj in SelectedObjects)
                    ddlGenerator.AddObjectInfo(obj.Owner, obj.ObjectType, obj.SchemaName, obj.Name);

            IDdlCollection collection = ddlGenerator.GetDdlCollection();
            // A null collection or an abort returns before any file is written, which also skips
            // the post-deployment script.
            if (collection == null || Aborted)
                return;

            Projects.ProjectNode projectRoot = (Projects.ProjectNode)((IHierarchy)project).GetChild(null, 0);
            if (importIntoSingleScript)
            {
                // For example, database "Sales" gives "Sales.sql" in the project directory; an
                // empty name gives "script.sql".
                string fileName = (importDatabase != String.Empty ? importDatabase : "script") + ".sql";
                fileName = Path.Combine(Path.GetDirectoryName(project.ProjectPath), fileName);
                WriteSingleFile(fileName, collection.Script);
                projectRoot.AddFileItem(fileName);
            }
            else
            {
                string baseDir = Path.GetDirectoryName(project.ProjectPath);

                // Creates a subdirectory per object type named from objectDirectories, if it does
                // not exist yet.
                if (createFoldersOnDisk)
                {
                    foreach (string ot in objectTypes)
                    {
                        string dir = Path.Combine(baseDir, (string)objectDirectories[ot]);
                        if (!Directory.Exists(dir))
                            Directory.CreateDirectory(dir);
                    }
                }

                // The server's delimiter is passed to SetDelimiter before each object's DDL and
                // ";" after it.
                string delimiter = (string)ConnectionSupport.ServerInformation.GetProperty("Delimiter");
                // Hundredths of the count, so index / progressStep is a percentage: with 250
                // objects the step is 2.5 and index 50 reports 20. With 0 objects the loop does
                // not run, so the division is never reached.
                decimal progressStep = (decimal)collection.Count / 100;
                for (int index = 0; index < collection.Count; index++)
                {
                    // Checked per object, so an abort stops between files and skips the
                    // post-deployment script.
                    if (Aborted)
                        return;

                    string owner, type, objectInfo, name;
                    collection.GetObjectInfo(index, out owner, out type, out objectInfo, out name);
                    // Object types without a directory mapping are skipped with no file and no
                    // progress report.
                    if (objectDirectories[type] != null)
                    {
                        string fileName;
                        string dir = baseDir;
                        if (createFoldersOnDisk)
                            dir = Path.Combine(dir, (string)objectDirectories[type]);
                        fileName = DocumentUtils.GetFileNameForObject(dir, name, type);

                        string msgFormat = ProviderSR.WriteDdlToFile;

                        OnProgress(new WizardProgressEventArgs(
                                (int)(((decimal)index) / progressStep), String.Format(msgFormat, fileName)));
                        // UTF-8 is used when the connection's "Encoding" property is not
                        // Encoding.Default; otherwise the system default encoding is used.
                        // WriteSingleFile uses the same rule.
                        using (StreamWriter writer = new StreamWriter(fileName, false,
                            ConnectionSupport.GetProperty("Encoding") != System.Text.Encoding.Default ?
                              System.Text.Encoding.UTF8 : System.Text.Encoding.Default))
                        {
                            try
                            {
                                SetDelimiter(writer, type, delimiter);
                                writer.WriteLine(collection[index]);
                                SetDelimiter(writer, type, ";");
                            }
                            finally { if(writer != null) writer.Close(); }
                        }

                        // Files go into the type's project folder when folders were built in
                        // DoExecuteInternal, otherwise under the project root.
                        if (createFoldersForObjectTypes)
                            ((Projects.ProjectFolder)folders[type]).AddFileItem(fileName);
                        else
                            projectRoot.AddFileItem(fileName);
                    }
                }
            }

            if (!importIntoSingleScript && !String.IsNullOrEmpty(postdeploymentText))
                AddScriptToProject("PostDeployment.sql", postdeploymentText);
        }

        /// <summary>
        /// Hook for writing a delimiter directive around each object's DDL; the base writes
        /// nothing.
        /// </summary>
        protected virtual void SetDelimiter(StreamWriter writer, string objectType, string delimiter)
        {
        }

        /// <summary>
        /// Writes the whole script to one file, overwriting any existing file.
        /// </summary>
        protected virtual void WriteSingleFile(string fileName, string ddlScript)
        {
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(fileName, false,
                    ConnectionSupport.GetProperty("Encoding") != System.Text.Encoding.Default ?
                      System.Text.Encoding.UTF8 : System.Text.Encoding.Default);
                writer.Write(ddlScript);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        public override void Abort()
        {
            // Confirmation is asked only on the final step; on any other step the wizard aborts at
            // once. The generator is aborted too, if one exists.
            if (GetUISequenceStep(CurrentPageId) != UISequenceSteps.Final ||
                ServiceManager.Messages.AskQuestion(Window, DbStringsRes.AbortWizard))
            {
                base.Abort();
                if (ddlGenerator != null)
                    ddlGenerator.Abort();
            }
        }

        public virtual string[] GetDatabases(IDataConnection connection, bool force)
        {
            // The base returns an empty list; subclasses supply real database names.
            return new string[0];
        }

        protected override bool IsWizardValid()
        {
            // Checking validity may create the project directory as a side effect.
            return base.IsWizardValid() && IsProjectExistingOrCanBeCreated();
        }

        protected override bool IsPageValid(string pageId)
        {
            // Tests the current page, not pageId, so a failed name check blocks validation while
            // the name page is shown.
            if (CurrentPageId == "PageProjectName" && nameValidationFailed)
                return false;
            return base.IsPageValid(pageId);
        }

        private Projects.ProjectFile AddScriptToProject(string fileName, string script)
        {
            // Writes the script beside the project file with the StreamWriter default encoding,
            // UTF-8, and adds it under the project root.
            Projects.ProjectNode projectRoot = (Projects.ProjectNode)((IHierarchy)Project).GetChild(null, 0);
            string preDeploymentFile = Path.Combine(Path.GetDirectoryName(Project.ProjectPath), fileName);
            using (StreamWriter writer = new StreamWriter(preDeploymentFile, false))
            {
                writer.Write(script);
            }
            return projectRoot.AddFileItem(preDeploymentFile);
        }

        private bool IsProjectExistingOrCanBeCreated()
        {
            string projectDir = Path.GetDirectoryName(project.ProjectPath);
            // Returns true when the directory exists; otherwise it tries to create it and returns
            // that result.
            return Directory.Exists(projectDir) || FileUtils.CreateFolder(projectDir, false);
        }

        public override bool IsPropertySupported(string propertyName)
        {
            return propertyName == "ProjectPath" || propertyName == "OptionGroup" || base.IsPropertySupported(propertyName);
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == "ProjectPath")
                return Project.ProjectPath;

            if (propertyName == "OptionGroupName")
            {
                // Asking for the name also forces the lazy clone of the option group.
                optionGroup = OptionGroup;
                return OptionGroupName;
            }

            if (propertyName == "OptionGroup")
                return OptionGroup;

            return base.GetProperty(propertyName);
        }

        public override void SetProperty(string propertyName, object value)
        {
            if (propertyName == "ProjectPath")
            {
                // Only the project path is handled here; other names go to the base class.
                project.ProjectPath = (string)value;
                return;
            }

            base.SetProperty(propertyName, value);
        }

        private void GeneratorProgress(object sender, DescribeProgressEventArgs e)
        {
            string msg = progressStatusText;
            // Builds "status owner.object" only when both names are present and stores it.
            // Otherwise the last stored text is reused, which may still be null before the first
            // named event.
            if (!String.IsNullOrEmpty(e.OwnerName) && !String.IsNullOrEmpty(e.ObjectName))
            {
                msg = SR.ProjectProgressStatusText + " " + e.OwnerName + "." + e.ObjectName;
                progressStatusText = msg;
            }
            OnProgress(new WizardProgressEventArgs(e.Position, msg));
        }
        #endregion
    }
}
