/*
 * Shows one TreeNodeModel as a DevExpress tree list node and keeps the node in step with that
 * model. The constructor subscribes to the model's PropertyChanged, and each change updates only
 * the matching part of the node: caption, expansion, selection, check box, image or child nodes.
 * Refresh applies the whole model state at once. It is called on every child that AppendClassNode
 * builds, so a subtree fills from the top down. Child nodes mirror the model's Classes collection:
 * RefreshClasses rebuilds them in full, then its CollectionChanged events patch them.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using DevExpress.XtraTreeList.Nodes;

using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using Devart.Shell;
using Devart.Shell.Controls;

using DevExpress.XtraTreeList;

namespace TestExplorer
{
	internal class TestTreeNode : CustomTreeListNode
	{
		/// <summary>
		/// Image indexes are looked up once in the static constructor and shared by all nodes.
		/// </summary>
		private readonly static int classesImageIndex;
		private readonly static int classesImageIndexInvalidVersion;
		private readonly static int functionsImageIndex;

		// -----------------------------------------------------------------------
		static TestTreeNode()
		{
			IImageRepository repository = ServiceManager.Images;

			classesImageIndex = repository.GetImageIndex(1206);
			classesImageIndexInvalidVersion = repository.GetImageIndex(1206, 57);
			functionsImageIndex = repository.GetImageIndex(4407);
		}

		// -----------------------------------------------------------------------
		public TestTreeNode(int nodeId, TreeListNodes treeListNodes, TreeNodeModel treeNodeModel)
			: base(nodeId, treeListNodes)
		{
			Model = treeNodeModel;
			Model.PropertyChanged += OnModelPropertyChanged;
		}

		public void Refresh()
		{
			SetImages();

			if (Model.Classes != null)
			{
				RefreshClasses();
			}
			else
			{
				// With no Classes yet, the expand button shows only on a database node that is not
				// expanded.
				HasChildren = !Model.IsExpanded && Model.IsDatabase;
			}

			Expanded = Model.IsExpanded;
			Selected = Model.IsSelected;
			SetCheckState();
		}

		public TreeNodeModel Model { get; set; }

		public bool IsDatabaseRootNode => Model.IsDatabase;

		public bool IsDatabaseNode => IsDatabaseRootNode;

		public TreeNodeModel GetNodeModel() => Model;

		public int TestsCount => Model.TestsCount;

		public int CheckedCount => Model.CheckedCount;

		private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(Model.Classes):
					RefreshClasses();
					break;
				case nameof(Model.Name):
					SetValue(TreeList.Columns[0], Model.Name);
					break;
				case nameof(Model.IsExpanded):
					Expanded = Model.IsExpanded;
					break;
				case nameof(Model.IsSelected):
					Selected = Model.IsSelected;
					break;
				case nameof(Model.IsChecked):
				case nameof(Model.HasChecked):
					SetCheckState();
					break;
				case nameof(Model.TestsCount):
				case nameof(Model.CheckedCount):
					// The counts are read through TestsCount and CheckedCount, so repainting the
					// node is enough.
					TreeList.RefreshNode(this);
					break;
				case nameof(Model.IsVersionCompatible):
					SetImages();
					break;
			}
		}

		/// <summary>
		/// The cast requires the tree list to create TestTreeNode nodes, and the model is passed as
		/// the new node's tag.
		/// </summary>
		private void AppendClassNode(TreeNodeModel model)
		{
			((TestTreeNode)TreeList.AppendNode(new object[] { model.Name }, this, model)).Refresh();
		}

		private void RefreshClasses()
		{
			Nodes.Clear();

			foreach (TreeNodeModel classModel in Model.Classes)
			{
				AppendClassNode(classModel);
			}

			// Runs on every refresh; detaching first keeps a single handler on the same collection.
			Model.Classes.CollectionChanged -= OnClassesChanged;
			Model.Classes.CollectionChanged += OnClassesChanged;
		}

		private void SetCheckState()
		{
			// Some children checked while the node itself is not gives the indeterminate box.
			// Otherwise IsChecked alone decides, so HasChecked true with IsChecked true shows
			// checked.
			if (Model.HasChecked && !Model.IsChecked)
			{
				CheckState = CheckState.Indeterminate;
			}
			else
			{
				Checked = Model.IsChecked;
			}
		}

		private void SetImages()
		{
			ImageIndex = SelectImageIndex = IsDatabaseRootNode ?
				Model.IsVersionCompatible ? classesImageIndex : classesImageIndexInvalidVersion
				: functionsImageIndex;
		}

		private void OnClassesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Remove:
					// Removing by index requires the child nodes to stay in the same order as
					// Model.Classes. Actions other than Remove and Add leave the nodes unchanged.
					Nodes.RemoveAt(e.OldStartingIndex);
					break;
				case NotifyCollectionChangedAction.Add:
					AppendClassNode((TreeNodeModel)e.NewItems[0]);
					break;
			}
		}
	}
}
