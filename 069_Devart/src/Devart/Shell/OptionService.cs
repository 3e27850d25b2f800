/*
 * Discovers option groups and option pages through MEF exports and keeps each group's values under
 * a per-user registry key named after the group. It also builds a tree of categories and pages for
 * the options dialog. LoadPagesTree reads category attributes from the page types, places each
 * category under its parent (or the root), and retries categories whose parent had not been
 * created yet; pages are then attached to their category or to the root. The tree can be pruned
 * and written to a cache stream, then read back with LoadFromCache. The IUserSettings methods
 * export, import or reset one group, and import and reset write the group back to the registry and
 * raise the change notification.
 */
namespace Devart.Shell
{
	using System;
	using System.ComponentModel.Composition;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml;

	using Devart.Shell.Common;

	using Microsoft.Win32;

	/// <summary>
	/// Implementation of the <see cref="IOptionService"/> interface.
	/// </summary>
	[Shared(Shell.MefVisibilityConstraint)]
	[Export(typeof(IOptionService))]
	internal class OptionService : OptionServiceBase, ICacheable, IUserSettings
	{
		/// <summary>
		/// XML element names ImportSettings looks for: the contents of "General" are loaded into
		/// the group, while a "Specific" element is skipped.
		/// </summary>
		private const string GeneralValues = "General";
		private const string SpecificValues = "Specific";

		/// <summary>
		/// Root of the page tree: a placeholder node with an empty id and position -1, created by
		/// LoadPagesTree or replaced by LoadFromCache.
		/// </summary>
		private OptionTreeNode rootNode;
		/// <summary>
		/// Set on the first build so that later LoadPagesTree calls return early.
		/// </summary>
		private bool pagesLoaded;

		/// <summary>
		/// Registers each exported IOptionGroup under its "Name" metadata, together with its type
		/// and container id.
		/// </summary>
		protected override void LoadGroups()
		{
			foreach (IExportDefinition exportDefinition in ServiceManager.GetService<IMefService>().GetExports<IOptionGroup>())
			{
				string name = exportDefinition.GetProperty<string>("Name");
				this.RegisterOptionGroup(name, exportDefinition.Type, exportDefinition.ContainerId);
			}
		}

