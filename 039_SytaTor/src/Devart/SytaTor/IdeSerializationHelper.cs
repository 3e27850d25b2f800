/*
 * Fills the IDataObject of a DataObjectCreatedArgs for tree nodes that belong to one provider id.
 * Connection nodes get a serialized connection toolbox item. Table and view nodes first try a
 * table node entry through DsRefDataExporter, fall back to a serialized data-adapter toolbox item,
 * and always get a "SELECT * FROM" text entry. Function and procedure nodes get a serialized
 * stored-procedure toolbox item. Every path hands its new formats to MergeDataObjects, which
 * copies them into the object already on the args, and the result is written back to
 * args.DataObject.
 */
using System;
using Devart.Shell;
using Devart.SytaTor;
using Devart.Shell.Utils;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Devart.SytaTor {
    public class IdeSerializationHelper {

        /// <summary>
        /// Created lazily by Instance without a lock; the constructor is private, so Instance is
        /// the only way to get one.
        /// </summary>
        private static IdeSerializationHelper instance;

        public static IdeSerializationHelper Instance {
            get {
                if (instance == null) {
                    instance = new IdeSerializationHelper();
                }

                return instance;
            }
        }

        /// <summary>
        /// Default format for data object.
        /// </summary>
        protected DataFormats.Format dragFormat = System.Windows.Forms.DataFormats.GetFormat("CF_META_DATA_OBJECT");

        /// <summary>
        /// Default format for table data object.
        /// </summary>
        protected DataFormats.Format tableDragFormat = DataFormats.GetFormat("CF_META_DATA_TABLE");

        /// <summary>
        /// Prevents a default instance of the <see cref="IdeSerializationHelper"/> class from being created.
        /// </summary>
        private IdeSerializationHelper() {
        }

        /// <summary>
        /// Entry point. A node is handled only when its provider matches providerId; otherwise args
        /// is left untouched.
        /// </summary>
        public void OnDataObjectCreated(Guid providerId, IHierarchy hierarchy, DataObjectCreatedArgs args) {
            IDataConnection connection = args.Node as IDataConnection;
            // Connection nodes stop here; AddMetadataObjectToSelectedObject only handles nodes
            // that passed this cast.
            if (connection != null && connection.Provider == providerId) {
                AddMetadataObjectToSelectedObject(hierarchy, args);
                return;
            }

            if (!(args.Node is IDbObjectNode)) {
                return;
            }

            // NodeObject must be an IDbObject, or this cast throws InvalidCastException.
            IDbObject dbObject = (IDbObject)((INode)(args.Node as IDbObjectNode)).NodeObject;
            // With no existing data object, a new empty DataObject receives the formats. For an
            // object type other than the four handled below, that empty object is still assigned
            // back at the end.
            IDataObject dataObject = args.DataObject ?? new DataObject();
            IDataConnectionSupport support = dbObject.ConnectionSupport;
            if (support.Provider != providerId) {
                return;
            }

            // The toolbox-item fallback runs only when TrySetMetaDataTable returns false, which
            // happens only when the Data Explorer frame is not active.
            if (dbObject.ObjectType == "Table" || dbObject.ObjectType == "View") {
                if (!TrySetMetaDataTable(dbObject, ref dataObject)) {
                    SetMetaDataObject(dbObject, ref dataObject);
                }

                // The text entry is added whichever branch ran above. For example, FullName
                // "dbo.Orders" becomes "SELECT * FROM dbo.Orders", with the name inserted as-is.
                dataObject.SetData(DataFormats.Text, string.Format("SELECT * FROM {0}", dbObject.FullName));
            }

            if (dbObject.ObjectType == "Function" || dbObject.ObjectType == "Procedure") {
                SetMetaDataObject(dbObject, ref dataObject);
            }

            args.DataObject = dataObject;
        }

        /// <summary>
        /// Copies every format of target into original, replacing an entry original already holds
        /// under the same format name. It returns original itself, modified in place, or whichever
        /// argument is non-null when the other is null.
        /// </summary>
        private IDataObject MergeDataObjects(IDataObject original, IDataObject target) {
            if (target == null) {
                return original;
            }

            if (original == null) {
                return target;
            }

            foreach (string format in target.GetFormats()) {
                original.SetData(format, target.GetData(format));
            }

            return original;
        }

        /// <summary>
        /// Connection overload. It adds data only when a form designer service exists, can
        /// serialize, and the provider can create components.
        /// </summary>
        private void SetMetaDataObject(IDataConnectionSupport conSupport, ref IDataObject dataObject) {
            IDataObject dataObj = null;
            IFormDesignerService srvFormDesigner = ServiceManager.GetService<IFormDesignerService>();
            if (srvFormDesigner != null && srvFormDesigner.CanSerialize) {
                // The factory is asked for the object by name, and the cast throws if it returns a
                // different type.
                AdoNetProviderSupport support = (AdoNetProviderSupport)((IFactory)conSupport.Factory).CreateObject("AdoNetProviderSupport");
                if (support.CanCreateComponents) {
                    try {
                        dataObj = srvFormDesigner.SerializeToolboxItem(new ConnectionComponentToolboxItem(conSupport));
                    }
                    catch (NotSupportedException ex) {
                        Tracer.WriteException(ex);
                    }
                }
            }

            dataObject = MergeDataObjects(dataObject, dataObj);
        }

        /// <summary>
        /// Object overload, reached for functions and procedures and as the table/view fallback.
        /// Unlike the connection overload, it does not catch exceptions from SerializeToolboxItem.
        /// </summary>
        private void SetMetaDataObject(IDbObject dbObject, ref IDataObject dataObject) {
            IDataObject dataObj = null;
            IFormDesignerService srvFormDesigner = ServiceManager.GetService<IFormDesignerService>();
            if (srvFormDesigner != null && srvFormDesigner.CanSerialize) {
                AdoNetProviderSupport support = (AdoNetProviderSupport)((IFactory)dbObject.ConnectionSupport.Factory).CreateObject("AdoNetProviderSupport");
                if (support.CanCreateComponents) {
                    // Anything that is not a function or procedure, here a table or view, gets a
                    // data-adapter toolbox item instead.
                    bool isProcedure = ((dbObject.ObjectType == "Function") || (dbObject.ObjectType == "Procedure"));
                    ToolboxItem toolboxItem = null;
                    if (isProcedure) {
                        toolboxItem = new StoredProcedureToolboxItem(dbObject.ConnectionSupport, dbObject);
                    }
                    else {
                        toolboxItem = new DataAdapterToolboxItem(dbObject.ConnectionSupport, dbObject);
                    }

                    dataObj = srvFormDesigner.SerializeToolboxItem(toolboxItem);
                }
            }

            dataObject = MergeDataObjects(dataObject, dataObj);
        }

        /// <summary>
        /// Returns false only when the Data Explorer frame is inactive. A true result tells the
        /// caller to skip the toolbox-item fallback, even when nothing was added.
        /// </summary>
        private bool TrySetMetaDataTable(IDbObject dbObject, ref IDataObject dataObject) {
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)ServiceManager.Globals[StudioConstants.ServiceProviderKey];
            if (!DsRefDataExporter.IsDataExplorerFrameActive(serviceProvider)) {
                return false;
            }

            AdoNetProviderSupport support = (AdoNetProviderSupport)((IFactory)dbObject.ConnectionSupport.Factory).CreateObject("AdoNetProviderSupport");
            IDatabaseProviderObjectFactory factory = dbObject.ConnectionSupport.Factory;
            // With an empty DDEX provider id, or a provider that is not installed, it returns true
            // and leaves dataObject untouched. The node then gets only the SELECT text.
            if (support.DdexProvider == Guid.Empty || !DsRefDataExporter.IsDataProviderInstalled(support.DdexProvider, serviceProvider)) {
                return true;
            }

            // Rebuilds the object's connection string with Database set to its Owner. If the
            // builder rejects that key, the exception is traced and the unchanged connection
            // string is used.
            Devart.Common.DbConnectionStringBuilder builder = (Devart.Common.DbConnectionStringBuilder)((IFactory)factory).CreateObject("ConnectionString");
            builder.ConnectionString = dbObject.ConnectionSupport.ConnectionString;
            try {
                builder["Database"] = dbObject.Owner;
            }
            catch (Exception ex) {
                Tracer.WriteException(ex);
            }

            // The Owner is validated with both the schema and catalog name options, and the result
            // is passed to AddTableNode.
            ISchemaObjectNameConverter name = (ISchemaObjectNameConverter)((IFactory)factory).CreateObject("SchemaObjectNameConverter");
            // dataObject is passed by ref, so AddTableNode can add to the object the caller holds
            // or replace it.
            DsRefDataExporter.GetInstance().AddTableNode(
                ref dataObject,
                support.DdexProvider,
                support.ConvertConnectionString(builder.ConnectionString),
                dbObject.Name,
                name.Validate(dbObject.Owner, (ValidateOptions.UseSchemaName | ValidateOptions.UseCatalogName))
            );
            return true;
        }

        private void AddMetadataObjectToSelectedObject(IHierarchy hier, DataObjectCreatedArgs args) {
            IDataConnection connection = args.Node as IDataConnection;
            // Called only after OnDataObjectCreated's cast succeeded, so connection is non-null
            // here. An invalid connection leaves args unchanged.
            if (!connection.IsValid) {
                return;
            }

            IDataObject dataObject = args.DataObject;
            IDataConnectionSupport conSupport = connection.ConnectionSupport;
            // The by-ref call may swap in a merged object, and the next line stores whatever comes
            // back.
            SetMetaDataObject(conSupport, ref dataObject);
            args.DataObject = dataObject;
        }
    }
}
