using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Devart.Data.MySql;
using Devart.SytaTor.Common.MySql;
using Devart.SytaTor.Compare;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;
#if SNAPSHOT_SERIALIZERS
using Devart.SytaTor.Snapshot;
#endif
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Document;
using Devart.Windows.Forms.XtraBars;
using Devart.Shell.UI.XtraBars;

namespace Devart.SytaTor.Security.MySql
{
  /// <summary>
  /// Tool window for managing MySQL security
  /// </summary>
  [ToolWindow(Id = "74861448-8EBF-4F36-964E-9D5C287B437F", Name = "SecurityManager",
    Resource = typeof(DbStringsRes), ImageId = 918, Feature = "SecurityManager")]
  internal class MySqlSecurityManagerControl : DbSecurityManager
  {
    private DBarCheckItem btGroupByHost;
    private DBarButtonItem btCreateUser;
    private DBarButtonItem btCreateRole;
    private DBarButtonItem btCreate;
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Designer setup has to run before any bar item is touched, because every field used below is
    /// created there.
    /// </summary>
    public MySqlSecurityManagerControl()
      : base(ServiceManager.GetContainer(Constants.MySqlProviderId), Constants.MySqlProviderId)
    {
      InitializeComponent();
      InitializeControl();

      HelpKeyword = HelpKeywords.SecurityManager;

      btGroupByHost.ImageIndex = ServiceManager.Images.GetImageIndex(1413);
      // The toggle state is restored from the saved options, so the cast requires that
      // "GroupByHost" was stored as a bool.
      btGroupByHost.Down = (bool)ServiceManager.Options.GetValue("MySqlOptions", "GroupByHost");

      btCreateUser.ImageIndex = ServiceManager.Images.GetImageIndex(1400);
      btCreateUser.Caption = SR.CreateNewUser;
      btCreateUser.Name = "btCreateUser";

      btCreateRole.ImageIndex = ServiceManager.Images.GetImageIndex(1403);
      btCreateRole.Caption = SR.CreateNewRole;
      btCreateRole.Name = "btCreateRole";

      btnCreate.Text = SR.CreateNewUser;
      // The main button is sized to its caption plus one spacer, and Delete is placed one spacer
      // to its right. With a caption 90 px wide and a spacer of 6, Create is 96 px and Delete
      // starts 6 px past its right edge.
      btnCreate.Width = btnCreate.CalcBestSize().Width + SpacerWidth;
      btnDelete.Left = btnCreate.Right + SpacerWidth;

      // The split button starts in user mode; SetButton later switches btCreate between users and
      // roles.
      btCreate = btCreateUser;
    }


    /// <summary>
    /// This getter opens the connection and runs a query each time it is read. If no row comes
    /// back, the host stays empty.
    /// </summary>
    protected override DbPrincipal ConnectionCurrentUser
    {
      get
      {
        string userId = new MySqlConnectionStringBuilder(ConnectionSupport.ConnectionString).UserId;

        string host = String.Empty;
        ConnectionSupport.Open();

        // Servers whose version number exceeds 40021 report the host through CURRENT_USER(); all
        // others fall back to reading mysql.user.
        if (ConnectionSupport.ServerInformation.ServerVersionNumber > 40021)
        {
          // SUBSTRING_INDEX with -1 keeps everything after the last '@', so 'bob@localhost' yields
          // 'localhost'.
          string query = "SELECT SUBSTRING_INDEX(CURRENT_USER(),'@',-1);";

          QueryHelper.ExecuteReader(ConnectionSupport, String.Format(query, userId), delegate(IDataReader reader)
          {
            if (reader.Read())
              host = MySqlSecurityUtils.GetString(reader, 0, (Encoding)ConnectionSupport.GetProperty("Encoding"));
          });
        }
        else
        {
          // Where several hosts match, '%' is taken first, then 'localhost', then any other; LIMIT
          // 1 keeps only that one.
          QueryHelper.ExecuteReader(ConnectionSupport,
            String.Format("SELECT host FROM mysql.user WHERE user = '{0}' ORDER BY CASE host WHEN '%' THEN 1 WHEN 'localhost' THEN 2 ELSE 3 END LIMIT 1", userId),
            delegate(IDataReader reader)
            {
              if (reader.Read())
                host = MySqlSecurityUtils.GetString(reader, 0, (Encoding)ConnectionSupport.GetProperty("Encoding"));
            });
        }

        return new MySqlUser(Container, userId, host, ConnectionSupport, ConnectionSupport.ServerInformation);
      }
    }

    protected override SchemaType SchemaType
    {
      get
      {
        // The check item's pressed state decides whether the hierarchy is built by host or by
        // user.
        return (btGroupByHost.Down) ? SchemaType.Host : SchemaType.User;
      }
    }