		/// <summary>
		/// Runs the base load, then reads the group from HKCU under "&lt;registry
		/// root&gt;Options\&lt;group name&gt;". A missing key leaves the values from the base load
		/// in place. Errors while opening or reading the key are only traced, so one bad group does
		/// not stop the others; any other failure goes to HandleException.
		/// </summary>
		protected override void LoadGroup(OptionGroupHolder holder)
		{
			if (holder.OptionGroup == null)
				return;

			try
			{
				base.LoadGroup(holder);

				RegistryKey key = null;
				try
				{
					key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Options\\" + holder.Name);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}

				// OpenSubKey returns null when the key does not exist, so a group that was never
				// saved is not read here.
				if (key != null)
				{
					try
					{
						holder.OptionGroup.Load(key);
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}

					key.Close();
				}
			}
			catch (Exception e)
			{
				ServiceManager.HandleException(this, e);
			}
		}

		/// <summary>
		/// Deletes every existing value of the group's key before writing, so values the group no
		/// longer saves do not linger; it then creates the key if needed and passes it to the
		/// group's Save.
		/// </summary>
		protected override void SaveGroup(OptionGroupHolder holder)
		{
			if (holder.OptionGroup == null)
				return;

			try
			{
				string key = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Options\\" + holder.Name;

				RegistryKey file = Registry.CurrentUser.OpenSubKey(key, true);

				if (file != null)
				{
					string[] names = file.GetValueNames();

					if (names != null)
					{
						foreach (string s in names)
						{
							try
							{
								// The false argument stops DeleteValue from throwing for a missing
								// value; any other failure is ignored for that one value.
								file.DeleteValue(s, false);
							}
							catch
							{
							}
						}
					}

					file.Close();
				}

				// CreateSubKey opens the key for writing if it exists or creates it otherwise, so
				// the first save of a group also works.
				file = Registry.CurrentUser.CreateSubKey(key);

				if (file != null)
				{
					try
					{
						holder.OptionGroup.Save(file);
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}

					file.Close();
				}
			}
			catch (Exception e)
			{
				ServiceManager.HandleException(this, e);
			}
		}

		#region LoadPagesTree

		private void LoadPagesTree()
		{
			if (rootNode == null)
				rootNode = new OptionTreeNode(Guid.Empty, null, null, string.Empty, -1);

			// Options are loaded, return.
			if (this.pagesLoaded)
				return;

			this.pagesLoaded = true;

			var unresolved = new System.Collections.Generic.Dictionary<string, Tuple<Guid, OptionPageCategoryAttribute>>();
			var categories = new System.Collections.Generic.Dictionary<string, OptionTreeNode>();

			var exports = ServiceManager.GetService<IMefService>().GetExports<IOptionPage>();

			// Create tree nodes hierarhies assuming categories have been defined in attributes
			foreach (var export in exports)
			{
				// Each category attribute on a page type declares one category node. An id that is
				// already in categories is ignored, so the first declaration of an id wins.
				foreach (OptionPageCategoryAttribute attribute in Type.GetType(export.Type).GetCustomAttributes(typeof(OptionPageCategoryAttribute), false))
				{
					// Category attribute has been defined and doesn't have parent
					if (attribute.Parent == null)
					{
						if (!categories.ContainsKey(attribute.Id))
						{
							var categoryNode = new OptionTreeNode(export.ContainerId, attribute.Id, null, attribute.GetValue(), attribute.Order);
							categories.Add(attribute.Id, categoryNode);
							// Drops an earlier parked declaration of the same id, which is now
							// settled by this one.
							unresolved.Remove(attribute.Id);
							rootNode.AddSubNode(categoryNode);
						}
					}
					else
					{
						// Category attribute has been defined and does have parent
						// Parent category should be created already
						if (!categories.ContainsKey(attribute.Id))
						{
							OptionTreeNode parentNode = null;
							if (categories.TryGetValue(attribute.Parent, out parentNode))
							{
								var categoryNode = new OptionTreeNode(export.ContainerId, attribute.Id, null, attribute.GetValue(), attribute.Order);
								parentNode.AddSubNode(categoryNode);
								categories.Add(attribute.Id, categoryNode);
								unresolved.Remove(attribute.Id);
							}
							else
							{
								// If parent category is absent add related to unresolved
								if (!unresolved.ContainsKey(attribute.Id))
									unresolved.Add(attribute.Id, new Tuple<Guid, OptionPageCategoryAttribute>(export.ContainerId, attribute));
							}
						}
					}
				}
			}

			// Solve unresolved categories
			while (Resolve(unresolved, categories))
			{
			}

			// Throw exception if there are unresolved categories
			if (unresolved.Count > 0)
			{
				// Builds one line per category that is still parked, giving its name and id, and
				// removes the trailing newline.
				var stringBuilder = new StringBuilder();
				foreach (Tuple<Guid, OptionPageCategoryAttribute> attribute in unresolved.Values)
					stringBuilder.Append("Cannot find parent option category for ").Append(attribute.Item2.Name).Append(':').Append(attribute.Item2.Id).AppendLine();
				stringBuilder.Remove(stringBuilder.Length - Environment.NewLine.Length, Environment.NewLine.Length);
				throw new InvalidOperationException(stringBuilder.ToString());
			}
			
			// Create tree by pages
			foreach (var export in exports)
			{
				var pageId = export.GetProperty<string>("Id");
				var order = export.GetProperty<int>("Order");
				var category = export.GetProperty<string>("Category");

				var resource = export.GetProperty<string>("Resource");
				var name = export.GetProperty<string>("Name");

				var node = new OptionTreeNode(export.ContainerId, pageId, export.Type, StringResourceAttribute.GetValue(resource, name), order);

				OptionTreeNode parentNode = null;
				if (string.IsNullOrEmpty(category))
				{
					rootNode.AddSubNode(node);
				}
				else if (categories.TryGetValue(category, out parentNode))
				{
					parentNode.AddSubNode(node);
				}
				else
				{
					throw new InvalidOperationException(string.Format(@"Page {0} can't be added to the category {1} because it doesn't exist.", name, category));
				}
			}
		}

		#region Resolve

		/// <summary>
		/// Returns true only when this pass attached at least one category; it returns false when
		/// nothing is parked or nothing could be placed. The keys are copied to an array because
		/// entries are removed while looping.
		/// </summary>
		private bool Resolve(System.Collections.Generic.Dictionary<string, Tuple<Guid, OptionPageCategoryAttribute>> unresolved, System.Collections.Generic.Dictionary<string, OptionTreeNode> categories)
		{
			// There are not any unresolved categories, return
			if (unresolved.Count == 0)
				return false;

			// Remember unresolved count value
			int startCount = unresolved.Count;

			foreach (string key in System.Linq.Enumerable.ToArray(unresolved.Keys))
			{
				Tuple<Guid, OptionPageCategoryAttribute> value = unresolved[key];
				Guid containerId = value.Item1;
				OptionPageCategoryAttribute attribute = value.Item2;

				if (!categories.ContainsKey(attribute.Id))
				{
					OptionTreeNode parentNode = null;
					if (categories.TryGetValue(attribute.Parent, out parentNode))
					{
						var categoryNode = new OptionTreeNode(containerId, attribute.Id, null, attribute.GetValue(), attribute.Order);
						parentNode.AddSubNode(categoryNode);
						categories.Add(attribute.Id, categoryNode);
						unresolved.Remove(key);
					}
				}
			}

			// If unresolved count value is changed return true, so recursion can be solved
			return startCount > unresolved.Count;
		}

		#endregion

		#endregion

		/// <summary>
		/// Works post-order, so children are pruned before their parent is judged, and a category
		/// whose children were all removed is removed in turn. It walks indices backwards so that
		/// RemoveAt does not shift nodes not yet visited. It removes nodes with a null DisplayName,
		/// and nodes with no page id and no children.
		/// </summary>
		private void FilterOptionsTree(OptionTreeNode parentNode)
		{
			for (int i = parentNode.SubNodes.Count - 1; i >= 0; i--)
			{
				OptionTreeNode node = parentNode.SubNodes[i];
				this.FilterOptionsTree(node);

				bool validPage = !string.IsNullOrEmpty(node.PageId);

				if ((node.DisplayName == null) || (!validPage && (node.SubNodes.Count <= 0)))
				{
                    // remove nodes
                    parentNode.SubNodes.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Writes the tree depth-first, parent before children. Each node is stored as PageId,
		/// DisplayName, PageType, Position, ContainerId as a string, and then the child count.
		/// LoadNode reads the fields in exactly this order.
		/// </summary>
		private void SaveNode(Stream stream, OptionTreeNode node)
		{
			StreamHelper.WriteString(stream, node.PageId);
			StreamHelper.WriteString(stream, node.DisplayName);
			StreamHelper.WriteString(stream, node.PageType);
			StreamHelper.WriteInt(stream, node.Position);

			StreamHelper.WriteString(stream, node.ContainerId.ToString());
			StreamHelper.WriteInt(stream, node.SubNodes.Count);
			foreach (OptionTreeNode child in node.SubNodes)
				this.SaveNode(stream, child);
		}

		/// <summary>
		/// Rebuilds the node and then its children recursively, setting ParentNode itself and
		/// adding each child directly to SubNodes.
		/// </summary>
		private OptionTreeNode LoadNode(Stream stream)
		{
			string pageId = StreamHelper.ReadString(stream);
			string nodeName = StreamHelper.ReadString(stream);
			string nodeType = StreamHelper.ReadString(stream);
			int nodePosition = StreamHelper.ReadInt(stream);

			// The container id was stored as its Guid string form and is parsed back here.
			Guid containerId = new Guid(StreamHelper.ReadString(stream));

			var node = new OptionTreeNode(containerId, pageId, nodeType, nodeName, nodePosition);

			int childrenCount = StreamHelper.ReadInt(stream);
			for (int i = 0; i < childrenCount; i++)
			{
				var child = this.LoadNode(stream);
				child.ParentNode = node;
				node.SubNodes.Add(child);
			}

			return node;
		}

		/// <summary>
		/// Persists the group to the registry first, then raises OptionsChanged with the group's
		/// name and instance.
		/// </summary>
		private void ApplyOptions(string category)
		{
			var holder = this.GetOptionGroupHolder(category);

			this.SaveGroup(holder);
			this.OnOptionsChanged(holder.Name, holder.OptionGroup);
		}

		#region IUserSettings Members

		/// <summary>
		/// Writes the group's values to the XML writer. An unknown category throws
		/// ArgumentException.
		/// </summary>
		public void ExportSettings(string category, XmlTextWriter writer)
		{
			var optionGroup = this.GetOptionGroup(category);
			if (optionGroup == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, @"Invalid argument ""{0}"" in method ""{1}"".", category, @"ExportSettings"), "category");

			optionGroup.Save(writer);
		}

		/// <summary>
		/// The reader may sit either on a "General" element that wraps the values, optionally
		/// followed by "Specific", or directly on the group's values. If "General" is empty it is
		/// skipped, and the group then loads from whatever follows. The result is saved and
		/// announced through ApplyOptions.
		/// </summary>
		public void ImportSettings(string category, XmlTextReader reader)
		{
			var optionGroup = this.GetOptionGroup(category);
			if (optionGroup == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, @"Invalid argument ""{0}"" in method ""{1}"".", category, @"ImportSettings"), "category");

			bool generalValuesLoaded = false;
			if (reader.Name == OptionService.GeneralValues)
			{
				if (reader.IsEmptyElement)
					reader.Skip();
				else
				{
					reader.ReadStartElement();
					optionGroup.Load(reader);
					generalValuesLoaded = true;
					reader.ReadEndElement();
				}
			}
			if (reader.Name == OptionService.SpecificValues)
				reader.Skip();
			if (!generalValuesLoaded)
				optionGroup.Load(reader);

			this.ApplyOptions(category);
		}

		/// <summary>
		/// Restores the group's defaults, then persists them and announces the change through
		/// ApplyOptions.
		/// </summary>
		public void ResetSettings(string category)
		{
			var optionGroup = GetOptionGroup(category);
			if (optionGroup == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, @"Invalid argument ""{0}"" in method ""{1}"".", category, @"ResetSettings"), "category");

			optionGroup.SetDefaults();

			this.ApplyOptions(category);
		}

		#endregion

		/// <summary>
		/// Shows the options dialog modally, owned by owner or else by the main window. On OK it
		/// reactivates the active window for the listed IDE types and calls Save. It returns
		/// whether OK was chosen.
		/// </summary>
		public override bool EditOptions(object owner, string navigateTo, IOptionGroup optionGroup, bool showIconInForm)
		{
            using (OptionsForm dlg = new OptionsForm())
            {
                dlg.NavigateTo = navigateTo;
                dlg.ShowIcon = showIconInForm;

                dlg.OptionsToEdit = optionGroup;
                if (dlg.ShowDialog((IWin32Window)owner ?? ServiceManager.MainWindow) == System.Windows.Forms.DialogResult.OK)
                {
                    if (ServiceManager.Windows.ActiveWindow != null && (ServiceManager.Shell.IdeType == IdeType.VisualStudio || ServiceManager.Shell.IdeType == IdeType.Studio))
                        ServiceManager.Windows.ActiveWindow.Activate();
                    Save();
                    return true;
                }
                else
                    return false;
            }
		}

		internal OptionTreeNode RootNode
		{
			get
			{
				return this.rootNode;
			}
		}

        #region ICacheable Members

        /// <summary>
        /// Clears the root's children but keeps the root node itself.
        /// </summary>
        public void DiscardLoadedData()
        {
            if (rootNode != null)
                rootNode.SubNodes.Clear();
        }

        /// <summary>
        /// Replaces the whole tree with one read from a stream written by SaveToCache.
        /// </summary>
        public void LoadFromCache(Stream stream)
        {
            this.rootNode = LoadNode(stream);
        }

        /// <summary>
        /// Builds the tree if it has not been built yet, prunes empty or unnamed nodes, and writes
        /// the result.
        /// </summary>
        public void SaveToCache(Stream stream)
        {
            this.LoadPagesTree();
            this.FilterOptionsTree(rootNode);
            SaveNode(stream, rootNode);
        }

        #endregion
    }
}
