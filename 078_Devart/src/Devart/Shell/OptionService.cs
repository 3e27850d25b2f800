/*
 * Keeps option settings and the tree of option pages. On construction it reads group ids and their
 * module Guids from the machine registry into a table of holders. A group object is created by its
 * module only on first request, then filled with defaults and the user's registry values. Edits go
 * through a reference-counted clone that is copied back when the last editor finishes. The page
 * tree is read lazily from the machine registry or restored from a cache stream, and it is pruned
 * before being written to the cache. Groups reach the user registry on unload, import, reset or
 * apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Shell.Utils;

namespace Devart.Shell
{
	/// <summary>
	/// Each ToolWindow has own fields. Contains enough information to register tool window in VS.NET
	/// </summary>
	internal sealed class ToolWindowInfo
	{
		public Guid Id;
		public Guid ModuleId;
		public string Caption;
		public System.Drawing.Image Icon;

		/// <summary>
		/// Stores the arguments as given. No field is validated, and all fields stay writable after
		/// construction.
		/// </summary>
		public ToolWindowInfo(Guid id, Guid moduleId, string caption, System.Drawing.Image icon)
		{
			Id = id;
			ModuleId = moduleId;
			Caption = caption;
			Icon = icon;
		}
	}

	/// <summary>
	/// Node in the tree of pages on options dialog
	/// </summary>
	internal sealed class OptionTreeNode
	{
		/// <summary>
		/// Name is the registry subkey name and DisplayName is the shown text. A non-empty PageId
		/// together with a non-empty ModuleId marks a node that has a page (see FilterOptionsTree).
		/// A negative Position means the node is unpositioned.
		/// </summary>
		public readonly string Name;
		public readonly string PageId;
		public readonly Guid PageGuid;
		public readonly Guid ModuleId;
		public readonly string DisplayName;
		public readonly int Position;
		/// <summary>
		/// Kept ordered by AddSubNode: positioned nodes in ascending Position, then unpositioned
		/// nodes by DisplayName.
		/// </summary>
		public readonly List<OptionTreeNode> SubNodes;
		public OptionTreeNode ParentNode;

		public OptionTreeNode(
			string name,
			string pageId,
			Guid pageGuid,
			Guid moduleId,
			string displayName,
			int position)
		{
			Name = name;
			PageId = pageId;
			PageGuid = pageGuid;
			ModuleId = moduleId;
			DisplayName = displayName;
			Position = position;
			SubNodes = new List<OptionTreeNode>();
		}

		/// <summary>
		/// Inserts the node so that this order is kept. Example with [A 1, B 5, "Fonts" -1, "Tabs"
		/// -1]: a node with Position 3 stops at B and goes to index 1. An unpositioned "General"
		/// skips A and B, passes "Fonts", and stops before "Tabs" at index 3.
		/// </summary>
		public void AddSubNode(OptionTreeNode node)
		{
			int index = 0;
			if (node.Position < 0)
			{
				// add sorting
				while (index < SubNodes.Count)
				{
					OptionTreeNode item = SubNodes[index];
					if (item.Position < 0)
					{
						// string.Compare uses the current culture. When names are equal, the new
						// node goes after the existing one.
						if (string.Compare(node.DisplayName, item.DisplayName) < 0)
							break;

						index++;
						continue;
					}

					index++;
					continue;
				}
			}
			else
			{
				// Stops at the first node with a larger Position or at the first unpositioned
				// node. Equal positions therefore keep insertion order, and positioned nodes stay
				// ahead of the rest.
				while (index < SubNodes.Count && (SubNodes[index].Position > -1 && node.Position >= SubNodes[index].Position))
					index++;
			}

			SubNodes.Insert(index, node);
			node.ParentNode = this;
		}
	}

	/// <summary>
	/// Keeps an instance of option group
	/// </summary>
	internal sealed class OptionGroupHolder
	{
		/// <summary>
		/// OptionGroup is created on first use by GetOptionGroup, and LoadingFailed stops further
		/// attempts. EditableGroup is a clone shared by all open edits, and EditableGroupRefCount
		/// counts those edits. ApplyChanges records whether any of them asked to apply.
		/// </summary>
		public Guid ModuleId;
		public string Id;
		public IOptionGroup OptionGroup;
		public IOptionGroup EditableGroup;
		public int EditableGroupRefCount;
		public bool LoadingFailed;
		public bool ApplyChanges;

		public OptionGroupHolder(Guid moduleId, string id)
		{
			ModuleId = moduleId;
			Id = id;
			OptionGroup = null;
			EditableGroup = null;
			EditableGroupRefCount = 0;
			LoadingFailed = false;
		}
	}

	/// <summary>
	/// Implements IOptionService
	/// </summary>
	internal partial class OptionService : IOptionService, IService, ICacheable, IUserSettings
	{
		/// <summary>
		/// rootNode is built lazily by LoadPagesTree or replaced by LoadFromCache. optionGroups
		/// maps group id strings to OptionGroupHolder objects.
		/// </summary>
		private OptionTreeNode rootNode;
		private Hashtable optionGroups;
		/// <summary>
		/// Set once the registry page tree has been read, so repeated LoadPagesTree calls do not
		/// add the same pages again.
		/// </summary>
		private bool pagesLoaded;

		private const string GeneralValues = "General";
		private const string SpecificValues = "Specific";

		#region Constructor

		/// <summary>
		/// Creates an instance of COptionService
		/// </summary>
		public OptionService()
		{
			// Holders are registered here, but no group object or module is loaded until
			// GetOptionGroup asks for it.
			optionGroups = new Hashtable(32);
			LoadGroups();
		}

		#endregion

		/// <summary>
		/// Root node of the tree created in LoadPages
		/// </summary>
		internal OptionTreeNode RootNode
		{
			get
			{
				if (rootNode == null)
					LoadPagesTree();
				return rootNode;
			}
		}

		/// <summary>
		/// Registers option group
		/// </summary>
		/// <param name="moduleId"></param>
		/// <param name="id"></param>
		private void RegisterOptionGroup(Guid moduleId, string id)
		{
			// A duplicate id throws. LoadGroups catches and traces the exception, so the first
			// registration stays.
			if (optionGroups.ContainsKey(id))
				throw new InvalidOperationException(
					string.Format(CultureInfo.CurrentCulture,
					"Option group \"{0}\" already registered.", id));

			optionGroups[id] = new OptionGroupHolder(moduleId, id);
		}

		/// <summary>
		/// Loads all option groups from the registry. 
		/// </summary>
		private void LoadGroups()
		{
			RegistryKey optionsKey = null;
			try
			{
				// Opened read-only from the machine hive. If the key is missing or cannot be
				// opened, no groups are registered and GetOptionGroup later returns null for every
				// id.
				optionsKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + Constants.RegKeyOptions, false);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			if (optionsKey == null)
				return;
			try
			{
				RegistryKey groupsKey = null;
				try
				{
					groupsKey = optionsKey.OpenSubKey("Groups", false);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}

				if (groupsKey != null)
				{
					try
					{
						string[] names = null;
						try
						{
							names = groupsKey.GetSubKeyNames();
						}
						catch (Exception ex)
						{
							Tracer.WriteException(ex);
						}

						if (names != null)
							foreach (string name in names)
							{
								// Each subkey name becomes a group id, and its default value is
								// the module Guid. A missing or malformed value makes new Guid
								// throw; the exception is traced and only this group is skipped.
								Guid guid = Guid.Empty;
								RegistryKey groupKey = null;
								try
								{
									groupKey = groupsKey.OpenSubKey(name, false);
								}
								catch (Exception ex)
								{
									Tracer.WriteException(ex);
								}

								if (groupKey != null)
									try
									{
										guid = new Guid(groupKey.GetValue(null, null) as string);
										RegisterOptionGroup(guid, name);
									}
									catch (Exception ex)
									{
										Tracer.WriteException(ex);
									}
									finally
									{
										groupKey.Close();
									}
							}
					}
					finally
					{
						groupsKey.Close();
					}
				}
			}
			finally
			{
				optionsKey.Close();
			}
		}

		internal void LoadPagesTree()
		{
			// The root is a placeholder with null names and Position -1. FilterOptionsTree only
			// removes children, so the root itself is never removed.
			if (rootNode == null)
				rootNode = new OptionTreeNode(null, null, Guid.Empty, Guid.Empty, null, -1);

			if (pagesLoaded)
				return;

			// Set before the registry is read, so a failed open is not retried on later calls.
			pagesLoaded = true;

			RegistryKey optionsKey = null;
			try
			{
				optionsKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + Constants.RegKeyOptions, false);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			if (optionsKey == null)
				return;

			try
			{
				RegistryKey pagesKey = null;
				try
				{
					pagesKey = optionsKey.OpenSubKey("Pages", false);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}

				if (pagesKey != null)
					try
					{
						LoadPages(pagesKey, rootNode);
					}
					finally
					{
						pagesKey.Close();
					}
			}
			finally
			{
				optionsKey.Close();
			}
		}

		/// <summary>
		/// Walks the key tree depth first. Each subkey becomes a node added under parentNode, and
		/// its own subkeys are loaded beneath it before the key is closed.
		/// </summary>
		private void LoadPages(RegistryKey parentPageKey, OptionTreeNode parentNode)
		{
			string[] names = null;
			try
			{
				names = parentPageKey.GetSubKeyNames();
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}

			if (names == null)
				return;

			foreach (string name in names)
			{
				RegistryKey nodeKey = null;
				try
				{
					nodeKey = parentPageKey.OpenSubKey(name, false);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}

				if (nodeKey != null)
					try
					{
						OptionTreeNode newNode = null;
						string pageId = nodeKey.GetValue("PageId", null) as string;
						// A missing or malformed Guid value, or a Position value that is not an
						// integer, leaves the default (empty Guid, -1) instead of dropping the
						// node.
						Guid newPageGuid = Guid.Empty;
						try
						{
							string pageGuidSource = nodeKey.GetValue(null, null) as string;
							if (pageGuidSource != null)
								newPageGuid = new Guid(pageGuidSource);
						}
						catch
						{ }
						Guid moduleId = Guid.Empty;
						try
						{
							string moduleIdSource = nodeKey.GetValue("Module", null) as string;
							if (moduleIdSource != null)
								moduleId = new Guid(moduleIdSource);
						}
						catch
						{ }
						int position = -1;
						try
						{
							// The unboxing cast throws for a string or any other non-int value,
							// and the empty catch keeps -1.
							position = (int)nodeKey.GetValue("Position", -1);
						}
						catch
						{ }
						string newDisplayName = MiscUtils.GetStringResource(nodeKey, "Name", name);
						newNode = new OptionTreeNode(name, pageId, newPageGuid, moduleId, newDisplayName, position);
						parentNode.AddSubNode(newNode);
						LoadPages(nodeKey, newNode);
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}
					finally
					{
						nodeKey.Close();
					}
			}
		}

		/// <summary>
		/// Prunes depth first, walking children backwards so RemoveAt does not shift entries still
		/// to be visited. Children are filtered before their parent is judged. For example, a node
		/// without a PageId whose only child lacks a ModuleId first loses that child, and then,
		/// with no subnodes left, is removed itself. Nodes with a null DisplayName are always
		/// removed.
		/// </summary>
		private void FilterOptionsTree(OptionTreeNode parentNode)
		{
			int i;
			int n = parentNode.SubNodes.Count;
			for (i = n - 1; i >= 0; i--)
			{
				OptionTreeNode node = parentNode.SubNodes[i];
				FilterOptionsTree(node);
				bool nodeHasPage =
					node.PageId != null &&
					node.PageId != string.Empty &&
					node.ModuleId != Guid.Empty;

				bool displayNodePage = node.DisplayName != null &&
					(nodeHasPage || (node.SubNodes.Count > 0));
				if (!displayNodePage)
					parentNode.SubNodes.RemoveAt(i);
			}
		}

		/// <summary>
		/// Writes the tree in pre-order, with the child count before the children. LoadNode must
		/// read the fields in exactly this order.
		/// </summary>
		private void SaveNode(Stream stream, OptionTreeNode node)
		{
			StreamHelper.WriteString(stream, node.Name);
			StreamHelper.WriteString(stream, node.PageId);
			StreamHelper.WriteGuid(stream, node.PageGuid);
			StreamHelper.WriteGuid(stream, node.ModuleId);
			StreamHelper.WriteString(stream, node.DisplayName);
			StreamHelper.WriteInt(stream, node.Position);
			StreamHelper.WriteInt(stream, node.SubNodes.Count);
			foreach (OptionTreeNode item in node.SubNodes)
			{
				SaveNode(stream, item);
			}
		}

		/// <summary>
		/// Children are appended with Add rather than AddSubNode, so the saved order is kept as it
		/// is, and ParentNode is restored by hand.
		/// </summary>
		private OptionTreeNode LoadNode(Stream stream)
		{
			string name = StreamHelper.ReadString(stream);
			string pageId = StreamHelper.ReadString(stream);
			Guid pageGuid = StreamHelper.ReadGuid(stream);
			Guid moduleId = StreamHelper.ReadGuid(stream);
			string displayName = StreamHelper.ReadString(stream);
			int position = StreamHelper.ReadInt(stream);
			OptionTreeNode result = new OptionTreeNode(name, pageId, pageGuid, moduleId, displayName, position);
			int i;
			int n = StreamHelper.ReadInt(stream);
			for (i = 0; i < n; i++)
			{
				OptionTreeNode node = LoadNode(stream);
				node.ParentNode = result;
				result.SubNodes.Add(node);
			}
			return result;
		}

		/// <summary>
		/// SetDefaults runs first, so options absent from the user key keep their default values,
		/// and a missing user key leaves every default. Errors from Load are traced, while other
		/// failures go to ServiceManager.HandleException.
		/// </summary>
		private void LoadGroup(OptionGroupHolder holder)
		{
			if (holder.OptionGroup == null)
				return;
			try
			{
				holder.OptionGroup.SetDefaults();
				RegistryKey key = null;
				try
				{
					key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.RegistryRoot + Constants.RegKeyOptions + holder.Id);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}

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
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		private void SaveGroup(OptionGroupHolder holder)
		{
			if (holder.OptionGroup == null)
				return;

			try
			{
				string keyName = ServiceManager.Shell.RegistryRoot + Constants.RegKeyOptions + holder.Id;
				// All existing values are deleted first so that options the group no longer writes
				// do not linger; subkeys are left in place. CreateSubKey then opens the key or
				// creates it.
				RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName, true);
				if (key != null)
				{
					string[] names = key.GetValueNames();
					if (names != null)
						foreach (string name in names)
							try
							{
								key.DeleteValue(name, false);
							}
							catch
							{
							}

					key.Close();
				}

				key = Registry.CurrentUser.CreateSubKey(keyName);

				if (key != null)
				{
					try
					{
						holder.OptionGroup.Save(key);
					}
					catch (Exception ex)
					{
						Tracer.WriteException(ex);
					}
					key.Close();
				}
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		private void Save()
		{
			// Holders whose group was never created are skipped by SaveGroup.
			foreach (OptionGroupHolder groupHolder in optionGroups.Values)
			{
				SaveGroup(groupHolder);
			}
		}

		/// <summary>
		/// The category must be a registered group id; an unknown one gives a null holder, which
		/// SaveGroup dereferences. The callers below check the id with GetOptionGroup first.
		/// </summary>
		protected void ApplyOptions(string category)
		{
			OptionGroupHolder holder = (OptionGroupHolder)optionGroups[category];
			SaveGroup(holder);
			OnOptionsChanged(holder.Id);
		}

		public virtual void EditOptions(string navigateTo)
		{
			EditOptions(navigateTo, false);
		}

		public object GetDefaultValue(string groupId, string optionName)
		{
			IOptionGroup group = GetOptionGroup(groupId);
			if (group == null)
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
					"Unknown option group \"{0}\".", groupId));
			return group.GetDefaultValue(optionName);
		}

		public object GetValue(string groupId, string optionName)
		{
			IOptionGroup group = GetOptionGroup(groupId);
			if (group == null)
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
					"Unknown option group \"{0}\".", groupId));
			return group.GetValue(optionName);
		}

		/// <summary>
		/// Only the in-memory group changes. The registry is written later by Unload, ApplyOptions,
		/// ImportSettings or ResetSettings.
		/// </summary>
		public void SetValue(string groupId, string optionName, object value)
		{
			IOptionGroup group = GetOptionGroup(groupId);
			if (group == null)
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
					"Unknown option group \"{0}\".", groupId));
			group.SetValue(optionName, value);
			OnOptionsChanged(groupId);
		}

		private void OnOptionsChanged(string groupId)
		{
			if (OptionsChanged != null)
				OptionsChanged(groupId);
		}

		/// <summary>
		/// Unknown ids return null. On the first request the module is loaded and asked to create
		/// the group. If the module returns null or throws, LoadingFailed is set and later calls
		/// return null without retrying. A created group is filled by LoadGroup before it is
		/// returned.
		/// </summary>
		public IOptionGroup GetOptionGroup(string groupId)
		{
			OptionGroupHolder holder = optionGroups[groupId] as OptionGroupHolder;
			if (holder == null)
				return null;

			if (holder.OptionGroup == null && !holder.LoadingFailed)
			{
				IOptionProvider provider = ServiceManager.Modules.LoadModule(holder.ModuleId) as IOptionProvider;
				if (provider != null)
					try
					{
						holder.OptionGroup = provider.CreateOptionGroup(groupId);
					}
					catch (Exception ex)
					{
						ServiceManager.HandleException(provider, ex);
					}

				if (holder.OptionGroup == null)
					holder.LoadingFailed = true;
				else
					LoadGroup(holder);
			}
			return holder.OptionGroup;
		}

		/// <summary>
		/// Editors share one clone: the post-increment clones only when the count goes from 0 to 1,
		/// so a second caller gets the same object. The group must implement ICloneable, or the
		/// cast throws.
		/// </summary>
		public IOptionGroup StartEditGroup(string groupId)
		{
			IOptionGroup optionGroup = GetOptionGroup(groupId);
			if (optionGroup == null)
				return null;

			OptionGroupHolder holder = optionGroups[groupId] as OptionGroupHolder;
			if (holder.EditableGroupRefCount++ == 0)
			{
				holder.EditableGroup = (IOptionGroup)((ICloneable)holder.OptionGroup).Clone();
				holder.ApplyChanges = false;
			}
			return holder.EditableGroup;
		}

		public event OptionsChangedEventHandler OptionsChanged;

		/// <summary>
		/// Apply requests are ORed together, so one editor asking to apply is enough. With two open
		/// edits, finishing the first with true drops the count to 1 and returns false. Finishing
		/// the second with false drops it to 0, copies the clone into the live group, raises
		/// OptionsChanged and returns true. The registry is not written here, and a call made when
		/// the count is already 0 leaves it at 0.
		/// </summary>
		public bool FinishEditGroup(string groupId, bool applyChanges)
		{
			OptionGroupHolder holder = optionGroups[groupId] as OptionGroupHolder;
			if (holder == null)
				throw new ArgumentException("Invalid option group ID", "groupId");
			holder.ApplyChanges |= applyChanges;

			if (holder.EditableGroupRefCount > 0)
				if (--holder.EditableGroupRefCount == 0)
				{
					if (holder.ApplyChanges)
					{
						holder.EditableGroup.CopyTo(holder.OptionGroup);
						OnOptionsChanged(holder.Id);
					}
					holder.EditableGroup = null;
					holder.ApplyChanges = false;
				}
			return holder.EditableGroupRefCount == 0;
		}

		#region ICacheable Members

		public void Unload()
		{
			Save();
		}

		/// <summary>
		/// Only the page tree's children are cleared; option groups and pagesLoaded are left
		/// unchanged.
		/// </summary>
		public void DiscardLoadedData()
		{
			if (rootNode != null)
				rootNode.SubNodes.Clear();
		}

		public void LoadFromCache(Stream stream)
		{
			rootNode = LoadNode(stream);
		}

		/// <summary>
		/// FilterOptionsTree prunes rootNode in place, so the in-memory tree loses the same nodes
		/// that are left out of the cache.
		/// </summary>
		public void SaveToCache(Stream stream)
		{
			LoadPagesTree();
			FilterOptionsTree(rootNode);
			SaveNode(stream, rootNode);
		}

		#endregion

		#region IUserSettings Members

		public void ExportSettings(string category, XmlTextWriter writer)
		{
			IOptionGroup desc = GetOptionGroup(category);
			if (desc == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ExportSettings"), "category");

			desc.Save(writer);
		}

		/// <summary>
		/// The reader may sit on a General element holding the values, optionally followed by a
		/// Specific element that is skipped. Otherwise the values are read from the current
		/// position. An empty General element is skipped, and the values are then read from
		/// whatever follows. Imported values go straight into the live group, and ApplyOptions then
		/// saves and announces them.
		/// </summary>
		public void ImportSettings(string category, XmlTextReader reader)
		{
			IOptionGroup desc = GetOptionGroup(category);
			if (desc == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ImportSettings"), "category");

			bool general_loaded = false;
			if (reader.Name == GeneralValues)
			{
				if (reader.IsEmptyElement)
					reader.Skip();
				else
				{
					reader.ReadStartElement();
					desc.Load(reader);
					general_loaded = true;
					reader.ReadEndElement();
				}
			}
			if (reader.Name == SpecificValues)
				reader.Skip();

			if (!general_loaded)
				desc.Load(reader);
			ApplyOptions(category);
		}

		public void ResetSettings(string category)
		{
			IOptionGroup desc = GetOptionGroup(category);
			if (desc == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ResetSettings"), "category");

			// The defaults replace the live values, which are then written to the user registry
			// and announced.
			desc.SetDefaults();
			ApplyOptions(category);
		}

		#endregion
	}
}
