using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Devart.Shell.Common.Comparer;
using Wintellect.PowerCollections;

namespace Devart.SytaTor
{
    /// <summary>
    /// Provides a list of SQl profiler results.
    /// </summary>    
    public class SqlProfilerHistory : ProfilerElement, IList<IQueryProfilerElement>, DevExpress.XtraTreeList.TreeList.IVirtualTreeListData
    {
        #region TreeListData

        /// <summary>
        ///Provides listdata info for the SQl profiler results.
        /// </summary>        
        public class TreeListData : DevExpress.XtraTreeList.TreeList.IVirtualTreeListData
        {
            /// <summary>
            /// Initializes a new instance of the TreeListData class.
            /// </summary>
            /// <param name="history">SQL Profiler history.</param>
            /// <param name="element">Elements to initialize with.</param>
            /// <param name="reversed">Shows whether the element is reversed.</param>           
            public TreeListData(SqlProfilerHistory history, IQueryProfilerElement element, bool reversed)
            {
                // The history reference lets every node reach the shared title provider and raise
                // the history's Changed event.
                this.history = history;
                this.Element = element;
                // Only the top-level node is built with reversed set; it lists the history's
                // entries newest first, since Add appends at the end.
                this.reversed = reversed;
            }

            /// <summary>
            /// Gets elements.
            /// </summary>          
            public IQueryProfilerElement Element
            {
                get; private set;
            }

            /// <summary>
            /// Provides information about the data displayed in the specified cell.
            /// </summary>
            /// <param name="info">Instance that provides information about a cell’s data.</param>            
            public void VirtualTreeGetCellValue(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo info)
            {
                // The title is taken from the node in info, not from this instance, so the same
                // handler serves every node.
                TreeListData node = (TreeListData)info.Node;
                info.CellData = history.titleProvider.GetTitle(node.Element);
            }

            /// <summary>
            /// Provides information about the specified node’s child nodes.
            /// </summary>
            /// <param name="info"> Instance that provides information about a node’s child nodes.</param>
            public void VirtualTreeGetChildNodes(DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo info)
            {
                IList<IQueryProfilerElement> elements = this.Element.Elements;
                // Leaf nodes leave info.Children unset, so the tree shows no expand button for
                // them.
                if(elements == null || elements.Count == 0)
                    return;

                info.Children = new List<TreeListData>(elements.Count);
                IEnumerable<IQueryProfilerElement> collection;
                if(!this.reversed)
                    collection = elements;
                else
                    collection = Algorithms.Reverse(elements);
                
                foreach(IQueryProfilerElement element in collection)
                {
                    // Child nodes are never reversed, so the order of a session's own elements is
                    // kept as stored.
                    info.Children.Add(new TreeListData(this.history, element, false));
                }
            }

            /// <summary>
            /// Accepts the value of the edited cell.
            /// </summary>
            /// <param name="info">Instance that provides options, data and information for an event that processes when a cell value is being changed.</param>
            public void VirtualTreeSetCellValue(DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo info)
            {
                // Only history entries can be renamed; the cast assumes the edited node holds a
                // ProfilerHistoryElement.
                ProfilerHistoryElement result = (ProfilerHistoryElement)Element;
                string newVal = info.NewCellData.ToString();
                string oldVal = info.OldCellData.ToString();
                // Ordinal comparison, so a change in letter case alone still counts as a rename
                // and raises Changed.
                if(string.CompareOrdinal(oldVal, newVal) != 0)
                {
                    result.DisplayName = info.NewCellData.ToString();
                    // The sender is this node, not the history, so handlers must not rely on the
                    // sender's type.
                    if(history.Changed != null)
                        history.Changed(this, EventArgs.Empty);
                }
            }

            private SqlProfilerHistory history;
            private bool reversed;
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the SqlProfilerHistory class.
        /// </summary>
        /// <param name="titleProvider">Provides information about the title of the SQl Profiler history.</param>        
        public SqlProfilerHistory(IProfilerElementInfoProvider titleProvider)
                    : base(ProfilerElementType.Props, null, new List<IQueryProfilerElement>(1))
        {
            this.titleProvider = titleProvider;
        }

        #region public

