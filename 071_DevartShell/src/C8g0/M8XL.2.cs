/*
 * Manages option groups and the tree of option categories and pages. Groups come from exported
 * IOptionGroup definitions. Each group is loaded from, and saved to, a per-user registry key named
 * after it under the shell's registry root plus "Options". Saving first clears the old values and
 * writes them back if the group's Save throws. PreparePages builds the category tree once from the
 * category attributes on exported page types, resolving parents over repeated passes, and then
 * attaches the pages. EditOptions shows a modal dialog and saves everything when it closes with
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.Win32;

namespace C8g0 {
	internal partial class M8XL : f8dr, Devart.Shell.ICacheable, Devart.Shell.IUserSettings {
		#region bool pagesPrepared

		/// <summary>
		/// Set before any tree building starts. Later calls therefore return at once, even if an
		/// earlier build threw partway.
		/// </summary>
		private bool pagesPrepared;

		#endregion

		#region RootCategory

		/// <summary>
		/// Root of the category tree. PreparePages creates it with an empty Guid and order -1, or
		/// LoadFromCache replaces it with one read from a stream.
		/// </summary>
		private d8XV rootCategory;

		internal d8XV M8X5() {
			return rootCategory;
		}

		private void SetRootCategory(d8XV a) {
			rootCategory = a;
		}

		#endregion

		/// <summary>
		/// <para>Loads all option groups.</para>
		/// </summary>
		protected override void LoadGroups() {
			// Each exported group is registered through q8dg with its "Name" property, its type
			// and its container id.
			foreach (Devart.Shell.IExportDefinition item in Devart.Shell.ServiceManager.GetService<Devart.Shell.IMefService>().GetExports<Devart.Shell.IOptionGroup>()) {
				string name = item.GetProperty<string>("Name");
				this.q8dg(name, item.Type, item.ContainerId);
			}
		}

		/// <summary>
		/// <para>Loads an option group from the registry.</para>
		/// </summary>
		/// <param name="group">An <c>OptionGroupHolder</c> object.</param>
		protected override void LoadGroup(Devart.Shell.OptionGroupHolder group) {
			// A holder without an instantiated group is neither loaded nor saved.
			if (group.OptionGroup == null) {
				return;
			}

			try {
				base.LoadGroup(group);
				// A registry read failure is only traced, so the values applied by base.LoadGroup
				// remain. Failures in base.LoadGroup itself go to HandleException.
				try {
					// The key is null when neither the current name nor any obsolete name exists.
					// The group then keeps the values set by the base load.
					using (RegistryKey key = OpenGroupKey(group)) {
						if (key != null) {
							group.OptionGroup.Load(key);
						}
					}
				} catch (Exception ex) {
					Devart.Shell.Common.Tracer.WriteException(ex);
				}
			} catch (Exception ex) {
				Devart.Shell.ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// <para>Obtains opening registry key.</para>
		/// </summary>
		/// <param name="item">An <c>OptionGroupHolder</c> object.</param>
		/// <returns>An open registry key. Can be <b>null</b>.</returns>
		private RegistryKey OpenGroupKey(Devart.Shell.OptionGroupHolder item) {
			string registryRoot = Devart.Shell.ServiceManager.Shell.GetRegistryRoot() + "Options";
			// The obsolete-name rename is tried only when the current key does not exist.
			return Registry.CurrentUser.OpenSubKey(registryRoot + '\\' + item.Name, true) ?? this.RenameObsoleteGroupKey(item, registryRoot);
		}

		/// <summary>
		/// <para>Retrieves option group registry key after renaming it.</para>
		/// </summary>
		/// <param name="item">An <c>OptionGroupHolder</c> object.</param>
		/// <param name="parent">Registry location.</param>
		/// <returns>An open registry key. Can be <b>null</b>.</returns>
		private RegistryKey RenameObsoleteGroupKey(Devart.Shell.OptionGroupHolder item, string parent) {
			RegistryKey result = null;

			// With inherit set to true, obsolete-name attributes declared on base classes also
			// count.
			object[] obsoleteNames = item.OptionGroup.GetType().GetCustomAttributes(typeof(Devart.Shell.ObsoleteOptionGroupNameAttribute), true);
			// Stops at the first obsolete name whose rename yields a key. Empty names are skipped.
			for (int i = 0; i < obsoleteNames.Length && result == null; i++) {
				Devart.Shell.ObsoleteOptionGroupNameAttribute att = (Devart.Shell.ObsoleteOptionGroupNameAttribute)obsoleteNames[i];
				if (!string.IsNullOrEmpty(att.Name)) {
					result = Devart.Shell.Common.Utils.RegUtils.RenameSubKey(parent, att.Name, item.Name);
				}
			}

			return result;
		}

		/// <summary>
		/// <para>Saves an option group into the registry.</para>
		/// </summary>
		/// <param name="group">An <c>OptionGroupHolder</c> object.</param>
		protected override void SaveGroup(Devart.Shell.OptionGroupHolder group) {
			if (group.OptionGroup == null) {
				return;
			}

			try {
				string registryRoot = Devart.Shell.ServiceManager.Shell.GetRegistryRoot() + "Options" + '\\' + group.Name;

				RegistryKey key = Registry.CurrentUser.OpenSubKey(registryRoot, true);
				// Snapshot of every existing value and its kind, so the key can be restored if the
				// group's Save throws.
				Dictionary<string, Tuple<object, RegistryValueKind>> oldValues = new Dictionary<string, Tuple<object, RegistryValueKind>>();
				if (key != null) {
					string[] valueNames = key.GetValueNames();
					if (valueNames != null) {
						foreach (string valueName in valueNames) {
							try {
								// DoNotExpandEnvironmentNames keeps ExpandString data unexpanded,
								// so a restore writes back the same text. Each value is deleted so
								// that none left unwritten by Save survives. A value that fails to
								// read or delete is silently skipped.
								oldValues[valueName] = new Tuple<object, RegistryValueKind>(key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames), key.GetValueKind(valueName));
								key.DeleteValue(valueName, false);
							} catch {
							}
						}
					}
					key.Close();
				}

				// CreateSubKey opens the key, creating it first if it is missing.
				key = Registry.CurrentUser.CreateSubKey(registryRoot);
				if (key != null) {
					try {
						group.OptionGroup.Save(key);
					} catch (Exception ex) {
						Devart.Shell.Common.Tracer.WriteException(ex);
						// Writes the snapshot back over whatever Save managed to write, skipping
						// null data. The rethrow then reaches the outer catch and HandleException.
						foreach (KeyValuePair<string, Tuple<object, RegistryValueKind>> old in oldValues) {
							if (old.Value.Item1 != null) {
								key.SetValue(old.Key, old.Value.Item1, old.Value.Item2);
							}
						}
						throw;
					} finally {
						key.Close();
					}
				}
			} catch (Exception ex) {
				Devart.Shell.ServiceManager.HandleException(this, ex);
			}
		}

		/// <summary>
		/// <para>Prepairs option pages.</para>
		/// </summary>
		private void PreparePages() {
			// The root is ensured before the flag check, so it exists after any call.
			if (this.M8X5() == null) {
				this.SetRootCategory(new d8XV(Guid.Empty, null, null, string.Empty, -1));
			}
			if (this.pagesPrepared) {
				return;
			}
			this.pagesPrepared = true;

			/// singlePages - page categories without initialized parent.
			Dictionary<string, Tuple<Guid, Devart.Shell.OptionPageCategoryAttribute>> singlePages = new Dictionary<string, Tuple<Guid, Devart.Shell.OptionPageCategoryAttribute>>();
			/// total pages - page categories.
			Dictionary<string, d8XV> totalPages = new Dictionary<string, d8XV>();

			// The exports are enumerated twice, first for categories and then for pages, so that
			// every category exists before any page looks for it.
			System.Collections.Generic.IEnumerable<Devart.Shell.IExportDefinition> exports = Devart.Shell.ServiceManager.GetService<Devart.Shell.IMefService>().GetExports<Devart.Shell.IOptionPage>();
			foreach (Devart.Shell.IExportDefinition item in exports) {
				foreach (Devart.Shell.OptionPageCategoryAttribute categoryAttribute in System.Type.GetType(item.Type).GetCustomAttributes(typeof(Devart.Shell.OptionPageCategoryAttribute), false)) {
					// Top-level categories go directly under the root. The first attribute with a
					// given Id wins, and later duplicates are ignored.
					if (categoryAttribute.Parent == null) {
						if (!totalPages.ContainsKey(categoryAttribute.Id)) {
							d8XV category = new d8XV(item.ContainerId, categoryAttribute.Id, null, categoryAttribute.GetValue(), categoryAttribute.Order);

							totalPages.Add(categoryAttribute.Id, category);
							singlePages.Remove(categoryAttribute.Id);
							this.M8X5().Q8Xv(category);
						}
					} else {
						if (!totalPages.ContainsKey(categoryAttribute.Id)) {
							d8XV parentCategory = null;
							if (totalPages.TryGetValue(categoryAttribute.Parent, out parentCategory)) {
								d8XV category = new d8XV(item.ContainerId, categoryAttribute.Id, null, categoryAttribute.GetValue(), categoryAttribute.Order);

								parentCategory.Q8Xv(category);
								totalPages.Add(categoryAttribute.Id, category);
								singlePages.Remove(categoryAttribute.Id);
							} else {
								// The parent is not built yet, so the category is deferred, keyed
								// by Id. A later attribute with the same Id overwrites the earlier
								// one.
								singlePages[categoryAttribute.Id] = new Tuple<Guid, Devart.Shell.OptionPageCategoryAttribute>(item.ContainerId, categoryAttribute);
							}
						}
					}
				}
			}
			// Deferred categories whose parent never appears cause one exception that lists each
			// of them as "Name:Id".
			this.ProcessSingleCategories(singlePages, totalPages);
			if (singlePages.Count > 0) {
				System.Text.StringBuilder message = new System.Text.StringBuilder();
				foreach (Tuple<Guid, Devart.Shell.OptionPageCategoryAttribute> val in singlePages.Values) {
					message.Append("Cannot find parent option category for ").Append(val.Item2.Name).Append(':').Append(val.Item2.Id).AppendLine();
				}
				// Removes the newline added by the final AppendLine.
				message.Remove(message.Length - System.Environment.NewLine.Length, System.Environment.NewLine.Length);
				throw new InvalidOperationException(message.ToString());
			}

			foreach (Devart.Shell.IExportDefinition item in exports) {
				string id = item.GetProperty<string>("Id");
				// Exports without an "Id" only supply categories and add no page.
				if (!string.IsNullOrEmpty(id)) {
					int position = item.GetProperty<int>("Order");
					string categoryId = item.GetProperty<string>("Category");
					string resource = item.GetProperty<string>("Resource");
					string name = item.GetProperty<string>("Name");
					// Unlike categories, a page node carries its type. Its display name is
					// resolved from the "Resource" and "Name" properties.
					d8XV page = new d8XV(item.ContainerId, id, item.Type, Devart.Shell.StringResourceAttribute.GetValue(resource, name), position);
					d8XV category = null;
					// A page with no category goes under the root. A page whose category is
					// unknown throws.
					if (string.IsNullOrEmpty(categoryId)) {
						this.M8X5().Q8Xv(page);
					} else if (totalPages.TryGetValue(categoryId, out category)) {
						category.Q8Xv(page);
					} else {
						throw new InvalidOperationException("Page " + name + " can't be added to the category " + categoryId + " because it doesn't exist.");
					}
				}
			}
		}

		/// <summary>
		/// <para>Processes <b>single</b> option categories.</para>
		/// <para>See also: M8XL.PreparePages()</para>
		/// </summary>
		/// <param name="singles">Category list.</param>
		/// <param name="pages">Loaded category list.</param>
		private void ProcessSingleCategories(Dictionary<string, Tuple<Guid, Devart.Shell.OptionPageCategoryAttribute>> singles, Dictionary<string, d8XV> pages) {
			// Each pass attaches deferred categories whose parent is now known. The method
			// recurses only while a pass shrinks the set, so it ends when the set is empty or when
			// a pass makes no progress. Example: B's parent is A (already built) and C's parent is
			// B. If C is visited before B, the first pass attaches only B and the count drops from
			// 2 to 1, then a second pass attaches C.
			if (singles.Count == 0) {
				return;
			}

			int count = singles.Count;
			// Iterates over a copy of the keys because entries are removed inside the loop.
			foreach (string id in new List<string>(singles.Keys)) {
				Tuple<Guid, Devart.Shell.OptionPageCategoryAttribute> single = singles[id];
				Guid containerId = single.Item1;
				Devart.Shell.OptionPageCategoryAttribute attribute = single.Item2;
				if (!pages.ContainsKey(attribute.Id)) {
					d8XV parentCategory = null;
					if (pages.TryGetValue(attribute.Parent, out parentCategory)) {
						d8XV category = new d8XV(containerId, attribute.Id, null, attribute.GetValue(), attribute.Order);

						parentCategory.Q8Xv(category);
						pages.Add(attribute.Id, category);
						singles.Remove(id);
					}
				}
			}
			if (count > singles.Count) {
				// continue processing
				this.ProcessSingleCategories(singles, pages);
			}
		}

		/// <summary>
		/// <para>Removes empty option pages.</para>
		/// </summary>
		/// <param name="category">An <c>OptionCategory</c> object.</param>
		private void RemoveEmptyCategories(d8XV category) {
			// Goes backwards so RemoveAt does not shift children not yet visited. Children are
			// pruned first, so a category emptied by pruning is removed as well. A child stays
			// only if its DisplayName is non-null and either A8XK() is non-empty or it still has
			// children.
			for (int i = category.L8XT().Count - 1; i >= 0; i--) {
				d8XV child = category.L8XT()[i];
				this.RemoveEmptyCategories(child);
				if (child.DisplayName != null && (!string.IsNullOrEmpty(child.A8XK()) || child.L8XT().Count > 0)) {
				} else {
					category.L8XT().RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// <para>Re-saves an option group.</para>
		/// </summary>
		/// <param name="category">Category name.</param>
		private void ResaveGroup(string category) {
			// Looks up the holder with D8dN, writes it to the registry, then passes its name and
			// group to S8d2.
			Devart.Shell.OptionGroupHolder holder = D8dN(category);
			this.SaveGroup(holder);
			S8d2(holder.Name, holder.OptionGroup);
		}

		/// <summary>
		/// <para>Displays a dialog with specified option group.</para>
		/// </summary>
		/// <param name="owner">An owner window. Can be <b>null</b>.</param>
		/// <param name="name">A group name.</param>
		/// <param name="group">An <c>IOptionGroup</c> object. Can be <b>null</b>.</param>
		/// <returns>True if successfull, otherwise, false.</returns>
		public override bool EditOptions(object owner, string name, Devart.Shell.IOptionGroup group, bool showIcon) {
			using (v8Xa form = new v8Xa()) {
				form.n8wv(name);
				form.ShowIcon = showIcon;
				form.d8wK(group);
				// A null owner falls back to the main window. Any other owner must implement
				// IWin32Window or the cast throws.
				if (form.ShowDialog(owner == null ? Devart.Shell.ServiceManager.MainWindow : (System.Windows.Forms.IWin32Window)owner) == System.Windows.Forms.DialogResult.OK) {
					// The active window is re-shown only for the VisualStudio and Standalone IDE
					// types.
					if (Devart.Shell.ServiceManager.Windows.ActiveWindow != null) {
						if (Devart.Shell.ServiceManager.Shell.IdeType == Devart.Shell.IdeType.VisualStudio
						||  Devart.Shell.ServiceManager.Shell.IdeType == Devart.Shell.IdeType.Standalone) {
							Devart.Shell.ServiceManager.Windows.ActiveWindow.Show();
						}
					}
					// Only an OK result persists the options. Any other result returns false
					// without saving.
					this.Save();
					return true;
				}
				return false;
			}
		}
	}
}
