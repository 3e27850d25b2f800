/*
 * Reads option groups and the options page tree from the machine-wide registry under the shell's
 * registry root. Each group's values are loaded from and saved to the per-user registry. RootNode
 * builds the page tree lazily: LoadPagesTree recurses through LoadPages over the Pages subkeys.
 * SaveToCache prunes that tree before writing it depth-first, and LoadFromCache reads it back in
 * the same field order. Settings export, import and reset all work on the group found by category;
 * import and reset then save that group and raise the change notification.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Reflection;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Utils = Devart.Shell.Common.Utils;
using Common = Devart.Shell.Common;

using Devart.Shell;

namespace Devart.Shell
{
	#region OptionService
    internal class OptionService : OptionServiceBase, ICacheable, IUserSettings
	{

		/// <summary>
		/// Element names that ImportSettings checks for when it reads the older Visual Studio
		/// settings layout.
		/// </summary>
		private const string GeneralValues = "General";
		private const string SpecificValues = "Specific";

		/// <summary>
		/// Top of the page tree, a node with null names, empty ids and position -1. It is set
		/// either by LoadPagesTree or by LoadFromCache.
		/// </summary>
		private OptionTreeNode rootNode;
		/// <summary>
		/// Set before the registry is read, so a failed or partial read is not retried on later
		/// calls.
		/// </summary>
		private bool pagesLoaded;

		#region Properties

		/// <summary>
		/// Builds the tree from the registry on first access when no cache load has set the root.
		/// The result here is unfiltered.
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

		#endregion

		#region Base overridings

		/// <summary>
		/// Each subkey of Options\Groups is one group, registered under the subkey's name with its
		/// default value parsed as the group id. Failures opening the Options or Groups key are
		/// traced and end the load with nothing registered.
		/// </summary>
		protected override void LoadGroups()
		{
			RegistryKey keyOptions = null;
			try
			{
				keyOptions = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Options\\", false);
			}
			catch(Exception ex)
			{
				Common.Tracer.WriteException(ex);
			}

			if (keyOptions == null)
				return;
			try
			{
				RegistryKey keyGroups = null;
				try	{ keyGroups = keyOptions.OpenSubKey("Groups", false); }
				catch(Exception ex) { Common.Tracer.WriteException(ex); }
				if (keyGroups != null)
				{
					try
					{
						string[] groups = null;
						try { groups = keyGroups.GetSubKeyNames(); }
						catch(Exception ex) { Common.Tracer.WriteException(ex); }
						if (groups != null)
						{
							foreach (string groupName in groups)
							{
								Guid id = Guid.Empty;
								RegistryKey keyGroup = null;
								try	{ keyGroup = keyGroups.OpenSubKey(groupName, false); }
								catch(Exception ex) { Common.Tracer.WriteException(ex); }
								if (keyGroup == null) continue;
								try
								{
									// A missing default value yields null and the Guid constructor
									// throws; the catch traces it and only that group is skipped.
									id = new Guid(keyGroup.GetValue(null, null) as string);
									RegisterOptionGroup(id, groupName);
								}
								catch(Exception ex) { Common.Tracer.WriteException(ex); }
								finally { keyGroup.Close(); }
							}
						}
						// Returning here still runs both finally blocks, which close Groups and
						// then Options.
						return;
					}
					finally
					  {
						keyGroups.Close();
					}
				}			
			}
			finally
			  {
				keyOptions.Close();
			}
		}

		/// <summary>
		/// The base load runs first; then, if the per-user key Options\&lt;id&gt; exists, the group
		/// reads its stored values from it. Registry errors are only traced, and anything else goes
		/// to ServiceManager.HandleException.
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
                    key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Options\\" + holder.Id); 
                }
				catch(Exception ex) 
				{ 
                    Common.Tracer.WriteException(ex); 
                }
				if (key != null)
				{
                    try
                    {
                        holder.OptionGroup.Load(key);
                    }
                    catch (Exception ex)
                    {
                        Common.Tracer.WriteException(ex);
                    }
					// Reached even when Load throws, because that exception is caught just above.
					key.Close();
				}
			}
			catch(Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// Takes a snapshot of the per-user key's values and deletes them all before the group
		/// writes, so a value the group no longer writes does not linger. For example, stored A and
		/// B followed by a Save that writes only A leaves only A. If Save throws, the snapshot is
		/// written back and the exception reaches HandleException.
		/// </summary>
		protected override void SaveGroup(OptionGroupHolder holder)
		{
			if (holder.OptionGroup == null) 
				return;
			try
			{
                string optionsRegKeyPath = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Options\\" + holder.Id;

                RegistryKey key = Registry.CurrentUser.OpenSubKey(optionsRegKeyPath, true);
                Dictionary<string, Tuple<object, RegistryValueKind>> oldValues = new Dictionary<string, Tuple<object, RegistryValueKind>>();
                if (key != null)
                {
                    string[] valueNames = key.GetValueNames();
                    if (valueNames != null)
                    {
                        foreach (string valueName in valueNames)
                        {
                            try
                            {
                                // DoNotExpandEnvironmentNames keeps expandable strings in their
                                // raw form, so writing them back with the recorded kind reproduces
                                // them. A value that fails to read or delete is left out of the
                                // snapshot.
                                oldValues[valueName] = new Tuple<object, RegistryValueKind>(key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames), key.GetValueKind(valueName));
                                key.DeleteValue(valueName, false);
                            }
                            catch { }
                        }
                    }
                    key.Close();
                }

                // Opens the key if it exists, otherwise creates it, so the first save of a group
                // works too.
                key = Registry.CurrentUser.CreateSubKey(optionsRegKeyPath);

                if (key != null)
                {
                    try
                    {
                        holder.OptionGroup.Save(key);
                    }
                    catch (Exception ex)
                    {
                        Common.Tracer.WriteException(ex);
                        // The deleted values are written back and the error is reported below.
                        foreach (KeyValuePair<string, Tuple<object, RegistryValueKind>> old in oldValues)
                        {
                            // Values that read back as null are not restored.
                            if (old.Value.Item1 != null)
                                key.SetValue(old.Key, old.Value.Item1, old.Value.Item2);
                        }
                        // Rethrows after restoring so that the outer catch still reports the
                        // failure.
                        throw;
                    }
                    finally
                    {
                        key.Close();
                    }
                }
			}
			catch(Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		#endregion

		#region ICacheable

		private void LoadPagesTree()
		{
			if (rootNode == null)
				rootNode = new OptionTreeNode(null, null, Guid.Empty, Guid.Empty, null, -1, Guid.Empty);
			// A second call returns here even if the registry could not be read the first time.
			if (pagesLoaded)
				return;

			pagesLoaded = true;

			RegistryKey keyOptions = null;
			try
			{
                keyOptions = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Options\\", false);
			}
			catch(Exception ex)
			{
				Common.Tracer.WriteException(ex);
			}

			if (keyOptions == null)
				return;
			try
			{
				RegistryKey keyPages = null;
				try
				{
					keyPages = keyOptions.OpenSubKey("Pages", false);
				}
				catch(Exception ex)
				{
					Common.Tracer.WriteException(ex);
				}
				if (keyPages != null)
				{
					try
					{
						LoadPages(keyPages, rootNode);
						return;
					}
					finally
					  {
						keyPages.Close();
					}
				}			
			}
			finally
			  {
				keyOptions.Close();
			}
		}

		/// <summary>
		/// Each subkey is a page. Its default value is the page guid, alongside PageId, Module,
		/// ContainerId and a Position DWORD. A missing or malformed guid stays Guid.Empty and a
		/// missing Position stays -1. The display name comes from the "Name" resource and falls
		/// back to the key name. Child pages are loaded recursively before the key is closed.
		/// </summary>
		private void LoadPages(RegistryKey parentPageKey, OptionTreeNode parentNode)
		{
			string[] subPages = null;
			try
			{
				subPages = parentPageKey.GetSubKeyNames();
			}
			catch(Exception ex) { Common.Tracer.WriteException(ex); }

			if (subPages == null)
				return;
			foreach (string pageName in subPages)
			{
				RegistryKey keyPage = null;
				try
				{
					keyPage = parentPageKey.OpenSubKey(pageName, false);
				}
				catch(Exception ex) { Common.Tracer.WriteException(ex); }

				if (keyPage != null)
				{
					try
					{
						OptionTreeNode node = null;
						string pageId = keyPage.GetValue("PageId", null) as string;
						Guid pageGuid = Guid.Empty;
						try
						{
							string str = keyPage.GetValue(null, null) as string;
							if (str != null) 
								pageGuid = new Guid(str);
						}
						catch{}
						Guid moduleId = Guid.Empty;
						try
						{
							string str = keyPage.GetValue("Module", null) as string;
							if (str != null) 
								moduleId = new Guid(str);
						}
						catch{}
						Guid containerId = Guid.Empty;
						try
						{
                            string str = keyPage.GetValue("ContainerId", null) as string;
							if (str != null) 
								containerId = new Guid(str);
						}
						catch{}
						int position = -1;
						try
						{
							// A Position stored as another kind, such as a string, fails the cast;
							// the catch keeps -1.
							position = (int)keyPage.GetValue("Position", -1);
						}
						catch{}
						string displayName = Utils.MiscUtils.GetStringResource(keyPage, "Name", pageName);
						node = new OptionTreeNode(pageName, pageId, pageGuid, moduleId, displayName, position, containerId);
						parentNode.AddSubNode(node);
						LoadPages(keyPage, node);
						// The finally block still closes keyPage on this path.
						continue;
					}
					catch(Exception ex)
					{
						Common.Tracer.WriteException(ex);
					}
					finally
					  {
						keyPage.Close();
					}
				}
			}
		}

		/// <summary>
		/// Walks post-order and backwards, so RemoveAt never shifts an index still to be visited,
		/// and children are pruned before their parent is judged. Example: a folder with no page
		/// whose only child lacks a DisplayName loses that child, then has 0 subnodes and is
		/// removed too.
		/// </summary>
		private void FilterOptionsTree(OptionTreeNode parentNode)
		{
			for(int i = parentNode.SubNodes.Count - 1; i >= 0; i--)
			{
				OptionTreeNode node = parentNode.SubNodes[i];
				FilterOptionsTree(node);
				// A node counts as a page only if it has both a non-empty PageId and a non-empty
				// ModuleId.
				bool hasPage = !(string.IsNullOrEmpty(node.PageId) || node.ModuleId == Guid.Empty);
				if (node.DisplayName == null || 
                    !hasPage && node.SubNodes.Count < 1)
					parentNode.SubNodes.RemoveAt(i);
			}
		}

		/// <summary>
		/// Writes the seven fields, then the child count, then each child recursively; LoadNode
		/// reads in exactly this order.
		/// </summary>
		private void SaveNode(Stream stream, OptionTreeNode node)
		{
			Common.StreamHelper.WriteString(stream, node.Name);
			Common.StreamHelper.WriteString(stream, node.PageId);
			Common.StreamHelper.WriteGuid(stream, node.PageGuid);
			Common.StreamHelper.WriteGuid(stream, node.ModuleId);
			Common.StreamHelper.WriteString(stream, node.DisplayName);
			Common.StreamHelper.WriteInt(stream, node.Position);
			Common.StreamHelper.WriteGuid(stream, node.ContainerId);
			Common.StreamHelper.WriteInt(stream, node.SubNodes.Count);
			foreach(OptionTreeNode subNode in node.SubNodes)
			{
				SaveNode(stream, subNode);
			}
		}

		/// <summary>
		/// Mirrors SaveNode. Each child is linked by setting ParentNode and adding it straight to
		/// SubNodes.
		/// </summary>
		private OptionTreeNode LoadNode(Stream stream)
		{
			string name = Common.StreamHelper.ReadString(stream);
			string pageId = Common.StreamHelper.ReadString(stream);
			Guid pageGuid = Common.StreamHelper.ReadGuid(stream);
			Guid moduleId = Common.StreamHelper.ReadGuid(stream);
			string displayName = Common.StreamHelper.ReadString(stream);
			int position = Common.StreamHelper.ReadInt(stream);
			Guid containerId = Common.StreamHelper.ReadGuid(stream);
			int count = Common.StreamHelper.ReadInt(stream);
			OptionTreeNode node = new OptionTreeNode(name, pageId, pageGuid, moduleId, displayName, position, containerId);
			for(int i = 0; i < count; i++)
			{
				OptionTreeNode subNode = LoadNode(stream);
				subNode.ParentNode = node;
				node.SubNodes.Add(subNode);
			}
			return node;
		}

		#endregion

		#region Private routines

		/// <summary>
		/// Persists the category's group to the registry and then notifies listeners with its id.
		/// </summary>
		private void ApplyOptions(string category)
		{
			OptionGroupHolder holder = GetOptionGroupHolder(category);
			SaveGroup(holder);
			OnOptionsChanged(holder.Id, holder.OptionGroup);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Shows the options form modally, owned by owner or else by the main window. On OK it
		/// reactivates the active window for the VisualStudio and DeveloperStudio IDE types, calls
		/// Save and returns true. Any other result returns false without saving.
		/// </summary>
		public override bool EditOptions(object owner, string navigateTo, IOptionGroup optionGroup, bool showIconInForm)
		{
			using (OptionsForm form = new OptionsForm())
			{
				form.NavigateTo = navigateTo;
				form.ShowIcon = showIconInForm;
				form.OptionsToEdit = optionGroup;

				if (form.ShowDialog(owner == null ? ServiceManager.MainWindow : (IWin32Window)owner) == DialogResult.OK)
				{
					if (ServiceManager.Windows.ActiveWindow != null)
						if (ServiceManager.Shell.IdeType == IdeType.VisualStudio || ServiceManager.Shell.IdeType == IdeType.DeveloperStudio)
							ServiceManager.Windows.ActiveWindow.Activate();
					Save();
					return true;
				}
				return false;
			}
		}

		#endregion

		#region Public methods & properties

		/// <summary>
		/// Empties the root's children but keeps the root and the pagesLoaded flag, so RootNode
		/// then returns the emptied root without rereading the registry.
		/// </summary>
		public void DiscardLoadedData()
		{
			if (rootNode != null)
				rootNode.SubNodes.Clear();
		}

		#endregion

		#region ICacheable Members

		/// <summary>
		/// The stream must hold a tree written by SaveNode.
		/// </summary>
		public void LoadFromCache(Stream stream)
		{
			rootNode = LoadNode(stream);
		}

		/// <summary>
		/// The filter prunes the in-memory tree as well, not just the cached copy.
		/// </summary>
		public void SaveToCache(Stream stream)
		{
			LoadPagesTree();
			FilterOptionsTree(rootNode);
			SaveNode(stream, rootNode);
		}

		#endregion

		#region IUserSettings Members

		/// <summary>
		/// An unknown category throws ArgumentException before anything is written.
		/// </summary>
		public void ExportSettings(string category, XmlTextWriter writer)
		{
			IOptionGroup group = GetOptionGroup(category);
			if (group == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ExportSettings"), "category");

			group.Save(writer);
		}

		/// <summary>
		/// In the older layout, a General element's content is loaded (an empty General is skipped)
		/// and a following Specific element is skipped. Otherwise the group reads from the reader's
		/// current position. Either way the result is then saved and announced through
		/// ApplyOptions.
		/// </summary>
		public void ImportSettings(string category, XmlTextReader reader)
		{
			IOptionGroup group = GetOptionGroup(category);
			if (group == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ImportSettings"), "category");

			// try old format - Visual Studio
			bool ok = false;
			if (reader.Name == GeneralValues)
			{
				if (reader.IsEmptyElement)
					reader.Skip();
				else
				{
					reader.ReadStartElement();
					group.Load(reader);
					ok = true;
					reader.ReadEndElement();
				}
			}
			if (reader.Name == SpecificValues)
				reader.Skip();
			if (!ok)
				group.Load(reader);
			ApplyOptions(category);
		}

		/// <summary>
		/// Restores the group's defaults, then saves and announces them like an import.
		/// </summary>
		public void ResetSettings(string category)
		{
			IOptionGroup group = GetOptionGroup(category);
			if (group == null)
				throw new ArgumentException(string.Format(ServiceManager.CultureInfo, "Invalid argument \"{0}\" in method \"{1}\".", category, "ResetSettings"), "category");
			
			group.SetDefaults();
			ApplyOptions(category);
		}

		#endregion
	}
	#endregion
}