    protected override bool CanShowEditor(object obj)
    {
      // Only database objects get an editor; other nodes such as host groups are filtered out.
      return base.CanShowEditor(obj) && obj is IDbObject;
    }

    protected override void CreateClicked()
    {
      // This forwards to whichever item SetButton last chose, so the generic Create action follows
      // the current user or role mode.
      btCreate.PerformClick();
    }

    protected override IDbSecurityEditor CreateSecurityEditor(string objectType)
    {
      IIocContainer container = ServiceManager.GetContainer(Constants.MySqlProviderId);
      ISecurityManager manager = container.Resolve<ISecurityManager>();

      switch (objectType)
      {
        case "User":
          return new MySqlUserEditorControl(container, manager);
        case "DatabaseRole":
          return new MySqlRoleEditorControl(container, manager);
        default:
          // Only "User" and "DatabaseRole" have editors; any other type is an error.
          throw new InvalidOperationException();
      }
    }

    protected override IDbObjectCollectionViewer CreateCollectionViewer(string objectType)
    {
      // No collection viewer is offered for any type, so every call throws.
      throw new InvalidOperationException();
    }

    protected override void AddNewObjectInternal(string objectType)
    {
      switch (objectType)
      {
        case "User":
          AddNewObject(CreateNewUser());
          break;
        case "DatabaseRole":
          AddNewObject(CreateNewRole());
          break;
        default:
          base.AddNewObjectInternal(objectType);
          break;
      }
    }

    private MySqlRole CreateNewRole()
    {
      MySqlRole role = (MySqlRole)hierarchyControl.Hierarchy.SecurityObject.CreateDbObject("DatabaseRole");

      // On servers of type MySql a new role is returned with no host. On other server types it
      // takes the host of a single selected role-host node.
      if ((MySqlServerType)((IPropertyProvider)((DbObject)hierarchyControl.Hierarchy.SecurityObject).ServerInformation).GetProperty("MySqlServerType") == MySqlServerType.MySql)
        return role;

      // A host is taken only when exactly one node is selected; with zero or several selected, the
      // host stays at its default.
      if (hierarchyControl.SelectedNodes.Count == 1)
      {
        MySqlRoleHost host = hierarchyControl.SelectedNodes[0].NodeObject as MySqlRoleHost;

        if (host != null)
          role.Host = host.Name;
      }
      return role;
    }

    private MySqlUser CreateNewUser()
    {
      MySqlUser user = (MySqlUser)hierarchyControl.Hierarchy.SecurityObject.CreateDbObject("User");

      // The new user's host is taken from the first of these that applies: the user open in the
      // editor, then the first MySqlUser in an open group, then a single selected host node.
      if (CurrentEditorControl != null)
      {
        MySqlUser owner = CurrentEditorControl.DbObjectEditor.LocalObject as MySqlUser;

        if (owner != null)
          user.Host = owner.Host;
        else
        {
          DbPrincipalGroup owners = CurrentEditorControl.DbObjectEditor.LocalObject as DbPrincipalGroup;
          if (owners != null && owners.Users.OfType<MySqlUser>().Count() > 0)
            user.Host = ((MySqlUser)owners.Users.First(u => u is MySqlUser)).Host;
        }
      }
      else if (hierarchyControl.SelectedNodes.Count == 1)
      {
        MySqlUserHost host = hierarchyControl.SelectedNodes[0].NodeObject as MySqlUserHost;

        if (host != null)
          user.Host = host.Name;
      }
      return user;
    }

    protected override void UpdateDetailLabelTextInternal(bool designMode)
    {
      if (Mode == DbSecurityManagerModes.EditingObject)
      {
        IDbPrincipal owner = (CurrentEditorControl != null) ? CurrentEditorControl.DbObjectEditor.GetDbObject() as IDbPrincipal : null;
        if (owner != null)
        {
          lbEditor.Text = DbStringsRes.UserDetails;
          lbTarget.Text = owner.ToString();
        }
        else
          lbTarget.Text = String.Empty;
      }
      else
      {
        IList<INode> nodes = hierarchyControl.SelectedNodes;
        if (nodes.Count == 1)
        {
          // A single leaf shows its own name and returns early, so the base label update is
          // skipped on that path.
          if (nodes[0].IsAlwaysLeaf)
          {
            IDbObject obj = (IDbObject)nodes[0].NodeObject;
            lbEditor.Text = (obj.ObjectType == "DatabaseRole") ? DbStringsRes.RoleDetails : DbStringsRes.UserDetails;
            lbTarget.Text = nodes[0].NodeObject.ToString();
            lbTarget.Left = lbEditor.Right;
            return;
          }
          else
            lbTarget.Text = String.Format(MySqlSR.AllUsersFrom, nodes[0].DisplayText);
        }
        else if (nodes.Count > 0 && nodes[0].IsAlwaysLeaf)
        {
          IDbObject obj = (IDbObject)nodes[0].NodeObject;
          lbTarget.Text = (obj.ObjectType == "DatabaseRole") ? DbStringsRes.SelectedRoles : DbStringsRes.SelectedUsers;
        }
        else
          lbTarget.Text = String.Empty;
      }
      base.UpdateDetailLabelTextInternal(designMode);
    }

