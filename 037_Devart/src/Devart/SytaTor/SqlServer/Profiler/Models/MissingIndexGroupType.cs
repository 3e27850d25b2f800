namespace Devart.SytaTor.SqlServer.Profiler.Models {
    using System;
    using System.Linq;
    using System.Text;
    using System.Collections;
    using System.Collections.Generic;
    using Devart.Shell;
    using Devart.SytaTor.Data;


    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [Serializable]
    public class MissingIndexGroupType {

        private MissingIndexType[] missingIndexField;

        private double impactField;

        [System.Xml.Serialization.XmlElementAttribute("MissingIndex")]
        public MissingIndexType[] MissingIndex {
            get {
                return this.missingIndexField;
            }
            set {
                this.missingIndexField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Impact {
            get {
                return this.impactField;
            }
            set {
                this.impactField = value;
            }
        }

        public void BuildCreateStatement(StringBuilder builder, IDbObjectEditHelper helper) {
            string old_database = null;
            foreach (var mi in MissingIndex) {
                if (!string.Equals(old_database, mi.Database, StringComparison.Ordinal)) {
                    builder.Append("USE ").AppendLine(mi.Database)
                        .AppendLine("GO")
                        .AppendLine();
                    old_database = mi.Database;
                }

                builder.Append("CREATE NONCLUSTERED INDEX [").Append(helper.GenerateName(new IndexObject(mi))).AppendLine("]")
                    .Append("ON ");

                if (!string.IsNullOrEmpty(mi.Schema)) {
                    builder.Append(mi.Schema);
                }

                if (!string.IsNullOrEmpty(mi.Table)) {
                    if (!string.IsNullOrEmpty(mi.Schema)) {
                        builder.Append('.');
                    }
                    builder.Append(mi.Table);
                }

                if (mi.ColumnGroup != null) {
                    var columnGroups = mi.ColumnGroup
                        .Where((c) => c.Usage == ColumnGroupTypeUsage.EQUALITY || c.Usage == ColumnGroupTypeUsage.INEQUALITY)
                        .OrderBy((c) => c.Usage.ToString())
                        .ToList();

                    if (columnGroups.Count > 0) {
                        builder.Append(" (");
                        ListToString(columnGroups, builder);
                        builder.Append(")");
                    }

                    columnGroups = mi.ColumnGroup
                        .Where((c) => c.Usage == ColumnGroupTypeUsage.INCLUDE)
                        .ToList();
                    if (columnGroups.Count > 0) {
                        builder.AppendLine();
                        builder.Append("INCLUDE (");
                        ListToString(columnGroups, builder);
                        builder.Append(")");
                    }
                }

                builder.AppendLine().AppendLine("GO").AppendLine();
            }

            if (builder.Length > 0) {
                builder.Remove(builder.Length - Environment.NewLine.Length * 2, Environment.NewLine.Length * 2);
            }
        }

        public override string ToString() {
            var prefix = string.Format("Missing Index (Impact {0}): CREATE NONCLUSTERED INDEX [<Name of Missing index, sysname,>] ON ", Impact);

            var builder = new StringBuilder();
            foreach (var mi in MissingIndex) {

                builder.Append(prefix);

                if (!string.IsNullOrEmpty(mi.Schema)) {
                    builder.Append(mi.Schema);
                }

                if (!string.IsNullOrEmpty(mi.Table)) {
                    if (!string.IsNullOrEmpty(mi.Schema)) {
                        builder.Append('.');
                    }
                    builder.Append(mi.Table);
                }

                if (mi.ColumnGroup != null) {
                    var columnGroups = mi.ColumnGroup
                        .Where((c) => c.Usage == ColumnGroupTypeUsage.EQUALITY || c.Usage == ColumnGroupTypeUsage.INEQUALITY)
                        .OrderBy((c) => c.Usage.ToString())
                        .ToList();

                    if (columnGroups.Count > 0) {
                        builder.AppendFormat(" (");
                        ListToString(columnGroups, builder);
                        builder.AppendFormat(")");
                    }

                    builder.AppendLine();
                    columnGroups = mi.ColumnGroup
                        .Where((c) => c.Usage == ColumnGroupTypeUsage.INCLUDE)
                        .ToList();
                    if (columnGroups.Count > 0) {
                        builder.AppendFormat("INCLUDE (");
                        ListToString(columnGroups, builder);
                        builder.AppendFormat(")");
                    }
                }

                builder.AppendLine();
            }

            return builder.ToString().Trim();
        }

        private void ListToString(List<ColumnGroupType> columnGroups, StringBuilder builder) {
            foreach (var g in columnGroups) {
                foreach (var c in g.Column) {
                    builder.Append(c.Name).Append(',').Append(' ');
                }
            }

            if (builder.Length > 0) {
                builder.Remove(builder.Length - 2, 2);
            }
        }

        class IndexObject: IDbIndex {
            public IndexObject(MissingIndexType index) {
                Owner = RemoveSquareBrackets(index.Table);
                IsNotCreated = true;
                var columnGroups = index.ColumnGroup
                    .Where((c) => c.Usage == ColumnGroupTypeUsage.EQUALITY || c.Usage == ColumnGroupTypeUsage.INEQUALITY)
                    .OrderBy((c) => c.Usage.ToString());

                columns = new IndexColumnCollection(columnGroups);
            }

            public IDbObjectCollection Columns {
                get { return columns; }
            }

            IndexColumnCollection columns;

            public IDataConnectionSupport ConnectionSupport {
                get { return null; }
            }

            public string FullName {
                get { return Name; } set { Name = value; }
            }

            public bool IsNotCreated { get; set; }

            public bool IsSystem { get; set; }

            public ITextAddress Location { get; set; }

            public IDbObjectModel Model {
                get { return null; }
            }

            public string Name { get; set; }

            public long ObjectId {
                get { return -1; } set { }
            }

            public DbObjectState ObjectState { get; set; }

            public string ObjectType {
                get { return "Index"; } set { }
            }

            public string Owner { get; set; } public Type ObjectClass { get; set; }

            public IDbObject OwnerObject {
                get { return null; } set { }
            }

            public string SchemaName { get; set; }

            public SchemaType SchemaType {
                get { return SchemaType.Undefined; }
            }

            public IServerInformation ServerInformation {
                get { return null; }
            }

            public IDbObject SortEntity {
                get { return null; }
            }

            public string UID {
                get { throw new NotSupportedException(); }
            }

            public bool Unique {
                get { return false; }
            }

            public static string RemoveSquareBrackets(string value) {
                if (value == null || value.Length == 0)
                    return value;
                if (value[0] == '[' && value.Last() == ']') {
                    return value.Substring(1, value.Length - 2);
                }

                return value;
            }

            #region Not Supported
            public void CheckObjectValid() {
                throw new NotSupportedException();
            }

            public IDbObject CloneTo(IDbObject destinationObject) {
                throw new NotSupportedException();
            }

            public void CreateSchemaObjects(System.Data.IDataReader reader, string groupName, IList list, bool forceRefresh, IAsyncOperation asyncOperation, bool cacheObjects) {
                throw new NotSupportedException();
            }

            public void CreateSchemaObjects(System.Data.IDataReader reader, string groupName, IList list, bool forceRefresh, System.Threading.CancellationToken asyncOperation, bool cacheObjects, ITextCache textCache) {
                throw new NotSupportedException();
            }

            public bool Describe(bool force, IOptionGroup options = null) {
                throw new NotSupportedException();
            }

            public void DescribeAs(IDbObject dbObject) {
                throw new NotSupportedException();
            }

            public string GetAlternativePath(SchemaType schemaType) {
                throw new NotSupportedException();
            }

            public string GetAlterText(IDbObject originalObject, IOptionGroup options) {
                throw new NotSupportedException();
            }

            public string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation) {
                throw new NotSupportedException();
            }

            public string GetDdlText(IOptionGroup options) {
                throw new NotSupportedException();
            }

            public string GetDdlText(IOptionGroup options, IServerInformation serverInformation) {
                throw new NotSupportedException();
            }

            public string GetDropText(IOptionGroup options) {
                throw new NotSupportedException();
            }

            public string GetDropText(IOptionGroup options, IServerInformation serverInformation) {
                throw new NotSupportedException();
            }

            public string GetPath() {
                throw new NotSupportedException();
            }

            public string GetPath(SchemaType schemaType) {
                throw new NotSupportedException();
            }

            public string GetRenameText(string newName) {
                throw new NotSupportedException();
            }

            public System.Data.IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, System.Threading.CancellationToken asyncOperation) {
                throw new NotSupportedException();
            }

            public string[] GetSchemaInfoGroups(IOptionGroup optionGroup) {
                throw new NotSupportedException();
            }

            public bool IsGroupDescribed(string groupName) {
                throw new NotSupportedException();
            }

            public void PartialCopyTo(IDbObject dbObject, params string[] data) {
                throw new NotSupportedException();
            }

            public bool PartialDescribe(bool force, params string[] data) {
                throw new NotSupportedException();
            }

            public void Rename(string newName) {
                throw new NotSupportedException();
            }

            public void SetGroupDescribed(string groupName, bool value) {
                throw new NotSupportedException();
            }
            #endregion Not Supported

            class IndexColumn: IDbColumn {
                public IndexColumn(string name, int columntId) {
                    Name = RemoveSquareBrackets(name);
                    ObjectId = columntId;
                }

                public IDataConnectionSupport ConnectionSupport {
                    get;
                }

                public IDbColumnType DataType {
                    get;
                }

                public string FullName {
                    get { return Name; } set { Name = value; }
                }

                public bool IsNotCreated {
                    get;
                    set;
                }

                public bool IsSystem {
                    get;
                    set;
                }

                public bool IsVirtual {
                    get { return false; }
                }

                public ITextAddress Location {
                    get;
                    set;
                }

                public IDbObjectModel Model {
                    get;
                }

                public string Name {
                    get;
                    set;
                }

                public long ObjectId {
                    get;
                    set;
                }

                public DbObjectState ObjectState {
                    get;
                    set;
                }

                public string ObjectType {
                    get { return "Column"; } set { }
                }

                public Type ObjectClass { get; set; } public string Owner {
                    get;
                    set;
                }

                public IDbObject OwnerObject {
                    get { return null; } set { }
                }

                public string SchemaName {
                    get;
                    set;
                }

                public SchemaType SchemaType {
                    get { return SchemaType.Undefined; }
                }

                public IServerInformation ServerInformation {
                    get { return null; }
                }

                public IDbObject SortEntity {
                    get { return null; }
                }

                public string UID {
                    get { return null; }
                }

                #region Not Supported
                public void CheckObjectValid() {
                    throw new NotSupportedException();
                }

                public IDbObject CloneTo(IDbObject destinationObject) {
                    throw new NotSupportedException();
                }

                public void CreateSchemaObjects(System.Data.IDataReader reader, string groupName, IList list, bool forceRefresh, IAsyncOperation asyncOperation, bool cacheObjects) {
                    throw new NotSupportedException();
                }

                public void CreateSchemaObjects(System.Data.IDataReader reader, string groupName, IList list, bool forceRefresh, System.Threading.CancellationToken asyncOperation, bool cacheObjects, ITextCache textCache) {
                    throw new NotSupportedException();
                }

                public bool Describe(bool force, IOptionGroup options = null) {
                    throw new NotSupportedException();
                }

                public void DescribeAs(IDbObject dbObject) {
                    throw new NotSupportedException();
                }

                public string GetAlternativePath(SchemaType schemaType) {
                    throw new NotSupportedException();
                }

                public string GetAlterText(IDbObject originalObject, IOptionGroup options) {
                    throw new NotSupportedException();
                }

                public string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation) {
                    throw new NotSupportedException();
                }

                public string GetDdlText(IOptionGroup options) {
                    throw new NotSupportedException();
                }

                public string GetDdlText(IOptionGroup options, IServerInformation serverInformation) {
                    throw new NotSupportedException();
                }

                public string GetDropText(IOptionGroup options) {
                    throw new NotSupportedException();
                }

                public string GetDropText(IOptionGroup options, IServerInformation serverInformation) {
                    throw new NotSupportedException();
                }

                public string GetPath() {
                    throw new NotSupportedException();
                }

                public string GetPath(SchemaType schemaType) {
                    throw new NotSupportedException();
                }

                public string GetRenameText(string newName) {
                    throw new NotSupportedException();
                }

                public System.Data.IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, System.Threading.CancellationToken asyncOperation) {
                    throw new NotSupportedException();
                }

                public string[] GetSchemaInfoGroups(IOptionGroup optionGroup) {
                    throw new NotSupportedException();
                }

                public bool IsGroupDescribed(string groupName) {
                    throw new NotSupportedException();
                }

                public void PartialCopyTo(IDbObject dbObject, params string[] data) {
                    throw new NotSupportedException();
                }

                public bool PartialDescribe(bool force, params string[] data) {
                    throw new NotSupportedException();
                }

                public void Rename(string newName) {
                    throw new NotSupportedException();
                }

                public void SetGroupDescribed(string groupName, bool value) {
                    throw new NotSupportedException();
                }
                #endregion Not Supported
            }

            class IndexColumnCollection: IDbObjectCollection {
                public IndexColumnCollection(IEnumerable<ColumnGroupType> columnGroups) {
                    var tmp = new List<IndexColumn>();

                    foreach (var g in columnGroups) {
                        foreach (var c in g.Column) {
                            tmp.Add(new IndexColumn(c.Name, c.ColumnId));
                        }
                    }

                    columns = tmp.ToArray();
                }

                public IDbObject this[int index] {
                    get {
                        return columns[index];
                    }
                    set {
                        columns[index] = value as IndexColumn;
                    }
                }

                public IDataConnectionSupport ConnectionSupport {
                    get { return null; }
                }
                IndexColumn[] columns;

                public int Count {
                    get { return columns.Length; }
                }

                public bool Filled {
                    get { return true; }
                }

                public bool IsSynchronized {
                    get { return false; }
                }

                public bool IsSystem {
                    get { return false; }
                }

                public string ItemType {
                    get { return "Column"; }
                }

                public string Name {
                    get { return GlossaryRes.Columns; }
                }

                public IDbObject OwnerObject {
                    get { return null; }
                }

                public IServerInformation ServerInformation {
                    get { return null; }
                }

                public object SyncRoot {
                    get { return null; }
                }

                #region Not Supported
                public void Add(IDbObject dbObject) {
                    throw new NotSupportedException();
                }

                public void Clear() {
                    throw new NotSupportedException();
                }

                public void ClearChildren() {
                    throw new NotSupportedException();
                }

                public void CopyTo(Array array, int index) {
                    throw new NotSupportedException();
                }

                public void CreateChildren(IList list, IDbCommandExtension command, bool force, SchemaType schemaType, IAsyncOperation asyncOperation) {
                    throw new NotSupportedException();
                }

                public IEnumerator GetEnumerator() {
                    return columns.GetEnumerator();
                }

                public IDbObject GetItemById(long objectId) {
                    for (int i = 0; i < columns.Length; i++) {
                        if (columns[i].ObjectId == objectId)
                            return columns[i];
                    }

                    return null;
                }

                public int IndexOf(IDbObject dbObject) {
                    for (int i = 0; i < columns.Length; i++) {
                        if (columns[i] == dbObject)
                            return i;
                    }

                    return -1;
                }

                public void InsertChild(int index, object child) {
                    throw new NotSupportedException();
                }

                public void Move(int oldIndex, int newIndex) {
                    throw new NotSupportedException();
                }

                public void RemoveAt(int index) {
                    throw new NotSupportedException();
                }
                #endregion Not Supported
            }
        }
    }
}