        /// <summary>
        /// Gets or sets the amount of query profiler results.
        /// </summary>
        public int Capacity
        {
            get { return this.capacity; }
            set
            {
                // Zero or a negative value means no limit; nothing is trimmed and Add will not
                // trim either.
                this.capacity = value;
                if(this.capacity > 0)
                {
                    bool removed = this.capacity < this.Elements.Count;
                    // Trimming here drops entries from the front of the list, the oldest
                    // ones. With capacity 3 and 5 entries, the first two are removed.
                    while(this.capacity < this.Elements.Count)
                        this.Elements.RemoveAt(0);

                    // Changed is raised once after the whole trim, and only if something was
                    // removed.
                    if(removed)
                    {
                        if(Changed != null)
                            Changed(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Provides access to collection elements.
        /// </summary>
        /// <param name="index">An element index.</param>
        /// <returns>An element.</returns>
        public IQueryProfilerElement this[int index]
        {
            get { return this.Elements[index]; }
            set
            {
                this.Elements[index] = value;
                if(Changed != null)
                    Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the index of a query profiler result.
        /// </summary>
        /// <param name="item">the name of the profiler history element.</param>
        /// <returns>Element index.</returns>
        public int IndexOf(IQueryProfilerElement item)
        {
            return this.Elements.IndexOf(item);
        }

        /// <summary>
        /// Inserts a query profiler result item into the specified index.
        /// </summary>
        /// <param name="index">Element index.</param>
        /// <param name="item">An element to initialize with.</param>
        public void Insert(int index, IQueryProfilerElement item)
        {
            this.Elements.Insert(index, item);
            if(Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes an element from the query profiler results at the specified index.
        /// </summary>
        /// <param name="index">Element index.</param>
        public void RemoveAt(int index)
        {
            this.Elements.RemoveAt(index);
            if(Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Add a query profiler result to a collection of profiler results.
        /// </summary>
        /// <param name="result">Query profiler result to display.</param>
        public void Add(IQueryProfilerElement result)
        {
            this.Elements.Add(result);
            // Trimming runs before Changed, so listeners see the list already within its limit.
            EnsureCapacity();
            if(Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the amount of elements in a collection of query profiler results.
        /// </summary>     
        public int Count
        {
            get { return this.Elements.Count; }
        }

        /// <summary>
        /// Gets a Boolean value indicating whether the collection of query profiler results is read-only.
        /// </summary>        
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes all elements from the query profiler results.
        /// </summary>
        public void Clear()
        {
            this.Elements.Clear();
            if(Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Determine whether a query profiler result item belongs to a collection of query profiler results.
        /// </summary>
        /// <param name="item">Query profiler result.</param>
        /// <returns>true if the item belongs to the collection; otherwise, false.</returns>
        public bool Contains(IQueryProfilerElement item)
        {
            return this.Elements.Contains(item);
        }

        /// <summary>
        /// Copy elements from a collection of query profiler results to the specified array.
        /// </summary>
        /// <param name="array">An array.</param>
        /// <param name="arrayIndex">An array index.</param>
        public void CopyTo(IQueryProfilerElement[] array, int arrayIndex)
        {
            this.Elements.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Remove a query profiler result item from a collection of query profiler results.
        /// </summary>
        /// <param name="item">Query profiler result.</param>
        /// <returns>A Boolean value.</returns>
        public bool Remove(IQueryProfilerElement item)
        {
            bool result = this.Elements.Remove(item);
            if(Changed != null)
                Changed(this, EventArgs.Empty);
            return result;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns> A System.Collections.Generic.IEnumerator<IQueryProfilerElement> that can be used to iterate through the collection.</returns>
        public IEnumerator<IQueryProfilerElement> GetEnumerator()
        {
            return this.Elements.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Elements.GetEnumerator();
        }

        /// <summary>
        /// Provides information about the child nodes of a node.
        /// </summary>
        /// <param name="info">An instance that provides information about a child nodes of a node.</param>
        public void VirtualTreeGetChildNodes(DevExpress.XtraTreeList.VirtualTreeGetChildNodesInfo info)
        {
            // The root shows one node that wraps the history itself, so every session appears
            // under a single named parent, newest first.
            info.Children = new List<TreeListData>(1) { new TreeListData(this, this, true) };
        }

        /// <summary>
        /// Provides information about the data displayed in the specified cell.
        /// </summary>
        /// <param name="info">An instance that provides information about a cell’s data.</param>
        public void VirtualTreeGetCellValue(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo info)
        {
            // The root label is fixed and cannot be edited.
            info.CellData = ProviderSR.ProfilerRootNodeName;
        }

        /// <summary>
        /// Accepts the value of the edited cell.
        /// </summary>
        /// <param name="info">An instance that provides options, data and information for an event that processes when a cell value is being changed.</param>
        public void VirtualTreeSetCellValue(DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo info)
        {

        }

        /// <summary>
        /// Add query profiler results to a collection of query profiler results.
        /// </summary>
        /// <param name="range">Query profiler results.</param>
        public void AddRange(IEnumerable<IQueryProfilerElement> range)
        {
            // No Changed is raised for the added items; only trimming in EnsureCapacity raises it.
            foreach(IQueryProfilerElement element in range)
            {
                this.Elements.Add(element);
            }
            // Trimming runs once after all items are added, so when the range overflows the limit,
            // the oldest entries are dropped, including new ones if the range alone exceeds it.
            EnsureCapacity();
        }

        /// <summary>
        /// Shows whether the SQL Profiler History is changed.
        /// </summary>
        public event EventHandler Changed;
        #endregion

        #region private

        void EnsureCapacity()
        {
            // Entries past the limit are counted from the front. With capacity 10 and 13 entries,
            // the first 3, the oldest, are removed.
            int removeItems = capacity > 0 ? this.Elements.Count - capacity : 0;

            for(int i = 0; i < removeItems; i++)
                this.RemoveAt(0);
        }

        private int capacity;
        IProfilerElementInfoProvider titleProvider;

        #endregion
    }

    /// <summary>
    /// Provides profiler history serializer.
    /// </summary>
    public partial class SqlProfilerHistorySerializer
    {
        /// <summary>
        /// Initializes a new instance of the SqlProfilerHistorySerializer class.
        /// </summary>
        public SqlProfilerHistorySerializer()
        {
            // Column names are matched without regard to case. The map starts empty, so every
            // column loads as a string unless a subclass registers a type.
            this.columnTypesByName = new Dictionary<string, Type>(new StringCaseInsensitiveEqualityComparer());
        }

        /// <summary>
        /// Saves profiler history to an XML writer.
        /// </summary>
        /// <param name="history">Profiler history.</param>
        /// <param name="writer">A writer to save to.</param>
        public void Save(IEnumerable<IQueryProfilerElement> history, XmlWriter writer)
        {
            // Layout: ProfilerHistory, then a ProfilerResult for each session with its attributes,
            // SQL and Properties, then Elements holding Element nodes.
            writer.WriteStartElement(ProfilerHistoryTag);

            // Each item is cast to ProfilerHistoryElement; any other element type throws here and
            // stops the save partway through the document.
            foreach(ProfilerHistoryElement result in history)
            {
                writer.WriteStartElement(ProfilerResultTag);

                this.SaveProfilerHistoryElementProperties(writer, result);

                writer.WriteStartElement(ProfileElementsTag);
                // An Elements tag is always written, even empty, so the loader finds the same
                // structure for every session.
                if(result.Elements != null)
                {
                    foreach(ProfilerElement element in result.Elements)
                        WriteProfilerElement(writer, element);
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads profiler history from an XML reader.
        /// </summary>
        /// <param name="reader">A reader to load from.</param>
        public IEnumerable<ProfilerHistoryElement> Load(XmlReader reader)
        {
            // Sessions that fail to load are skipped instead of aborting the whole load.
            List<ProfilerHistoryElement> result = new List<ProfilerHistoryElement>();
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            // GetElementsByTagName matches at any depth, not only directly under the
            // ProfilerHistory root.
            XmlNodeList resultNodes = doc.GetElementsByTagName(ProfilerResultTag);
            foreach(XmlNode node in resultNodes)
            {
                ProfilerHistoryElement newResult = this.LoadProfilerResult(node);
                if(newResult != null)
                    result.Add(newResult);
            }

            // Entries come back oldest first, whatever the file order, so adding them keeps
            // newest-last ordering and capacity trimming drops the oldest.
            result.Sort(ProfilerHistoryElement.CompareByDateAscending);
            return result;
        }

        #region protected

        /// <summary>
        /// Loads profiler result.
        /// </summary>
        /// <param name="resultNode">Profiler result node.</param>
        /// <returns>Profiler result.</returns>
        protected virtual ProfilerHistoryElement LoadProfilerResult(XmlNode resultNode)
        {
            // Any failure, such as a missing SQL tag or Date attribute or a bad Date value, drops
            // only this session; the exception is traced and null is returned.
            try
            {           
                var properties = this.GetProfilerResultPropertiesTable("Properties");
                this.LoadDataTable(properties, resultNode.SelectSingleNode("Properties"), ProfilePropertiesRowTag);
                
                // Stays 0 when no ServerVersion row exists or its value is empty.
                int serverVersionNumber = 0;
                
                foreach(DataRow row in properties.Rows)
                {
                    // The properties table must have a Name column; if it does not, this lookup
                    // throws and the session is skipped.
                    if(row[ProfileElementNameAttr].ToString() == "ServerVersion")
                    {
                        if(row["Value"] == null || row["Value"] == DBNull.Value)
                            break;
                                   
                        serverVersionNumber = this.GetServerVersionNumber(row["Value"].ToString());
                        break;
                    }
                }

                // A missing or unparsable duration leaves 0; parsing uses the invariant culture to
                // match how Save writes it.
                float duration = 0.0f;
                XmlAttribute durationAttribute = resultNode.Attributes[ProfilerResultDurationAttr];
                if(durationAttribute != null)
                    float.TryParse(durationAttribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out duration);

                ProfilerHistoryElement result = new ProfilerHistoryElement(
                    resultNode[ProfilerResultSqlTag].InnerText,
                    ParseProfilerResultDateTime(resultNode.Attributes[ProfilerResultDateAttr].Value),
                    duration,
                    properties,
                    LoadProfileElements(resultNode));
                
                // DisplayName is optional, so files without it still load and keep the element's
                // default name.
                if(resultNode.Attributes[ProfilerResultDisplayNameAttr] != null)
                    result.DisplayName = resultNode.Attributes[ProfilerResultDisplayNameAttr].Value;

                result.ServerVersionNumber = serverVersionNumber;

                return result;
            }
            catch(Exception e)
            {
                Devart.Shell.Common.Tracer.WriteException(e);
                return null;
            }
        }

        /// <summary>
        /// Gets profiler result properties.
        /// </summary>
        /// <param name="elementName">Element name.</param>
        /// <returns>A data table.</returns>
        protected virtual DataTable GetProfilerResultPropertiesTable(string elementName)
        {
            // Subclasses may override this to return a table with a preset schema.
            return new DataTable() { TableName = elementName };
        }

        /// <summary>
        /// Loads a data table.
        /// </summary>
        /// <param name="dt">The table to fill.</param>
        /// <param name="resultNode">The node that holds the rows.</param>
        /// <param name="rowTag">The name of the row elements.</param>
        protected void LoadDataTable(DataTable dt, XmlNode resultNode, string rowTag)
        {
            // The shape of the table comes from the first row only: its child element names become
            // the columns in that order. Later rows must have the same number of values in the
            // same order.
            XmlNodeList rows = resultNode.SelectNodes(rowTag);
            bool addColumn = true;
            foreach(XmlNode row in rows)
            {
                XmlNodeList nodeList = row.ChildNodes;
                List<object> items = new List<object>(nodeList.Count);
                foreach(XmlNode colNode in nodeList)
                {
                    string nodeName = colNode.Name;
                    if(addColumn)
                        dt.Columns.Add(nodeName, this.GetDataColumnType(nodeName));
                    items.Add(this.GetPropertyValue(nodeName, colNode.InnerText));
                }

                // A row with no child elements adds no row, but it still ends column creation.
                if(items.Count > 0)
                {
                    object[] rowValues = new object[items.Count];
                    items.CopyTo(rowValues);
                    dt.Rows.Add(rowValues);
                }
                addColumn = false;
            }
        }

        private Type GetDataColumnType(string columnName)
        {
            Type columnType;
            // Columns with no registered type are typed as string.
            if(this.columnTypesByName.TryGetValue(columnName, out columnType))
                return columnType;

            return typeof(string);
        }

        private object GetPropertyValue(string columnName, string value)
        {
            Type columnType;
            if(this.columnTypesByName.TryGetValue(columnName, out columnType))
            {
                if(columnType == typeof(bool))
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                else if(columnType == typeof(decimal))
                {
                    decimal decValue;
                    if(decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decValue))
                        return decValue;
                    // Unparsable decimal text becomes zero instead of failing the load.
                    return 0;
                }
            }
            // Unregistered columns keep their raw text; empty elements written for null values
            // come back as empty strings, not DBNull.
            return value;
        }

        private ProfilerElement[] LoadProfileElements(XmlNode profilerResultNode)
        {
            List<ProfilerElement> collection = new List<ProfilerElement>();
            foreach(XmlNode elementNode in profilerResultNode.SelectNodes(ProfileElementsTag + "/" + ProfileElementTag))
            {
                var element = this.LoadElement(elementNode);
                // Elements that fail to load are left out; the session still loads with the rest.
                if(element != null)
                    collection.Add(element);
            }

            return collection.ToArray();
        }

        private ProfilerElement LoadElement(XmlNode profileElementNode)
        {
            try
            {
                return LoadProfilerElement(profileElementNode);
            }
            catch(Exception e)
            {
                Devart.Shell.Common.Tracer.WriteException(e);
            }
            return null;
        }

        private void WriteProfilerElement(XmlWriter writer, ProfilerElement element)
        {
            writer.WriteStartElement(ProfileElementTag);
            // Elements without a name are identified by their type alone; on load they get a null
            // name and table name.
            if(string.IsNullOrEmpty(element.Name))
                writer.WriteAttributeString(ProfileElementTypeAttr, element.ElementType.ToString());
            else
            {
                writer.WriteAttributeString(ProfileElementNameAttr, element.Name);
                // The Type attribute is left out when it is None or equal to the name, since the
                // loader can derive the type from the name in those cases.
                string elementTypeName = element.ElementType == ProfilerElementType.None ? null : element.ElementType.ToString();
                if(elementTypeName != null && elementTypeName != element.Name)
                    writer.WriteAttributeString(ProfileElementTypeAttr, element.ElementType.ToString());
            }

            // The end tag is written after the data, so an exception from SaveProfilerElement
            // leaves this element open in the writer.
            this.SaveProfilerElement(writer, element);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Saves profiler history element's properties.
        /// </summary>
        /// <param name="writer">Query history writer.</param>
        /// <param name="profilerResult">Profiler history result.</param>
        protected virtual void SaveProfilerHistoryElementProperties(XmlWriter writer, ProfilerHistoryElement profilerResult)
        {
            // The "u" format with the invariant culture must match ParseProfilerResultDateTime, or
            // saved sessions cannot be read back.
            writer.WriteAttributeString(ProfilerResultDateAttr, profilerResult.Date.ToString("u", CultureInfo.InvariantCulture));
            writer.WriteAttributeString(ProfilerResultDisplayNameAttr, profilerResult.DisplayName);
            writer.WriteAttributeString(ProfilerResultDurationAttr, profilerResult.Duration.ToString(CultureInfo.InvariantCulture));

            writer.WriteStartElement(ProfilerResultSqlTag);
            writer.WriteValue(profilerResult.SqlText);
            writer.WriteEndElement();

            writer.WriteStartElement("Properties");
            foreach(DataRow row in profilerResult.Properties.Rows)
            {
                writer.WriteStartElement(ProfilePropertiesRowTag);
                foreach(DataColumn col in profilerResult.Properties.Columns)
                {
                    writer.WriteStartElement(col.ColumnName);
                    // Null and DBNull values produce an empty element, so every row keeps the same
                    // columns in the same order, which LoadDataTable relies on.
                    if(row[col] != null && row[col] != DBNull.Value)
                        writer.WriteValue(row[col]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Saves profiler element.
        /// </summary>
        /// <param name="writer">Query history writer.</param>
        /// <param name="element">Profiler element.</param>
        protected virtual void SaveProfilerElement(XmlWriter writer, ProfilerElement element)
        {
            DataTable dt = element.Data as DataTable;

            // Only DataTable data can be saved; anything else, including null, throws and aborts
            // the whole save.
            if(dt == null)
                throw new NotSupportedException(string.Format("Could not save the profiler data of type '{0}'.", element.Data == null ? "Unknown" : element.Data.GetType().FullName));

            foreach(DataRow row in dt.Rows)
            {
                writer.WriteStartElement(ProfileElementRowTag);
                foreach(DataColumn col in dt.Columns)
                {
                    writer.WriteStartElement(col.ColumnName);
                    if(row[col] != null && row[col] != DBNull.Value)
                        writer.WriteValue(row[col]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Loads a profiler element.
        /// </summary>
        /// <param name="node">Profiler element node.</param>
        /// <returns>Profiler element.</returns>
        protected virtual ProfilerElement LoadProfilerElement(XmlNode node)
        {
            XmlAttribute nameAttribute = node.Attributes[ProfileElementNameAttr];
            string typeName = nameAttribute != null ? nameAttribute.Value : null;

            ProfilerElementType elementType;
            var elementTypeAttr = node.Attributes[ProfileElementTypeAttr];
            if(elementTypeAttr != null)
            {
                // An explicit Type attribute takes precedence and is parsed ignoring case; an
                // unknown name throws, and the element is skipped.
                elementType = (ProfilerElementType)Enum.Parse(typeof(ProfilerElementType), elementTypeAttr.Value, true);
            }
            else
            {
                // Without a Type attribute the type comes from the element name, as
                // WriteProfilerElement omits it in that case.
                elementType = ParseElementType(typeName);
            }

            DataTable dt = new DataTable();
            dt.TableName = typeName;
            bool addColumn = true;

            // Same rule as LoadDataTable: the first row defines the columns and later rows must
            // match it.
            foreach(XmlNode profileElementRowNode in node.SelectNodes(ProfileElementRowTag))
            {
                XmlNodeList nodeList = profileElementRowNode.ChildNodes;
                List<object> items = new List<object>(nodeList.Count);
                foreach(XmlNode colNode in nodeList)
                {
                    string nodeName = colNode.Name;
                    if(addColumn)
                        dt.Columns.Add(nodeName, this.GetDataColumnType(nodeName));

                    items.Add(this.GetPropertyValue(nodeName, colNode.InnerText));
                }

                if(items.Count > 0)
                {
                    object[] rowValues = new object[items.Count];
                    items.CopyTo(rowValues);
                    dt.Rows.Add(rowValues);
                }
                addColumn = false;
            }


            if(dt != null && typeName == "ExecutionPlan")
            {
                // DescriptionField is removed from loaded execution plans, so the loaded table
                // never has that column even when the file contains it.
                if(dt.Columns.Contains("DescriptionField"))
                    dt.Columns.Remove("DescriptionField");
            }

            var element = new ProfilerElement(elementType, dt) { Name = typeName };
            return element;
        }

        /// <summary>
        /// The keys are the exact element names, including spaces and case; any other name maps to
        /// None.
        /// </summary>
        private static ProfilerElementType ParseElementType(string name)
        {
            switch(name)
            {
                case "Profile":
                    return ProfilerElementType.Profile;
                case "Diagram":
                    return ProfilerElementType.Diagram;
                case "ExecutionPlan":
                    return ProfilerElementType.ExecutionPlan;
                case "Plan Tree":
                    return ProfilerElementType.PlanTree;
                case "Properties":
                    return ProfilerElementType.Properties;
                case "Status":
                    return ProfilerElementType.Status;
                case "TableIO":
                    return ProfilerElementType.TableIO;
                case "Top Operations":
                    return ProfilerElementType.TopOperations;
                case "Plan XML":
                    return ProfilerElementType.PlanXml;
                default:
                    return ProfilerElementType.None;
            }
        }

        private static DateTime ParseProfilerResultDateTime(string text)
        {
            return DateTime.ParseExact(text, "u", CultureInfo.InvariantCulture);
        }

        #endregion

        /// <summary>Represents the name of the profiler history tag.</summary>
        protected const string ProfilerHistoryTag = "ProfilerHistory";
        /// <summary>Represents the name of the profiler result tag.</summary>
        protected const string ProfilerResultTag = "ProfilerResult";
        /// <summary>Represents the name of the profiler result date attribute.</summary>
        protected const string ProfilerResultDateAttr = "Date";
        /// <summary>Represents the name of the profiler result duration attribute.</summary>
        protected const string ProfilerResultDurationAttr = "Duration";
        /// <summary>Represents the name of the profiler result display name attribute.</summary>
        protected const string ProfilerResultDisplayNameAttr = "DisplayName";
        /// <summary>Represents the name of the profiler result SQL tag.</summary>
        protected const string ProfilerResultSqlTag = "SQL";
        /// <summary>Represents the name of the profiler elements node name.</summary>
        protected const string ProfileElementsTag = "Elements";
        /// <summary>Represents the name of the profiler element node name.</summary>
        protected const string ProfileElementTag = "Element";
        /// <summary>Represents the name of the profiler element row tag.</summary>
        protected const string ProfileElementRowTag = "ElementRow";
        /// <summary>Represents the name of the profiler element name attribute.</summary>
        protected const string ProfileElementNameAttr = "Name";
        /// <summary>Represents the name of the profiler element type attribute.</summary>
        protected const string ProfileElementTypeAttr = "Type";
        /// <summary>Represents the name of the profiler result properties row tag.</summary>
        protected const string ProfilePropertiesRowTag = "PropertiesRow";

        /// <summary>A dictionary collection of column types.</summary>
        protected Dictionary<string, Type> columnTypesByName;
    }
}