    /// <summary>
    /// This keeps btCreate, the main button's caption and its image in step. Any type other than
    /// "DatabaseRole" falls back to user mode.
    /// </summary>
    private void SetButton(string objectType)
    {
      if (objectType == "DatabaseRole")
      {
        btCreate = btCreateRole;
        btnCreate.Text = btCreateRole.Caption;
        btnCreate.ImageIndex = btCreateRole.ImageIndex;
      }
      else
      {
        btCreate = btCreateUser;
        btnCreate.Text = btCreateUser.Caption;
        btnCreate.ImageIndex = btCreateUser.ImageIndex;
      }
    }

    protected override void UpdateControls()
    {
      base.UpdateControls();

      if (btGroupByHost != null)
        btGroupByHost.Enabled = ConnectionSupport != null && hierarchyControl.Hierarchy != null && !hierarchyControl.Hierarchy.IsRefreshing;

      if (ConnectionSupport != null)
      {
        // The role item is shown only when the server information reports support for
        // "DatabaseRole".
        if (((IPropertyProvider)ConnectionSupport.ServerInformation).IsPropertySupported("DatabaseRole"))
          btCreateRole.Visibility = BarItemVisibility.Always;
        else
        {
          // create mysql user from any node
          SetButton("User");
          btCreateRole.Visibility = BarItemVisibility.Never;
        }
      }
    }

    private void btGroupByHost_ItemClick(object sender, ItemClickEventArgs e)
    {
      // The tree is rebuilt before the new state is saved, so a refresh that fails still saves the
      // toggle.
      DoRefresh();
      ServiceManager.Options.SetValue("MySqlOptions", "GroupByHost", btGroupByHost.Down);
    }

    private void DoRefresh()
    {
      // Stop runs in the finally block, so the wait indicator is cleared even when the refresh
      // fails. Errors are reported here and not rethrown.
      ServiceManager.Wait.Start();
      try
      {
        btGroupByHost.Refresh();
        hierarchyControl.RefreshSecurity(SchemaType);
      }
      catch (Exception ex)
      {
        ServiceManager.HandleException(this, ex);
      }
      finally
      {
        ServiceManager.Wait.Stop();
      }
    }

    private void btCreateUser_ItemClick(object sender, ItemClickEventArgs e)
    {
      SetButton("User");
      AddNewObject("User");
    }

