/*
 * Hosts a checkbox tree of database objects and keeps a dictionary of what is checked, keyed by
 * collection item type; a key with an empty list stands for the whole collection. Check changes in
 * the tree flow through hcObjects_NodeStateChanged into the Update*InDictionary helpers, which add
 * or remove entries, and SelectedObjectsChanged is then raised. CheckNodes runs the other way: it
 * turns a saved map of types to names back into checked nodes by creating objects and expanding
 * their paths. Batch work is wrapped in the Lock and Unlock events and the wait indicator, and
 * BeginUpdate and EndUpdate nest through a counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor;
using Devart.Shell;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.UI.Tree;
using Devart.Shell.Controls;
using Devart.Shell.Integration;
using Devart.SytaTor.UI.Hierarchy;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.SchemaTools
{
	/// <summary>
	/// InitializeTree must be called before CheckNodes, which casts the stored hierarchy to
	/// IDataConnectionHierarchy.
	/// </summary>
	public class ObjectSelectHierarchyControl : ScalableControl
	{
		private IContainer components;
		private ToolTip toolTip;
		private Panel pnSelect;
		private HierarchyControl hcObjects;
		private IHierarchy hierarchy;

		/// <summary>
		/// Maps a collection item type to the names of individually checked objects in that
		/// collection. An empty list means the whole collection is selected, and an absent key
		/// means nothing of that type is selected.
		/// </summary>
		private readonly Dictionary<string, List<string>> checkedObjects = new Dictionary<string, List<string>>();

		/// <summary>
		/// Nesting depth of BeginUpdate calls; only the outermost Begin/End pair starts and stops
		/// the wait indicator and the tree's update mode.
		/// </summary>
		private int sw_lock = 0;
		private string databaseName;
		private event EventHandler selectedObjectsChanged;
		private EventHandler lockControl;
		private EventHandler unlockControl;
		private Func<IDbObject, string> getObjectNameFunc;
		/// <summary>
		/// Used by GetItemType when GetObjectNameFunc is not set, so stored names come back quoted.
		/// </summary>
		private readonly Devart.Shell.Common.OptionGroup.SimpleOptionGroup nameOptions = new SimpleOptionGroup(
			new KeyValuePair<string, object>[] { new KeyValuePair<string, object>("QuoteObjectNames", true) }
		);
		#region Constructors

		public ObjectSelectHierarchyControl()
		{
			InitializeComponent();
			// Adding the tooltip to the container lets Dispose release it together with the other
			// components.
			components.Add(toolTip);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Properties
		public bool HasNodes
		{
			get { return hcObjects.Nodes.Count > 0; }
		}

		/// <summary>
		/// Sorts every list in place, then returns the live dictionary, so the caller sees ordered
		/// names and any change the caller makes alters the control's state.
		/// </summary>
		public IDictionary<string, List<string>> SelectedObjects
		{
			get
			{
				foreach (var item in checkedObjects.Keys)
				{
					checkedObjects[item].Sort();
				}
				return checkedObjects;
			}
		}

		public bool HasSelectedObjects
		{
			get
			{
				return checkedObjects.Count > 0;
			}
		}

		public string DatabaseName
		{
			get
			{
				return databaseName;
			}
			set
			{
				databaseName = value;
			}
		}

		/// <summary>
		/// Walks the nodes through NextNode, looking only at parentless collection nodes, and
		/// returns false at the first one that is not fully checked; an empty tree counts as all
		/// selected.
		/// </summary>
		public bool AllObjectsSelected
		{
			get
			{
				bool result = true;
				Crownwood.DotNetMagic.Controls.Node node = hcObjects.GetFirstNode();
				if (node == null)
					return result;
				do
				{
					INode hierarchyNode = (INode)node.Tag;
					if ((hierarchyNode != null) &&
						(node.Parent == null) &&
						(hierarchyNode.NodeObject is IDbObjectCollection) &&
						(node.CheckState != Crownwood.DotNetMagic.Controls.CheckState.Checked)
						)
					{
						result = false;
						break;
					}
					node = node.NextNode;
				} while (node != null);
				return result;
			}
		}

		/// <summary>
		/// When set, this supplies the name stored for a checked object; otherwise GetItemType uses
		/// the quoted name with its schema.
		/// </summary>
		public Func<IDbObject, string> GetObjectNameFunc
		{
			get { return getObjectNameFunc; }
			set { getObjectNameFunc = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Passing null makes the whole tree the target; unlike UncheckAllNodes, this method does
		/// not change the dictionary directly.
		/// </summary>
		public void CheckAllNodes()
		{
			OnLock();
			try
			{
				hcObjects.SetNodeChecked(null, System.Windows.Forms.CheckState.Checked);
			}
			finally
			{
				OnUnlock();
			}
		}

		/// <summary>
		/// Clears the tree's checks and then the dictionary, and raises SelectedObjectsChanged
		/// once.
		/// </summary>
		public void UncheckAllNodes()
		{
			ServiceManager.Wait.Start();
			try
			{
				hcObjects.SetTreeNodesChecked(null, System.Windows.Forms.CheckState.Unchecked);
				checkedObjects.Clear();
				OnSelectedObjectsChanged(EventArgs.Empty);
			}
			finally
			{
				ServiceManager.Wait.Stop();
			}
		}

		/// <summary>
		/// Calls must be paired with EndUpdate. For example, Begin, Begin, End, End starts the wait
		/// indicator once and stops it at the last End.
		/// </summary>
		public void BeginUpdate()
		{
			if (sw_lock == 0)
			{
				ServiceManager.Wait.Start();
				hcObjects.BeginUpdate();
			}
			sw_lock++;
		}

		public void EndUpdate()
		{
			// The counter is tested before it is decremented, so a value of 1 marks the outermost
			// call.
			if (sw_lock == 1)
			{
				hcObjects.EndUpdate();
				ServiceManager.Wait.Stop();
			}
			sw_lock--;
		}

		public virtual void Clear()
		{
			hcObjects.ClearHierarchies();
			ClearObjects();
		}

		public void ClearObjects()
		{
			checkedObjects.Clear();
			OnSelectedObjectsChanged(EventArgs.Empty);
		}

		/// <summary>
		/// A non-null hierarchy first clears the old hierarchies and the selection; a null one is
		/// stored and added without clearing.
		/// </summary>
		public virtual void InitializeTree(IHierarchy hierarchy)
		{
			if (hierarchy != null)
				Clear();

			this.hierarchy = hierarchy;
			hcObjects.AddHierarchy(hierarchy);
		}

		/// <summary>
		/// Rebuilds the selection from a map of item type to object names. An empty list checks the
		/// node of the whole collection; otherwise the node of each named object is found by its
		/// path and checked.
		/// </summary>
		public void CheckNodes(IDictionary<string, IList<string>> selectedItems)
		{
			ClearObjects();
			ServiceManager.Wait.Start();
			OnLock();
			try
			{
				// The provider's container supplies the name converter and object manager used
				// below.
				IDataConnectionSupport connectionSupport = ((IDataConnectionHierarchy)hierarchy).ConnectionSupport;
				IIocContainer container = ServiceManager.GetContainer(connectionSupport.Provider);

				ISchemaObjectNameConverter nameConverter =
					container.Resolve<ISchemaObjectNameConverter>();
				IDbObjectManager manager = container.Resolve<IDbObjectCache>().GetManager(connectionSupport);
				// The database name is normalized without quotes so it can be used as the prefix
				// of the object names built below.
				string schema = nameConverter.Validate(
						DatabaseName,
						ValidateOptions.Unquoted | ValidateOptions.NotAddQuoteIfNoSymbols);

				foreach (string type in selectedItems.Keys)
				{
					// An empty list means every object of this type. An object of the type is
					// created under a generic name only so that the path of its parent collection
					// can be found.
					if (selectedItems[type].Count == 0)
					{
						// The generic name has two extra parts when the server supports SchemaType
						// and one otherwise; for schema S and type T this gives S.A.B or S.AT.
						string name = connectionSupport.ServerInformation.IsPropertySupported("SchemaType")
						              	? schema + ".A.B" // the object has three parts with SchemaType
						              	: schema + ".A" + type; // the object does not have SchemaType property

						IDbObject allObject = manager.CreateObjectByType(name, false, false, false, type);
						if (allObject != null)
						{
							string path = allObject.GetPath(SchemaType.Database);
							if (path != null && path.Length > 0)
							{
								// Path segments are separated by \x0001. Cutting at the last
								// separator drops the object's own segment and leaves the
								// collection path, e.g. Db\x0001Tables\x0001A becomes
								// Db\x0001Tables.
								int lastSlash = path.LastIndexOf('\x0001');
								if (lastSlash >= 0)
									path = path.Remove(lastSlash);
								INode allNode = hierarchy.ExpandPath(path, false, true, true);
								if (allNode != null)
									hcObjects.SetNodeChecked(allNode, System.Windows.Forms.CheckState.Checked);
							}
						}
					}
					else
					{
						foreach (string objectName in selectedItems[type])
						{
							// Each name is normalized like the schema and qualified with it before
							// the object is created; names that yield no object are skipped.
							string name = schema + "." +
							              nameConverter.Validate(
							              	objectName,
							              	ValidateOptions.Unquoted | ValidateOptions.NotAddQuoteIfNoSymbols);
							IDbObject dbObject = manager.CreateObjectByType(name, false, false, false, type);
							if (dbObject == null)
								continue;
							INode selectedNode = hierarchy.ExpandPath(dbObject.GetPath(SchemaType.Database), false, true, true);
							if (selectedNode != null)
								hcObjects.SetNodeChecked(selectedNode, System.Windows.Forms.CheckState.Checked);
						}
					}
				}
			}
			finally
			{
				// Unlock and the wait indicator are released in reverse order even if resolving or
				// expanding throws.
				OnUnlock();
				ServiceManager.Wait.Stop();
			}
		}

		/// <summary>
		/// With wait set, pumps the message loop until the hierarchy stops refreshing; otherwise
		/// asks a running refresh to stop. The cursor is restored in both cases.
		/// </summary>
		public void StopRefresh(bool wait)
		{
			if (hierarchy==null)
				return;
			Cursor = Cursors.WaitCursor;
			try
			{
				if (wait)
				{
					while (hierarchy.IsRefreshing)
						Application.DoEvents();
				}
				else if (hierarchy.IsRefreshing)
				{
					hierarchy.StopRefresh();
				}
			}
			finally
			{
				Cursor = Cursors.Arrow;
			}
		}

		public void SelectFirstNode()
		{
			Crownwood.DotNetMagic.Controls.Node node = hcObjects.GetFirstNode();
			if (node != null)
			{
				hcObjects.SelectNode(node);
				hcObjects.SetTopNode(node);
			}
		}
		#endregion

		#region Implementation

		/// <summary>
		/// For an object node under a collection, a check records its name under the parent's item
		/// type. If the parent is an extended collection with a sub-collection whose item type
		/// equals that name, the sub-collection is updated instead. With check false, only that
		/// sub-collection case has an effect; UpdateNodesInDictionary removes single names.
		/// </summary>
		protected void UpdateNodeInDictionary(INode node, bool check)
		{
			if (node.ParentNode != null && !(node.NodeObject is IDbObjectCollection))
			{
				IDbObjectCollection collection = node.ParentNode.NodeObject as IDbObjectCollection;
				string collectionItemType = null;
				if (collection != null)
					collectionItemType = collection.ItemType;
				DbObjectExtendedCollection extendedCollection = collection as DbObjectExtendedCollection;
				// For an object this is its name from GetItemType, which is compared below against
				// the item types of the sub-collections.
				string nodeItemType = GetItemType(node.NodeObject);
				bool containsNode = false;
				if (extendedCollection != null)
				{
					if (extendedCollection.SubCollections != null)
					{
						foreach (IDbObjectCollection subCollection in extendedCollection.SubCollections)
						{
							if (subCollection.ItemType == nodeItemType)
							{
								containsNode = true;
								UpdateCollectionInDictionary(subCollection, check);
								break;
							}
						}
					}
				}
				if (check)
				{
					if (!checkedObjects.ContainsKey(collectionItemType))
						checkedObjects.Add(collectionItemType, new List<string>());
					if (!containsNode)
					{
						List<string> items = checkedObjects[collectionItemType];
						if (items.IndexOf(nodeItemType) == -1)
						{
							items.Add(nodeItemType);
						}
					}
				}
			}
			else
			{
				// A root node or a collection node sets the state of the whole collection,
				// replacing any names stored per object.
				IDbObjectCollection nodeCollection = node.NodeObject as IDbObjectCollection;
				UpdateCollectionInDictionary(nodeCollection, check);
			}
		}

		/// <summary>
		/// Returns the first parentless collection node whose item type matches, or null.
		/// </summary>
		private Crownwood.DotNetMagic.Controls.Node GetRootObjectNode(string itemType)
		{
			Crownwood.DotNetMagic.Controls.Node node = hcObjects.GetFirstNode();
			if (node == null)
				return null;
			do
			{
				INode manNode = (INode)node.Tag;
				if ((manNode != null) &&
					(node.Parent == null) &&
					(manNode.NodeObject is IDbObjectCollection)
					)
				{
					string nodeItemType = ((IDbObjectCollection)manNode.NodeObject).ItemType;
					if (nodeItemType == itemType)
					{
						return node;
					}
				}
				node = node.NextNode;
			} while (node != null);
			return null;
		}

		/// <summary>
		/// Unchecking removes the type's key. Checking sets the key to an empty list, which
		/// replaces individual names and means the whole collection. The method recurses into the
		/// sub-collections of an extended collection, so nested types follow their parent.
		/// </summary>
		private void UpdateCollectionInDictionary(IDbObjectCollection c, bool check)
		{
			string itemType = c.ItemType;
			if (!check)
			{
				if (checkedObjects.ContainsKey(itemType)
				    && checkedObjects[itemType].Count >= 0)
				{
					checkedObjects.Remove(itemType);
				}
			}
			else
			{
				if (!checkedObjects.ContainsKey(itemType))
					checkedObjects.Add(itemType, new List<string>());
				else
					checkedObjects[itemType].Clear();
			}
			DbObjectExtendedCollection extendedCollection = c as DbObjectExtendedCollection;
			if (extendedCollection != null)
			{
				if (extendedCollection.SubCollections != null)
				{
					foreach (IDbObjectCollection item in extendedCollection.SubCollections)
					{
						UpdateCollectionInDictionary(item, check);
					}
				}
			}
		}

		/// <summary>
		/// Clears the stored names of the first root collection that is fully checked and has a
		/// key, so that key again means the whole collection.
		/// </summary>
		private void UpdateStatusInCollection()
		{
			Crownwood.DotNetMagic.Controls.Node databaseNode = hcObjects.GetFirstNode();
			if (databaseNode == null)
				return;
			do
			{
				INode node = (INode)databaseNode.Tag;
				if ((node != null) &&
					(databaseNode.Parent == null) &&
					(node.NodeObject is IDbObjectCollection)
					)
				{
					string itemType = ((IDbObjectCollection)node.NodeObject).ItemType;
					if (databaseNode.CheckState == Crownwood.DotNetMagic.Controls.CheckState.Checked &&
						checkedObjects.ContainsKey(itemType))
					{
						checkedObjects[itemType].Clear();
						break;
					}
				}
				databaseNode = databaseNode.NextNode;
			} while (databaseNode != null);
		}

		/// <summary>
		/// Handles unchecking excludeNode. Either it removes the matching sub-collection type, or
		/// it removes the node's name from the parent's list and re-adds the nodes in nodes (the
		/// event's CheckedNode) that share the parent's item type. For example, Tables [T1, T2]
		/// with T1 unchecked becomes [T2].
		/// </summary>
		private void UpdateNodesInDictionary(IList<INode> nodes, INode excludeNode)
		{
			IDbObjectCollection collection = excludeNode.ParentNode.NodeObject as IDbObjectCollection;
			string collectionItemType = null;
			if (collection != null)
				collectionItemType = collection.ItemType;
			DbObjectExtendedCollection extendedCollection = collection as DbObjectExtendedCollection;
			string excludeNodeItemType = GetItemType(excludeNode.NodeObject);
			bool containsNode = false;
			if (extendedCollection != null)
			{
				if (extendedCollection.SubCollections != null)
				{
					foreach (IDbObjectCollection subCollection in extendedCollection.SubCollections)
					{
						if (subCollection.ItemType == excludeNodeItemType)
						{
							containsNode = true;
							UpdateCollectionInDictionary(subCollection, false);
							break;
						}
					}
				}
			}
			if (!containsNode)
			{
				if (checkedObjects.ContainsKey(collectionItemType))
					checkedObjects[collectionItemType].Remove(excludeNodeItemType);
				// The type test keeps only nodes whose parent collection has the same item type as
				// the unchecked node's parent, so only those nodes are re-added.
				foreach (INode node in nodes)
				{
					if (node.ParentNode != null)
					{

						IDbObjectCollection subCollection = node.ParentNode.NodeObject as IDbObjectCollection;
						string subCollectionItemType = null;
						if (subCollection != null)
							subCollectionItemType = subCollection.ItemType;
						if (subCollectionItemType == collectionItemType)
							UpdateNodeInDictionary(node, true);
					}
				}
			}
			// Unchecking the last checked table leaves an empty list, which would mean all tables,
			// so the key is dropped.
			if (checkedObjects.ContainsKey(collectionItemType))
			{
				if (checkedObjects[collectionItemType].Count == 0)
				{
					checkedObjects.Remove(collectionItemType);
				}
			}
		}

		/// <summary>
		/// Returns the item type for a collection. For an object it returns the name from
		/// GetObjectNameFunc, or the quoted name with its schema if that is unset. The dictionary
		/// stores this string, and hcObjects_AfterExpand matches it against node text.
		/// </summary>
		private string GetItemType(object nodeObject)
		{
			DbObjectCollection collection = nodeObject as DbObjectCollection;
			if (collection != null)
				return collection.ItemType;
			DbObject dbObject = nodeObject as DbObject;
			if (GetObjectNameFunc == null)
				return dbObject.GetNameWithSchema(nameOptions);
			return GetObjectNameFunc(dbObject);
		}

		protected void OnSelectedObjectsChanged(EventArgs e)
		{
			if (selectedObjectsChanged != null)
				selectedObjectsChanged(this, e);
		}

		/// <summary>
		/// A DbObject uses its schema path. Any other node joins display texts from the root down
		/// with \x0001; for example, T1 under Tables under Db gives Db\x0001Tables\x0001T1. The
		/// node at that path is then expanded.
		/// </summary>
		private INode SelectNode(INode node, bool check)
		{
			string objectPath = string.Empty;
			if (node.NodeObject is DbObject)
			{
				objectPath = SelectNode((DbObject)node.NodeObject);
			}
			else
			{
				objectPath = node.DisplayText;
				INode curNode = node.ParentNode;
				while (curNode != null)
				{
					objectPath = !string.IsNullOrEmpty(objectPath)
									 ? string.Format(CultureInfo.CurrentCulture, "{0}{1}{2}", curNode.DisplayText, '\x0001', objectPath)
									 : curNode.DisplayText;
					curNode = curNode.ParentNode;
				}
			}
			return ExpandNode(objectPath, check);
		}

		private INode SelectDependNode(DbObject dbObject, bool check)
		{
			return ExpandNode(SelectNode(dbObject), check);
		}


		/// <summary>
		/// Pumps pending messages first and expands only for HierarchyBase hierarchies. Errors are
		/// reported through ServiceManager and return null instead of propagating.
		/// </summary>
		private INode ExpandNode(string objectPath, bool check)
		{
			Application.DoEvents();
			try
			{
				if (hierarchy is HierarchyBase)
					return ((HierarchyBase)hierarchy).ExpandPath(objectPath, check, true, true);
				return null;
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
				return null;
			}
		}

		/// <summary>
		/// When the Dependencies feature is available, a dependency resolves to the object it
		/// references. Triggers use their alternative path for the hierarchy's schema type. Without
		/// a connection hierarchy the path is empty.
		/// </summary>
		private string SelectNode(DbObject dbObject)
		{
			if ( ServiceManager.Features.IsAvailable("Dependencies") )
			{
				DbDependency dependency = dbObject as DbDependency;
				if (dependency != null)
					dbObject = dependency.ReferencedObject;
			}
			IDataConnectionHierarchy connectionHierarchy = hierarchy as IDataConnectionHierarchy;
			if (connectionHierarchy != null)
			{
				SchemaType hierarchySchemaType = connectionHierarchy.SchemaType;
				DbTrigger trigger = dbObject as DbTrigger;
				if (trigger != null)
					return trigger.GetAlternativePath(hierarchySchemaType);
				return dbObject.GetPath(hierarchySchemaType);
			}
			return string.Empty;
		}

		private void OnLock()
		{
			if (lockControl != null)
				lockControl(this, EventArgs.Empty);
		}

		private void OnUnlock()
		{
			if (unlockControl != null)
				unlockControl(this, EventArgs.Empty);
		}
		#endregion

		public event EventHandler SelectedObjectsChanged
		{
			add { selectedObjectsChanged += value; }
			remove { selectedObjectsChanged -= value; }
		}

		#region Windows Form Designer generated code

		// Устанавливает признак блокировки рабочего пространства от пользователя
		public event EventHandler Lock
		{
			add { lockControl += value; }
			remove { lockControl -= value; }
		}
		public event EventHandler Unlock
		{
			add { unlockControl += value; }
			remove { unlockControl -= value; }
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip();
			this.hcObjects = new HierarchyControl();
			this.pnSelect = new System.Windows.Forms.Panel();
			this.pnSelect.SuspendLayout();
			this.SuspendLayout();

			// 
			// pnSelect
			// 
			this.pnSelect.Controls.Add(hcObjects);

			this.pnSelect.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnSelect.Location = new System.Drawing.Point(0, 32);
			this.pnSelect.Name = "pnSelect";
			this.pnSelect.Size = new System.Drawing.Size(488, 344);

			// 
			// hcObjects
			// 
			this.hcObjects.AllowPopupMenu = false;
			this.hcObjects.NodeCheckMode = NodeCheckMode.IgnoreUncheckableNodes;
			this.hcObjects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.hcObjects.LabelEdit = false;
			this.hcObjects.Location = new System.Drawing.Point(0, 0);
			this.hcObjects.MultipleSelect = false;
			this.hcObjects.Name = "hcObjects";
			this.hcObjects.Size = new System.Drawing.Size(222, 251);
			this.hcObjects.ReadOnly = true;
			this.hcObjects.TabIndex = 0;
			this.hcObjects.NodeStateChanged += new EventHandler<NodeStateChangeEventArgs>(hcObjects_NodeStateChanged);
			this.hcObjects.AfterExpand += new Crownwood.DotNetMagic.Controls.NodeEventHandler(hcObjects_AfterExpand);
			this.hcObjects.Lock += new EventHandler(hcObjects_Lock);
			this.hcObjects.Unlock += new EventHandler<UnlockEventArgs>(hcObjects_Unlock);
			this.hcObjects.HierarchyError += hcObjects_HierarchyError;
			// 
			// ObjectSelectHierarchyControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnSelect);
			this.Name = "ObjectSelectHierarchyControl";
			this.Size = new System.Drawing.Size(488, 344);
			this.pnSelect.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// A child node left unchecked goes to UpdateNodesInDictionary. A checked child, or a root
		/// that is not indeterminate, goes to UpdateNodeInDictionary. When there is no node, every
		/// node in CheckedNode is recorded as checked. An indeterminate root is ignored.
		/// </summary>
		void hcObjects_NodeStateChanged(object sender, NodeStateChangeEventArgs e)
		{
			OnLock();
			if (e.CheckState != CheckState.Checked && e.Node != null && e.Node.ParentNode != null)
			{
				// Update items in dictionary
				UpdateNodesInDictionary(e.CheckedNode, e.Node);
			} else if (e.Node != null)
			{
				if ((e.Node.ParentNode != null) || (e.CheckState != CheckState.Indeterminate))
				{
					UpdateNodeInDictionary(e.Node, e.CheckState == CheckState.Checked);
				}
			}
			else
			{
				foreach (INode node in e.CheckedNode)
				{
					UpdateNodeInDictionary(node, true);
				}
			}

			if ((e.CheckState == CheckState.Checked) && (e.Node != null) &&
				(e.Node.ParentNode != null))
			{
				// Если проставили чекбокс опять, убираем ранее выбранные можекты
				UpdateStatusInCollection();
			}
			OnSelectedObjectsChanged(EventArgs.Empty);
			OnUnlock();
		}

		#endregion

		/// <summary>
		/// When an expanded collection has stored names, re-checks the children whose text equals a
		/// stored name, or compares equal through the provider's name converter with Unicode alias
		/// conversion.
		/// </summary>
		void hcObjects_AfterExpand(Crownwood.DotNetMagic.Controls.TreeControl sender, Crownwood.DotNetMagic.Controls.NodeEventArgs e)
		{
			INode node = e.Node.Tag as INode;
			if (node == null)
				return;
			IDbObjectCollection nodeCollection = node.NodeObject as IDbObjectCollection;
			if (nodeCollection == null)
				return;
			string itemType = nodeCollection.ItemType;
			if (!checkedObjects.ContainsKey(itemType))
				return;
			IDataConnectionHierarchy connectionObjects = hierarchy as IDataConnectionHierarchy;
			ISchemaObjectNameConverter nameConverter = null;
			if (connectionObjects != null)
				nameConverter = ServiceManager.GetContainer(connectionObjects.ConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
			// Iterates over a copy so the dictionary can change while the loop runs without
			// disturbing the enumeration.
			List<string> checkedItems = new List<string>(checkedObjects[itemType]);
			foreach (string checkedText in checkedItems)
			{
				foreach (Crownwood.DotNetMagic.Controls.Node item in e.Node.Nodes)
				{
					if ((item.Text == checkedText) ||
						((connectionObjects != null) && (nameConverter.Compare(item.Text,checkedText, ValidateOptions.ConvertUnicodeAlias) == 0))
						)
					{
						item.CheckState = Crownwood.DotNetMagic.Controls.CheckState.Checked;
						break;
					}
				}
			}
		}

		void hcObjects_Lock(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
		}

		/// <summary>
		/// If nothing is selected once the tree unlocks, the first node is selected; then the
		/// cursor is restored.
		/// </summary>
		void hcObjects_Unlock(object sender, UnlockEventArgs e)
		{
			if (hcObjects.SelectedNodes.Count == 0 && hcObjects.GetFirstNode() != null)
				hcObjects.SelectNode((INode)hcObjects.GetFirstNode().Tag, true);
			Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Shows the error with Yes, No and Ignore All buttons. Result 0 retries, 2 ignores further
		/// errors, and No or any other result aborts.
		/// </summary>
		void hcObjects_HierarchyError(object sender, HierarchyAsyncErrorEventArgs e)
		{
			switch (ServiceManager.Messages.ShowMessage(this,
												   string.Format(CultureInfo.CurrentCulture, ProviderSR.HierarchyAsyncError, e.Exception.Message),
												   ServiceManager.Messages.DefaultCaption,
												   new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.IgnoreAllErrors },
												   0,
												   1,
												   MessageIcon.Error))
						{
			case 0:
				e.ErrorAction = HierarchyErrorAction.Retry;
				break;
			case 2:
				e.ErrorAction = HierarchyErrorAction.Ignore;
				break;
			default:
				e.ErrorAction = HierarchyErrorAction.Abort;
				break;
						}
		}
	}
}
