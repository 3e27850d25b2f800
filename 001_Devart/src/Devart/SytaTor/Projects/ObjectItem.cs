/*
 * A project tree node that points to one database object by its type, owner and name. The object
 * itself is resolved on demand through the connection held by the parent node's NodeObject.
 * FullName quotes the owner and the name with the name converter of the provider chosen by the
 * owning ProjectHierarchy. GetDBObject caches the resolved object and rebuilds it when the
 * connection, full name or type no longer match. Double-click, options, drag and delete all build
 * on that: security types (User, Profile, Role) open the security manager, other types open an
 * editor or the Explorer, and deleting the item first closes its open document.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor.UI.Hierarchy;

namespace Devart.SytaTor.Projects
{	
	/// <summary>
	/// Represents a database class
	/// </summary>
    public class ObjectItem : Node, IProjectItem
    {
        #region Fields
        string name;
        string owner;
        protected string type;
        /// <summary>
        /// Cache filled by GetDBObject and checked against the current connection, full name and
        /// type on each call.
        /// </summary>
        IDbObject dbObject;
        #endregion Fields

        #region Construction
        public ObjectItem(string type, string owner, string name)
            :base(null)
        {
            this.type = type;
            this.owner = owner;
            this.name = name;
            // The item is its own NodeObject, so code that reads a node's object gets this
            // ObjectItem back.
            this.NodeObject = this;
            overlayIndex = 58;
        }
        #endregion Construction

        #region Properties

        /// <summary>
        /// Gets an object owner.
        /// </summary>
        public virtual string Owner
        {
            get
            {
                return owner;
            }
        }
        
        /// <summary>
        /// Gets the database object full name.
        /// </summary>
        [Browsable(false)]
        public virtual string FullName
        {
            get { 
				// ParentHierarchy must be a ProjectHierarchy; its ProviderId selects the provider
				// whose converter formats the names.
				Guid providerId = ((ProjectHierarchy)ParentHierarchy).ProviderId;
				SchemaObjectNameConverter converter = (SchemaObjectNameConverter)
					ServiceManager.GetService<IDatabaseProviderService>()[providerId].CreateObject("SchemaObjectNameConverter"); 

                // For owner "scott" and name "emp" the result is Validate("scott") + "." +
                // Validate("emp"). A null or empty owner yields only the validated name.
                string ownerName = "";
                if ((Owner != null) && (Owner != ""))
                    ownerName = converter.Validate(Owner, ValidateOptions.Auto) + '.';

                return ownerName + converter.Validate(name, ValidateOptions.Auto);
            }
        }

        /// <summary>
        /// Gets a connection, related to this database object.
        /// </summary>
        [Browsable(false)]
        public IDataConnection DataConnection
        {
            get 
            {
                if (ParentNode == null)
                    return null;
                // The parent folder's NodeObject is the connection; with no parent
                // there is no connection.
                return ParentNode.NodeObject as IDataConnection;
            }
        }

        [Browsable(false)]
        internal string Moniker
        {
            // OnDelete uses this moniker to find the open document for the object. It is built
            // from the full name, the type and the connection.
            get { return DocumentUtils.GenerateObjectMoniker(this.FullName, this.Type, this.DataConnection); }
        }

        #endregion Properties

        #region objectc
        public override bool Equals(object obj)
        {
            // The owner is compared ignoring case and the name with case. The type is not
            // compared, so two items with equal owner and name are equal whatever their types.
            return obj is ObjectItem && string.Compare(((ObjectItem)obj).owner, owner, true) == 0
                && (string.Compare(((ObjectItem)obj).name, name) == 0);
        }

        public override int GetHashCode()
        {
            // The hash follows Equals: the owner case-insensitively and the name case-sensitively.
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(owner ?? "") ^ StringComparer.CurrentCulture.GetHashCode(name ?? "");
        }
        #endregion

        #region Methods

		/// <summary>
		/// Copies current ObjectItem to other one.
		/// </summary>
		public virtual void CopyTo(ObjectItem newObjectItem)
		{
			// The cached dbObject is not copied, so the copy resolves its object anew on its first
			// GetDBObject call.
			newObjectItem.name = this.name;
			newObjectItem.owner = this.owner;
			newObjectItem.type = this.type;
			newObjectItem.overlayIndex = this.overlayIndex;
			newObjectItem.ParentHierarchy = this.ParentHierarchy;
			newObjectItem.ParentNode = this.ParentNode;
		}		

        /// <summary>
        /// Represents the object in the string format.
        /// </summary>
        /// <returns>A string with the full name of the object.</returns>
        public override string ToString()
        {
            return FullName;
        }

        internal void CallObjectOptions()
        {
            // The wait indicator starts before the try block, and the finally block stops it even
            // when an error is reported.
            ServiceManager.Wait.Start();
            try
            {
                DbObject dbObject = GetDBObject() as DbObject;
                // The object's validity is checked before either branch uses it.
                dbObject.CheckObjectValid();

                if (this.type == "User" || this.type == "Profile" || this.type == "Role")
                {
                    // The security manager comes from the connection's factory and is given the
                    // same connection support before it shows the object's privileges.
                    ISecurityManager securityManager = (ISecurityManager)dbObject.ConnectionSupport.Factory.CreateObject("SecurityManager");
                    securityManager.ConnectionSupport = dbObject.ConnectionSupport;
                    securityManager.Window.Activate();
                    securityManager.ShowObjectPrivileges(dbObject);
                }
                else
                {
                    // The object's path is expanded in its connection's hierarchy. A null result
                    // means the object was not found there, and the error message names FullName.
                    INode node = ((HierarchyBase)dbObject.ConnectionSupport.Hierarchy).ExpandPath(dbObject.GetPath(), false, true, false);
                    if (node == null)
                        throw new MessageException(String.Format(DbErrorsRes.ObjectNotExists, FullName));
                    node.ParentHierarchy.HierarchyWindow.SelectNode(node, true);
                    ServiceManager.Windows.FindToolWindow(ToolWindows.Explorer).Activate();
                }
            }
            catch (Exception e)
            {
                // Errors are reported through HandleException instead of propagating to the
                // caller.
                ServiceManager.HandleException(this, e);
            }
            finally
            {
                ServiceManager.Wait.Stop();
            }
        }

        internal IDbObject GetDBObject()
        {
            // The cached object is reused only while connection, full name and type all still
            // match. A null DataConnection counts as changed so the validity check below reports it.
            bool isChanged = dbObject == null || DataConnection == null ||
                dbObject.ConnectionSupport != DataConnection.ConnectionSupport
                || dbObject.FullName != FullName
                || dbObject.ObjectType != Type;
            
            if (isChanged)
            {
                // Without a valid connection the object cannot be rebuilt, so this throws a
                // message naming the full name.
                if (DataConnection == null || !DataConnection.IsValid)
                    throw new MessageException(String.Format(SR.InvalidObjectLink, FullName));

                DataConnectionSupport connectionSupport = DataConnection.ConnectionSupport as DataConnectionSupport;
                // The connection is opened before the object is created by name and type. The
                // result replaces the cache.
                connectionSupport.Open();
                
                dbObject = connectionSupport.CreateObjectByType(FullName, false, true, null, Type);
            }

            return dbObject;       
        }
        #endregion Methods

        #region Properties
        [Browsable(false)]
        public IProject Project
        {
            get { return ParentHierarchy as IProject; }
        }

        public string Name
        {
            get 
            {
                return name; 
            }
            
            set 
            {
                name = value;
            }
        }

        /// <summary>
        /// Gets the database object type.
        /// </summary>
        [Browsable(false)]
        public string Type
        {
            get
            {
                return type;
            }
        }

        public object GetProperty(string propertyName)
        {
            // Only "FullName" is answered; any other name throws NotSupportedException.
            if (propertyName == "FullName")
                return FullName;
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the object, which provides information about the related DbObject.
        /// </summary>
        [Browsable(false)]
        public override object BrowseObject
        {
            get { return Devart.Shell.Common.BrowseComponentBuilder.GetBrowseComponent("ObjectItem", this, Name); }
        }
        #endregion Properties

        #region Handlers

        [Browsable(false)]
        public override bool CanDeleteNode
        {
            get
            {
                // Removal from the project is allowed only while the project is not locked.
                return !((IProject)ParentHierarchy).IsLocked;
            }
        }

        [Browsable(false)]
        public override bool CanEditText
        {
            get
            {
                return false;
            }
        }

        [Browsable(false)]
        public override bool HasDataObject
        {
            get
            {
                return true;
            }
        }

        [Browsable(false)]
        public override int IconIndex
        {
            get
            {
                // Without a connection or connection support, the fixed index 1200 is used.
                // Otherwise the connection's node factory picks the image by type.
                if (DataConnection == null || DataConnection.ConnectionSupport == null)
                    return 1200;

                return DataConnection.ConnectionSupport.DbObjectNodeFactory.GetNodeImageIndex(type);
            }
        }
        #endregion

        #region Handlers
        public override bool ConfirmDeleteNode()
        {
            return ServiceManager.Messages.AskQuestionFormatted(null, SR.ConfirmRemoveObjectItem, FullName, ((ProjectHierarchy)ParentHierarchy).Name);
        }

        public override System.Windows.Forms.IDataObject CreateDataObject()
        {
            System.Windows.Forms.IDataObject data = base.CreateDataObject();
            // Only table-like types add the project-item and data-object-id formats. Building the
            // id goes through GetDBObject, which may open the connection or throw.
            if (type == "Table" || type == "View" || type == "Materialized View" || type == "Object Table" || type == "Xml Table")
            {
                data.SetData(DataFormats.GetFormat("CF_PROJECT_ITEM").Name, this);
                data.SetData(DataFormats.GetFormat("CF_DATA_OBJECT_ID").Name, DocumentUtils.GenerateObjectMoniker(GetDBObject()));
            }
            return data;
        }


        public override bool OnDoubleClick()
        {
			// Security types go to CallObjectOptions. Every path of this method returns true.
			if (type == "User" || type == "Profile" || type == "Role")
            {
                CallObjectOptions();
                return true;
            }

            ServiceManager.Wait.Start();
            try
            {
                if (DataConnection == null || !DataConnection.IsValid)
                    throw new MessageException(string.Format(SR.InvalidObjectLink, FullName));
                DataConnectionSupport connectionSupport = DataConnection.ConnectionSupport as DataConnectionSupport;
                // DescribeDatabaseObject is called afresh on each double-click rather than reusing
                // the cached GetDBObject result.
                IDbObject dbObject = connectionSupport.DescribeDatabaseObject(FullName, true, Type);
                DocumentUtils.EditObject(null, dbObject, false);
            }
            catch (Exception e)
            {
                ServiceManager.HandleException(this, e);
            }
            finally
            {
                ServiceManager.Wait.Stop();
            }

            return true;
        }

        public override void OnDelete(bool deleteNodeObject)
        {
            // When a connection exists and the object's document is open, it is closed without
            // saving. If the close is refused, OperationAbortedException stops the delete before
            // base.OnDelete runs.
            if (DataConnection != null)
            {
                IDocumentService ds = ServiceManager.TryGetService<IDocumentService>();
                IDocument document = null;
                if (ds != null)
                    document = ds.FindDocument(Moniker);
                if (document != null && !ds.CloseDocument(document, SaveOptions.Discard))
                    throw new OperationAbortedException();
            }
            base.OnDelete(deleteNodeObject);
        }
       
        #endregion Handlers
    }
}
