/*
 * Collects a new project's name and location, shows where the project will be created, and
 * validates and prepares the final file path. Setting Project fills the name and location boxes
 * from an existing project path. Changes to the name, the location or the checkbox refresh the
 * "created at" label through GetProjectFolder. CheckPath must succeed before FullPath holds the
 * project file path. LoadRegistryInfo and SaveRegistryInfo keep the checkbox state and the
 * location history under the current user's registry.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

using Microsoft.Win32;
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.Wizards
{
	public class SaveNewProjectControl : ScalableControl
	{
    /// <summary>
    /// Limits how many history entries are read back on load; saving writes every item in the list.
    /// </summary>
    private const int MaxMruItems = 10;

    private LabelControl lName;
    private TextEdit edName;
    private MRUEdit edLocation;
    private LabelControl lLocation;
    private SimpleButton btnBrowse;
    private CheckEdit chkCreateDirectory;
    private LabelControl lCreatedIn;
    private Container components = null;

    private ToolTip toolTip;

    /// <summary>
    /// Path the user already agreed to overwrite, so a repeated CheckPath on the same path does not
    /// ask again.
    /// </summary>
    private string lastCheckedPath;
    private string fullPath;
    private IProject project;
    /// <summary>
    /// Folder of the file given through Project; relative locations are resolved against its
    /// parent.
    /// </summary>
    private string projectFolder;
    private bool forceCreateDirectory = true;

    public SaveNewProjectControl()
    {
      InitializeComponent();
      LocalizeComponent();

      btnBrowse.Text = "...";
    }

    protected override void Dispose( bool disposing )
    {
      if ( disposing && (components != null) )
        components.Dispose();
      base.Dispose( disposing );
    }

    /// <summary>
    /// The location editor and its helpers are hidden, and a read-only TextEdit sized like the name
    /// box shows the location text in the same place.
    /// </summary>
    public void DisableControls()
    {
      edName.Properties.ReadOnly = true;
      btnBrowse.Visible = false;
      edLocation.Visible = false;
      chkCreateDirectory.Visible = false;
      lCreatedIn.Visible = false;

      TextEdit edit = new TextEdit();
      Controls.Add( edit );
      edit.Location = edLocation.Location;
      edit.Size = edName.Size;
      edit.Anchor = edName.Anchor;
      edit.Text = edLocation.Text;
      edit.Properties.ReadOnly = true;
    }

    public bool ForceCreateDirectory
    {
      get { return forceCreateDirectory; }
      set { forceCreateDirectory = value; }
    }

    public string FullPath
    {
      get { return fullPath; }
    }

    public IProject Project
    {
      set
      {
        project = value;
        // Example: C:\P\Demo\Demo.ext gives folder C:\P\Demo, whose name matches the project name,
        // so the location becomes C:\P and the name Demo, which GetProjectFolder turns back into
        // C:\P\Demo while the checkbox is on.
        string folder = Path.GetDirectoryName( project.ProjectPath );
        projectFolder = folder;
        string folderName = Path.GetFileName( folder );
        string projectName = Path.GetFileNameWithoutExtension( project.ProjectPath );
        if ( folderName == projectName )
          folder = Path.GetDirectoryName( folder );
        edLocation.Text = folder;
        edName.Text = projectName;
      }
    }

    public string ProjectDirectory
    {
      get {
        string path = edLocation.Text;
        if ( !Path.IsPathRooted( path ) )
          path = Path.Combine( Path.GetDirectoryName( projectFolder ), path );

        return path;
      }
    }

    public bool CheckPath()
    {
      // The trimmed name must be non-empty, unchanged by ValidateDocumentName and a valid
      // directory name; argument errors from the path calls below become MessageException.
      string text = edName.Text.Trim();

      if ( string.IsNullOrEmpty( text ) )
        throw new MessageException( ProviderSR.ProjectNameIsEmpty );
      if ( text != FileUtils.ValidateDocumentName( text ) )
        throw new MessageException( string.Format( CultureInfo.CurrentCulture, ProviderSR.InvalidProjectName, FileUtils.GetInvalidCharsString( false ) ) );
      try
      {
        FileUtils.IsDirectoryNameValid( text, true, string.Format( ProviderSR.InvalidProjectName, FileUtils.GetInvalidCharsString( false ) ) );

        fullPath = GetProjectFolder();

        // The folder is created before the overwrite question, so it remains even if the user
        // declines.
        if ( ForceCreateDirectory && !Directory.Exists( fullPath ) )
          Directory.CreateDirectory( fullPath );

        // Appends the first extension listed for the project's factory, so Project must be set
        // first.
        fullPath = Path.Combine( fullPath, text + "." + ServiceManager.Projects.GetProjectExtensions(project.FactoryId)[0 ] );
        // Example: a 254-character path gives 259 and passes, while 255 characters gives 260 and
        // is rejected.
        if ( fullPath.Length + 5 > 259 )
          throw new PathTooLongException();

        // Declining returns false without recording the path, so the next call asks again.
        if ( File.Exists( fullPath ) && lastCheckedPath != fullPath )
          if ( !ServiceManager.Messages.AskQuestionFormatted( this, DbErrorsRes.FileAlreadyExists, fullPath ) )
            return false;
        lastCheckedPath = fullPath;
      }
      catch ( ArgumentException e )
      {
        throw new MessageException( e.Message, e );
      }
      return true;
    }

    public void LoadRegistryInfo( RegistryKey key )
    {
      // A missing value keeps the checkbox's current state.
      chkCreateDirectory.Checked = Convert.ToBoolean( key.GetValue( "Create Project Directory", chkCreateDirectory.Checked ) );

      RegistryKey mruKey = Registry.CurrentUser.CreateSubKey( ServiceManager.Shell.GetRegistryRoot( RegistryHive.CurrentUser ) + "MRU Lists\\Project Locations" );
      if ( mruKey != null )
      {
        try
        {
          edLocation.Properties.Items.Clear();
          foreach ( string value in mruKey.GetValueNames() )
          {
            // The unnamed default value of the key is skipped.
            if ( value != "" )
            {
              edLocation.Properties.Items.Add( (string)mruKey.GetValue( value ) );
              // The check runs after the add, so up to MaxMruItems entries are loaded.
              if ( edLocation.Properties.Items.Count >= MaxMruItems )
                break;
            }
          }
        }
        finally
        {
          mruKey.Close();
        }
      }
    }

    /// <summary>
    /// The history key is deleted and rebuilt, so values are always named Location1 to LocationN in
    /// list order.
    /// </summary>
    public void SaveRegistryInfo( RegistryKey key )
    {
      key.SetValue( "Create Project Directory", chkCreateDirectory.Checked );
      string regPath = ServiceManager.Shell.GetRegistryRoot( RegistryHive.CurrentUser ) + "MRU Lists\\Project Locations";
      RegistryKey path = Registry.CurrentUser.CreateSubKey( regPath );
      if ( path != null )
      {
        path.Close();
        Registry.CurrentUser.DeleteSubKeyTree( regPath );
      }
      path = Registry.CurrentUser.CreateSubKey( regPath );
      try
      {
        int id = 0;
        foreach ( string item in edLocation.Properties.Items )
          path.SetValue( "Location" + ( ++id ), item );
      }
      finally
      {
        path.Close();
      }
    }

    /// <summary>
    /// When the checkbox is on and the location passes IsPathValid, the trimmed name, with invalid
    /// path characters turned into underscores, is appended; otherwise the location text is
    /// returned unchanged, even if relative. Example: location Projects with projectFolder C:\A\B
    /// and name Demo gives C:\A\Projects\Demo.
    /// </summary>
    private string GetProjectFolder()
    {
      string path = edLocation.Text;
      StringBuilder text = new StringBuilder( edName.Text.Trim() );
      if ( chkCreateDirectory.Checked )
      {
        if ( FileUtils.IsPathValid( path, true, false ) )
        {
          if ( !Path.IsPathRooted( path ) )
          {
            path = Path.Combine( Path.GetDirectoryName( projectFolder ), path );
          }
          foreach ( char c in Path.GetInvalidPathChars() )
            text.Replace( c, '_' );
          path = Path.Combine( path, text.ToString() );
        }
      }
      return path;
    }

    private void UpdateCreatedInLabel()
    {
      string path = GetProjectFolder();
      string name;
      name = FileUtils.GetShortPath( path );

      // The full path goes into the tooltip only when the short form differs from it.
      if ( name != path )
        toolTip.SetToolTip( lCreatedIn, path );
      else
        toolTip.SetToolTip( lCreatedIn, "" );
      toolTip.SetToolTip( edLocation, edLocation.Text );
      lCreatedIn.Text = string.Format( "{0} {1}", ProviderSR.ProjectCreatedAt, name );
    }

    private void InitializeComponent()
    {
      this.lName = new DevExpress.XtraEditors.LabelControl();
      this.edName = new DevExpress.XtraEditors.TextEdit();
      this.edLocation = new DevExpress.XtraEditors.MRUEdit();
      this.lLocation = new DevExpress.XtraEditors.LabelControl();
      this.btnBrowse = new DevExpress.XtraEditors.SimpleButton();
      this.chkCreateDirectory = new DevExpress.XtraEditors.CheckEdit();
      this.lCreatedIn = new DevExpress.XtraEditors.LabelControl();
      this.components = new System.ComponentModel.Container();
      this.toolTip = new System.Windows.Forms.ToolTip( this.components );
      this.SuspendLayout();
      //
      // lName
      //
      this.lName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lName.Location = new System.Drawing.Point( 8, 24 );
      this.lName.Name = "lName";
      this.lName.Size = new System.Drawing.Size( 37, 17 );
      this.lName.TabIndex = 0;
      this.lName.Text = "N&ame:";
      //
      // edName
      //
      this.edName.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.edName.Location = new System.Drawing.Point( 88, 20 );
      this.edName.Name = "edName";
      this.edName.Size = new System.Drawing.Size( 360, 21 );
      this.edName.TabIndex = 1;
      this.edName.Properties.MaxLength = 248;
      this.edName.TextChanged += new System.EventHandler( this.OnNameChanged );
      //
      // edLocation
      //
      this.edLocation.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.edLocation.Location = new System.Drawing.Point( 88, 61 );
      this.edLocation.Name = "edLocation";
      this.edLocation.Size = new System.Drawing.Size( 334, 21 );
      this.edLocation.TabIndex = 3;
      this.edLocation.Properties.MaxLength = 248;
      this.edLocation.Properties.ImmediatePopup = false;
      this.edLocation.TextChanged += new System.EventHandler( this.OnLocationChanged );
      //
      // lLocation
      //
      this.lLocation.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lLocation.Location = new System.Drawing.Point( 8, 65 );
      this.lLocation.Name = "lLocation";
      this.lLocation.Size = new System.Drawing.Size( 50, 17 );
      this.lLocation.TabIndex = 2;
      this.lLocation.Text = "&Location:";
      //
      // btnBrowse
      //
      this.btnBrowse.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)
            | System.Windows.Forms.AnchorStyles.Right ) ) );
      this.btnBrowse.Location = new System.Drawing.Point( 424, 59 );
      this.btnBrowse.Name = "btnBrowse";
      this.btnBrowse.Size = new System.Drawing.Size( 24, 23 );
      this.btnBrowse.TabIndex = 4;
      this.btnBrowse.Click += new System.EventHandler( this.OnBrowseClick );
      //
      // chkCreateDirectory
      //
      this.chkCreateDirectory.Checked = true;
      this.chkCreateDirectory.Location = new System.Drawing.Point( 88, 94 );
      this.chkCreateDirectory.Name = "chkCreateDirectory";
      this.chkCreateDirectory.Size = new System.Drawing.Size( 300, 24 );
      this.chkCreateDirectory.TabIndex = 5;
      this.chkCreateDirectory.CheckedChanged += new System.EventHandler( this.OnLocationChanged );
      this.chkCreateDirectory.Text = "Create a fol&der for the project";
      //
      // lCreatedIn
      //
      this.lCreatedIn.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      this.lCreatedIn.Location = new System.Drawing.Point( 8, 130 );
      this.lCreatedIn.Name = "lCreatedIn";
      this.lCreatedIn.Size = new System.Drawing.Size( 0, 17 );
      this.lCreatedIn.TabIndex = 0;
      //
      // SaveNewProjectControl
      //
      this.ClientSize = new System.Drawing.Size( 464, 154 );
      this.Controls.Add( this.edLocation );
      this.Controls.Add( this.btnBrowse );
      this.Controls.Add( this.edName );
      this.Controls.Add( this.lName );
      this.Controls.Add( this.lLocation );
      this.Controls.Add( this.chkCreateDirectory );
      this.Controls.Add( this.lCreatedIn );
      this.Name = "SaveNewProjectControl";
      this.ResumeLayout( false );
    }

    /// <summary>
    /// Replaces the texts set in InitializeComponent with resource strings, so it must run after
    /// it.
    /// </summary>
    private void LocalizeComponent()
    {
      this.lName.Text = ProviderRes.SaveNewProjectControl_lName_Text;
      this.lLocation.Text = ProviderRes.SaveNewProjectControl_lLocation_Text;
      this.chkCreateDirectory.Text = ProviderRes.SaveNewProjectControl_chkCreateDirectory_Text;
    }

    private void OnLocationChanged( object sender, EventArgs e )
    {
      UpdateCreatedInLabel();
    }

    /// <summary>
    /// The name is part of the folder only while the checkbox is on.
    /// </summary>
    private void OnNameChanged( object sender, EventArgs e )
    {
      if ( chkCreateDirectory.Checked )
        UpdateCreatedInLabel();
    }

    private void OnBrowseClick( object sender, EventArgs args )
    {
      FolderBrowserDialog dlg = new FolderBrowserDialog();
      string path = GetProjectFolder();
      try
      {
        // When the computed folder does not exist yet, the dialog starts at the location itself.
        if ( !Directory.Exists( path ) )
          path = ProjectDirectory;
        dlg.SelectedPath = path;
        dlg.Description = ProviderSR.SelectProjectLocation;
        if ( dlg.ShowDialog( this ) == DialogResult.OK )
        {
          // The chosen folder joins the history list, and setting the text fires OnLocationChanged
          // to refresh the label.
          edLocation.Properties.Items.Add( dlg.SelectedPath );
          edLocation.Text = dlg.SelectedPath;
        }
      }
      catch ( ArgumentException e )
      {
        throw new MessageException( e.Message );
      }
    }
	}
}