    private void btCreateRole_ItemClick(object sender, ItemClickEventArgs e)
    {
      SetButton("DatabaseRole");
      AddNewObject("DatabaseRole");
    }

#if SNAPSHOT_SERIALIZERS // 001's DbSecurityManager has no SaveObject to override, and no file holds the snapshot serializers
    protected override void SaveObject()
    {
      var control = CurrentEditorControl;
      if(control != null)
      {
        DbObject localObject = control.DbObjectEditor.LocalObject as DbObject;
        if (localObject == null)
          ServiceManager.Messages.ShowError(this, "Cannot save any information");
        else
        {
          // The return value is the button index: 0 is the script, 1 is the XML and 2 is Cancel.
          // Index 2 is also the default choice.
          int saveType = ServiceManager.Messages.ShowMessage(this, "What do you want to save?",
                                                             Application.SafeTopLevelCaptionFormat,
                                                             new[] { "DDL script", "Xml for autotest", "Cancel" }, 2,
                                                             2, MessageIcon.Question);
          if (saveType == 2)
            return;
          if (saveType == 0)
          {
            var sql = new StringBuilder();
            var localPrincipalGroup = localObject as DbPrincipalGroup;
            // For a group, the script for each user is appended in list order, giving one combined
            // script.
            if (localPrincipalGroup != null)
              localPrincipalGroup.Users.ForEach(u => sql.Append(GenerateReCreateUserScript((IDbObject)u)));
            else
              sql.Append(GenerateReCreateUserScript(localObject));

            string moniker = DocumentUtils.GenerateMoniker("CreateUsers", ".sql");
            IDatabaseProvider provider = ServiceManager.GetContainer(ConnectionSupport.Provider).Resolve<IDatabaseProvider>();

            var documentData = new DocumentData { View = "Code", Encoding = Encoding.UTF8 };

            var codeDocument = (ISqlDocument)ServiceManager.Documents.CreateDocument(moniker, documentData, provider.SqlDocumentFactoryId);
            ServiceManager.Windows.CreateDocumentWindow(codeDocument);
            // The text is assigned only after the document window exists.
            codeDocument.Sql = sql.ToString();
          }
          else
          {
            // CheckCharacters is off, so characters that are invalid in XML are written without
            // being rejected.
            var settings = new XmlWriterSettings
            {
              OmitXmlDeclaration = false,
              Indent = true,
              NewLineHandling = NewLineHandling.None,
              NewLineOnAttributes = false,
              CheckCharacters = false
            }; settings.Indent = true;
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, settings))
            {
              ISerializersFactory serializersFactory = IocContainer.Resolve<IComparisonService>().Container.Resolve<ISerializersFactory>();
              writer.WriteStartDocument();
              // Groups write themselves through IXmlSerializable; single objects use the snapshot
              // serializer for their object type. Either way the output is wrapped in an element
              // named after the object type.
              if (localObject is DbPrincipalGroup)
                SerializePrincipalGroup(localObject, writer);
              else
              {
                writer.WriteStartElement(localObject.ObjectType);
                ISnapshotSerializer serializer = serializersFactory.GetSerializer(localObject.ObjectType);
                serializer.Serialize(writer, null, localObject);
                writer.WriteEndElement();
              }
              writer.WriteEndDocument();
            }

            string moniker = DocumentUtils.GenerateMoniker("ModifiedSecurityManager", ".xml");

            var documentData = new DocumentData { View = "Code", Encoding = Encoding.UTF8 };

            var document = ServiceManager.Documents.CreateDocument(moniker, documentData, ShellConstants.XmlDocumentFactoryId);
            ServiceManager.Windows.CreateDocumentWindow(document);
            ((ITextDocument)document).Text = builder.ToString();
          }
        }
      }
    }

    /// <summary>
    /// When the group does not implement IXmlSerializable, an error is shown and no element is
    /// written, so the caller still opens a document holding only the XML declaration.
    /// </summary>
    private void SerializePrincipalGroup(DbObject group, XmlWriter writer)
    {
      IXmlSerializable serializableGroup = group as IXmlSerializable;
      if (serializableGroup == null)
        ServiceManager.Messages.ShowError(this, "Database object does not realize IXmlSerializable interface.");
      else
      {
        writer.WriteStartElement(group.ObjectType);
        serializableGroup.WriteXml(writer);
        writer.WriteEndElement();
      }

    }

#endif

    protected override void Dispose(bool disposing)
    {
      // Only the designer container is disposed here; everything else is left to the base class.
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.btCreateUser = new Devart.Windows.Forms.XtraBars.DBarButtonItem();
      this.btCreateRole = new Devart.Windows.Forms.XtraBars.DBarButtonItem();
      this.btGroupByHost = new DBarCheckItem();
      this.BarManager.BeginUpdate();
      this.SuspendLayout();
      this.BarManager.Items.Add(this.btGroupByHost);
      this.BarManager.Items.Add(this.btCreateUser);
      this.BarManager.Items.Add(this.btCreateRole);
      //
      // btCreateUser
      //
      this.btCreateUser.Id = 10;
      this.btCreateUser.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btCreateUser_ItemClick);
      this.btCreateUser.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      //
      // btCreateRole
      //
      this.btCreateRole.Id = 11;
      this.btCreateRole.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btCreateRole_ItemClick);
      this.btCreateRole.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
      //
      // btGroupByHost
      //
      this.btGroupByHost.Enabled = false;
      this.btGroupByHost.Id = 0;
      this.btGroupByHost.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btGroupByHost_ItemClick);
      this.btGroupByHost.Caption = "Group By Host";
      this.btGroupByHost.Name = "btGroupByHost";
      this.btGroupByHost.Hint = "Group Users By Host";
      //
      // ToolBar
      //
      this.ToolBar.LinksPersistInfo.Insert(1, new DevExpress.XtraBars.LinkPersistInfo(this.btGroupByHost, false));
      //
      // pmNewObject
      //
      this.pmNewObject.LinksPersistInfo.Add(new DevExpress.XtraBars.LinkPersistInfo(this.btCreateUser));
      this.pmNewObject.LinksPersistInfo.Add(new DevExpress.XtraBars.LinkPersistInfo(this.btCreateRole));
      //
      // btnCreate
      //
      this.btnCreate.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
      //
      // MySqlSecurityManagerControl
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "MySqlSecurityManager";
      this.BarManager.EndUpdate();
      this.ResumeLayout(false);

    }

    #endregion

    private void InitializeControl()
    {
      btGroupByHost.Caption = MySqlSecurityManagerRes.MySqlSecurityManagerControl_btGroupByHost_Caption;
      btGroupByHost.Hint = MySqlSecurityManagerRes.MySqlSecurityManagerControl_btGroupByHost_Hint;
    }
  }
}
