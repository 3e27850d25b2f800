/*
 * Holds a tree of user-setting categories and options, plus a flat list of the options, and stores
 * the tree in a binary cache stream. LoadFromCache rebuilds the tree from a stream and fills the
 * list from every node whose setting type is non-empty. SaveToCache first adds nodes built from
 * the attributes on every MEF export of IUserSettings, at most once per instance. It then prunes
 * empty branches and writes the tree depth-first. Load, Unload and DiscardLoadedData do nothing,
 * and ResetSettings defers to UserSettingsManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraVerticalGrid;
using System.Reflection;
using System.Collections;
using Devart.Shell.TextEditor.Interfaces;
using Devart.Ole.UndoManager;
using Devart.Shell.Helpers;
using System.ComponentModel.Composition;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using System.Windows;
using Devart.Shell.Design.UndoRedoBinding;
using DevExpress.XtraEditors;
using System.Xml.Serialization;

namespace Devart.Shell
{
	internal class UserSettingsService : IUserSettingsService
	{
		/// <summary>
		/// Null until LoadFromCache or SaveToCache assigns it, so RootNode returns null before
		/// either runs.
		/// </summary>
		private UserSettingNode rootNode;
		/// <summary>
		/// Only LoadFromCache fills this list; SaveToCache changes the tree but leaves the list
		/// unchanged.
		/// </summary>
		private List<UserSettingInfo> settings;
		/// <summary>
		/// The first LoadAll sets this flag, so the attribute scan runs at most once per instance.
		/// </summary>
		private bool loaded;

		public UserSettingNode RootNode
		{
			get { return this.rootNode; }
		}

		public IEnumerable<UserSettingInfo> Settings
		{
			get { return this.settings; }
		}

		public void Load()
		{
		}

		public void Unload()
		{
		}

		public void DiscardLoadedData()
		{
		}

		public void LoadFromCache(Stream stream)
		{
		    this.rootNode = this.LoadNodeFromCache(stream);
            // 30 is only the initial capacity, and the list grows as needed.
            this.settings = new List<UserSettingInfo>(30);
            this.CollectSettings(this.rootNode, this.settings);
		}

        /// <summary>
        /// Walks depth-first, parent before children. Category nodes have an empty type and are not
        /// added, but their children are still visited.
        /// </summary>
        private void CollectSettings(UserSettingNode node, List<UserSettingInfo> collection)
        {
            foreach (UserSettingNode childNode in node.SubNodes)
            {
                if (!String.IsNullOrEmpty(childNode.Setting.Type))
                {
                    collection.Add(childNode.Setting);
                }
                this.CollectSettings(childNode, collection);
            }
        }

		public void SaveToCache(Stream stream)
		{
			// LoadAll adds attribute-declared nodes under rootNode and creates rootNode if no
			// cache was loaded; CleanupNode then removes empty branches before the write.
			this.LoadAll();
			this.CleanupNode(this.rootNode);
			this.SaveNodeToCache(stream, this.rootNode);
		}

		public void ResetSettings()
		{
			UserSettingsManager.ResetSettings(null, null, false);
		}

		/// <summary>
		/// Splits on semicolons, trims each entry and drops blank ones. For example, " a; ;b "
		/// gives ["a","b"]. Null, empty or all-blank input gives null rather than an empty array.
		/// </summary>
		private static string[] ParseOptionObsoleteStrings(string str)
		{
			if (str == null || str.Length == 0)
				return null;
			string[] arr = str.Split(';');
			List<string> items = new List<string>();
			for (int i = 0; i < arr.Length; i++)
			{
				string s = arr[i].Trim();
				if (!String.IsNullOrEmpty(s))
					items.Add(s);
			}

			return (items.Count > 0) ? items.ToArray() : null;
		}

		#region Cache

		/// <summary>
		/// Reads fields in the order SaveNodeToCache writes them: category, type, display name,
		/// description, position, obsolete-name count and names, child count, then each child
		/// recursively. The constructor takes type before category.
		/// </summary>
		private UserSettingNode LoadNodeFromCache(Stream stream)
		{
			string category = StreamHelper.ReadString(stream);
			string type = StreamHelper.ReadString(stream);
			string displayName = StreamHelper.ReadString(stream);
			string description = StreamHelper.ReadString(stream);

			int position = StreamHelper.ReadInt(stream);
			int numOptions = StreamHelper.ReadInt(stream);
			// A count of zero gives an empty array rather than null, so null obsolete categories,
			// saved as 0, load back as an empty array.
			string[] obsoleteOptions = new string[numOptions];
			for (int i = 0; i < numOptions; i++)
				obsoleteOptions[i] = StreamHelper.ReadString(stream);
			UserSettingNode result = new UserSettingNode(type, category, obsoleteOptions,
				displayName, description, position);

			int numShildNodes = StreamHelper.ReadInt(stream);
			for (int i = 0; i < numShildNodes; i++)
			{
				UserSettingNode node = this.LoadNodeFromCache(stream);
				result.SubNodes.Add(node);
			}

			return result;
		}

		private void SaveNodeToCache(Stream stream, UserSettingNode node)
		{
			StreamHelper.WriteString(stream, node.Setting.Category);
			StreamHelper.WriteString(stream, node.Setting.Type);
			StreamHelper.WriteString(stream, node.DisplayName);
			StreamHelper.WriteString(stream, node.Description);
			StreamHelper.WriteInt(stream, node.Position);
			// Null obsolete categories are written as a count of 0 with no names after it.
			if (node.Setting.ObsoleteCategories != null)
			{
				StreamHelper.WriteInt(stream, node.Setting.ObsoleteCategories.Length);
				foreach (string s in node.Setting.ObsoleteCategories)
					StreamHelper.WriteString(stream, s);
			}
			else
			{
				StreamHelper.WriteInt(stream, 0);
			}
			StreamHelper.WriteInt(stream, node.SubNodes.Count);
			foreach (UserSettingNode childNode in node.SubNodes)
			{
				this.SaveNodeToCache(stream, childNode);
			}
		}


		private void CleanupNode(UserSettingNode node)
		{
			// Iterates backwards so RemoveAt does not shift children not yet visited. Each child
			// is cleaned before it is tested, so a category whose children were all removed is
			// removed too. A child is dropped when its display name is null, or when it is not a
			// setting and has no children left.
			for (int i = node.SubNodes.Count - 1; i >= 0; i--)
			{
				UserSettingNode childNode = node.SubNodes[i];
				this.CleanupNode(childNode);
				var isSetting = !String.IsNullOrEmpty(childNode.Setting.Type);
				if ((childNode.DisplayName == null) || ((!isSetting) && (childNode.SubNodes.Count <= 0)))
				{
					node.SubNodes.RemoveAt(i);
				}
			}
		}

		private void LoadAll()
		{
			if (this.rootNode == null)
				this.rootNode = new UserSettingNode(null, null, -1);
			if (this.loaded)
				return;
			this.loaded = true;
			Dictionary<string, UserSettingNode> dictionary = new Dictionary<string, UserSettingNode>();
			IMefService mefService = ServiceManager.GetService<IMefService>();
			var exports = mefService.GetExports<IUserSettings>();
			foreach (IExportDefinition item in exports)
			{
				Type type = Type.GetType(item.Type);
				object[] categoriesDeclarations = type.GetCustomAttributes(typeof(UserSettingsCategoryAttribute), false);
				object[] optionsDeclarations = type.GetCustomAttributes(typeof(UserSettingsOptionAttribute), false);

				// First pass: each top-level category (Parent null) becomes a child of the root.
				// An Id already seen in an earlier export is skipped, so the first declaration
				// wins.
				foreach (UserSettingsCategoryAttribute rootCategory in categoriesDeclarations)
				{
					if (rootCategory.Parent != null)
						continue;

					if (dictionary.ContainsKey(rootCategory.Id))
						continue;

					UserSettingNode newNode = new UserSettingNode(
						StringResourceAttribute.GetValue(rootCategory.Resource, rootCategory.Name),
						rootCategory.Description == null ? String.Empty : StringResourceAttribute.GetValue(rootCategory.Resource, rootCategory.Description),
						rootCategory.Order);
					dictionary.Add(rootCategory.Id, newNode);
					this.rootNode.SubNodes.Add(newNode);
				}

				// GetCategories returns this export's categories from the root down, so each
				// parent reaches the dictionary before its child. A parent Id that is still not
				// found throws InvalidOperationException.
				foreach (UserSettingsCategoryAttribute category in this.GetCategories(categoriesDeclarations))
				{
					if (category.Parent == null)
						continue;
					if (dictionary.ContainsKey(category.Id))
						continue;

					UserSettingNode parentNode;
					if (dictionary.TryGetValue(category.Parent, out parentNode))
					{
						UserSettingNode newNode = new UserSettingNode(
						StringResourceAttribute.GetValue(category.Resource, category.Name),
						category.Description == null ? String.Empty : StringResourceAttribute.GetValue(category.Resource, category.Description),
						category.Order);
						parentNode.SubNodes.Add(newNode);
						dictionary.Add(category.Id, newNode);
					}
					else
                    {
                        throw new InvalidOperationException("Cannot find parent option category for " + category.Id);
                    }
				}

				// Each option node records the export's type name. Options with an empty Category
				// go directly under the root, and options naming a category not in the dictionary
				// are not added anywhere.
				foreach (UserSettingsOptionAttribute option in optionsDeclarations)
				{
					UserSettingNode newNode = new UserSettingNode(
						item.Type,
						option.Option,
						ParseOptionObsoleteStrings(option.ObsoleteOptions),
						StringResourceAttribute.GetValue(option.Resource, option.Name),
						StringResourceAttribute.GetValue(option.Resource, option.Description),
						option.Order);

					UserSettingNode parentCategory = null;
					if (String.IsNullOrEmpty(option.Category))
					{
						this.rootNode.SubNodes.Add(newNode);
					}
					else if (dictionary.TryGetValue(option.Category, out parentCategory))
					{
						parentCategory.SubNodes.Add(newNode);
					}
				}
			}
		}

		/// <summary>
		/// Orders an export's category attributes as a chain from its single root (Parent null)
		/// downward, each next one being the attribute whose Parent equals the previous Id. For
		/// example, A (no parent), C (parent B) and B (parent A) yield A, B, C. Single throws
		/// unless there is exactly one root and exactly one child at each step, so each export
		/// declares one linear chain.
		/// </summary>
		private IEnumerable<UserSettingsCategoryAttribute> GetCategories(object[] categoriesDeclarations)
		{
			if (categoriesDeclarations.Length == 0)
				yield break;
			var topCategory = categoriesDeclarations.Cast<UserSettingsCategoryAttribute>().Single(x => x.Parent == null);
			yield return topCategory;
			for (int i = 0; i < categoriesDeclarations.Length - 1; ++i)
			{
				var element = topCategory;
				topCategory = categoriesDeclarations.Cast<UserSettingsCategoryAttribute>().Single(x => element.Id == x.Parent);
				yield return topCategory;
			}
		}
		#endregion
	}
}
