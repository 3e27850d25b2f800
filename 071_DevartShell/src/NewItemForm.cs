/*
 * Shows a modal dialog that lists new-item templates read from the registry and creates a document
 * from the chosen one. GatherInfo reads the groups once into static lists and tables. Each group
 * reads its own items from its subkey the first time its Items is read. Each item loads its images
 * on first use through a shared cache, which is emptied when the visual style changes. Show must
 * call GatherInfo before it builds the form, because the constructor and ShowGroups read that
 * static state. Picking an item fills the name box with the first free generated name. Add checks
 * the name, and then Show creates the document, opens its window, adds it to the project when one
 * is given, and activates it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Repository;
using Microsoft.Win32;

namespace Devart.Shell
{
	internal sealed class NewItemForm : SizeableDialog
	{
		private DevExpress.XtraEditors.LabelControl lbName;
		private DevExpress.XtraEditors.TextEdit edName;
		private DevExpress.XtraEditors.SimpleButton btAdd;
		private DevExpress.XtraEditors.SimpleButton btCancel;

		private CategoryListView lvNewItems;

		/// <summary>
		/// Options passed to the constructor; when Project is not null, it is also searched for
		/// name clashes in CheckNameUsage and receives the new file item in Show.
		/// </summary>
		private NewItemFormInitParams initParameters;
		private System.Windows.Forms.TableLayoutPanel tlpLayout;

		/// <summary>
		/// Set when a template is selected and cleared by Cancel; Show creates a document only when
		/// this is not null after an OK result.
		/// </summary>
		private FileItemInfo selectedNewItem = null;

		/// <summary>
		/// One template read from a group's registry subkey; Pattern is a format string whose {0}
		/// receives the name index, and it also carries the file extension.
		/// </summary>
		private class FileItemInfo : ItemInfo
		{
			public Guid FactoryId;
			public string Pattern = string.Empty;
			public string IconSmallResourceName = string.Empty;
			public string IconLargeResourceName = string.Empty;
			public string IconResourceAssembly = string.Empty;
			/// <summary>
			/// Cache key for the item's images: a hash of the assembly and small icon names, or 0
			/// when either is missing; GetItemImages replaces it with the extension's hash when no
			/// resource image is found.
			/// </summary>
			public int ImagesCode = 0;
			public string InitialViewName;

			public override ImagePair Images
			{
				get
				{
					// Fills the inherited images field through the shared cache on first read,
					// then returns the base getter's value; a null result is retried on the next
					// read.
					if (images == null)
						images = NewItemInfoCollector.GetItemImages(this);
					return base.Images;
				}
			}
		}

		/// <summary>
		/// A category built by GatherInfo; its FactoryId is the default for items whose own
		/// FactoryId is missing or unreadable.
		/// </summary>
		private class FileGroupInfo : GroupInfo
		{
			public Guid FactoryId;

			private bool initialized = false;
			/// <summary>
			/// Reads every subkey of this group's registry key as an item, then sorts the items
			/// with ItemInfoComparer; keys that fail to open are traced and skipped.
			/// </summary>
			private void Initialize()
			{
				if (initialized)
					return;

				RegistryKey key = null;
				try
				{
					key = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + NewItemInfoCollector.RegistryKeyName + "\\" + Name, false);
				}
				catch (Exception e)
				{
					Tracer.WriteException(e);
				}
				if (key != null)
				{
					try
					{
						string[] subKeys = null;
						try
						{
							subKeys = key.GetSubKeyNames();
						}
						catch (Exception e)
						{
							Tracer.WriteException(e);
						}
						if (subKeys != null)
						{
							foreach (string sk in subKeys)
							{
								RegistryKey subKey = null;
								try
								{
									subKey = key.OpenSubKey(sk, false);
								}
								catch (Exception e)
								{
									Tracer.WriteException(e);
								}
								if (subKey != null)
								{
									try
									{
										string displayName = MiscUtils.GetStringResource(subKey, "DisplayName", sk);
										string description = MiscUtils.GetStringResource(subKey, "Description", "");
										// Stays -1 when the value is missing; a value that is not
										// an int makes the cast throw, the exception is swallowed,
										// and -1 is kept.
										int displayOrder = -1;
										try
										{
											displayOrder = (int)subKey.GetValue("DisplayOrder", displayOrder);
										}
										catch
										{ }
										Guid factory = Guid.Empty;
										try
										{
											string sFactory = subKey.GetValue("FactoryId", null) as string;
											if (sFactory != null)
												factory = new Guid(sFactory);
										}
										catch
										{ }
										// A missing or unparsable FactoryId falls back to the
										// group's factory.
										if (factory == Guid.Empty)
											factory = FactoryId;
										string pattern = MiscUtils.GetStringResource(subKey, "ItemPattern", null);
										string smallIcon = subKey.GetValue("IconSmall") as string;
										string largeIcon = subKey.GetValue("IconLarge") as string;
										string resAssembly = subKey.GetValue("IconResourceAssembly") as string;
										// ResourceAssembly is used when IconResourceAssembly is
										// absent.
										if (resAssembly == null)
											resAssembly = subKey.GetValue("ResourceAssembly") as string;
										string initialView = subKey.GetValue("InitialView", null) as string;
										// Subkeys without an ItemPattern are skipped, so they
										// never appear as items.
										if (!string.IsNullOrEmpty(pattern))
										{
											string patternExt = MiscUtils.GetStringResource(subKey, "ItemPatternExtension", null);
											if (string.IsNullOrEmpty(patternExt))
											{
												// A pattern that already has {0} is kept as is;
												// otherwise {0} goes before the last dot, e.g.
												// "Script.sql" becomes "Script{0}.sql", and "Notes"
												// becomes "Notes{0}".
												if (pattern.IndexOf("{0}") < 0)
												{
													int ext = pattern.LastIndexOf('.');
													if (ext < 0)
														ext = pattern.Length;
													pattern = pattern.Insert(ext, "{0}");
												}
											}
											else
											{
												// With ItemPatternExtension ".sql", the pattern
												// "Query" becomes "Query{0}.sql".
												pattern = pattern + "{0}" + patternExt;
											}
											FileItemInfo ii = new FileItemInfo();
											ii.Name = sk;
											ii.DisplayName = displayName;
											ii.Description = description;
											ii.DisplayOrder = displayOrder;
											ii.Pattern = pattern;
											ii.FactoryId = factory;
											ii.IconSmallResourceName = smallIcon;
											ii.IconLargeResourceName = largeIcon;
											ii.IconResourceAssembly = resAssembly;
											if (!string.IsNullOrEmpty(smallIcon) && !string.IsNullOrEmpty(resAssembly))
												ii.ImagesCode = (resAssembly + "." + smallIcon).GetHashCode();
											ii.InitialViewName = initialView;
											items.Add(ii);
										}
									}
									finally
									{
										subKey.Close();
									}
								}
							}
						}
						items.Sort(new ItemInfoComparer());
					}
					finally
					{
						key.Close();
					}
				}
				// Set even when the key could not be opened, so a failed read is not tried again.
				initialized = true;
			}

			public override IList<ItemInfo> Items
			{
				get
				{
					Initialize();
					return base.Items;
				}
			}
		}

		/// <summary>
		/// Static state shared by every dialog instance; GatherInfo fills it only once, so registry
		/// changes made after the first call are not seen.
		/// </summary>
		private class NewItemInfoCollector
		{
			internal const string RegistryKeyName = "NewItemDialog";

			private static bool initialized;

			private static List<GroupInfo> itemGroups;
			public static List<GroupInfo> Groups
			{
				get { return itemGroups; }
			}

			/// <summary>
			/// Groups keyed by lower-cased name, so ShowGroups can look them up without regard to
			/// case.
			/// </summary>
			private static Hashtable groupTable;
			public static Hashtable GroupTable
			{
				get { return groupTable; }
			}

			/// <summary>
			/// ImagePair values keyed by ImagesCode; skin records the visual style the cached
			/// images were rendered for.
			/// </summary>
			private static Hashtable itemImageTable;
			private static VisualStyle skin;

			/// <summary>
			/// If the root key cannot be opened, Groups stays an empty list and initialized is
			/// still set.
			/// </summary>
			public static void GatherInfo()
			{
				if (initialized) 
					return;
				
				itemGroups = new List<GroupInfo>();
				groupTable = new Hashtable();
				itemImageTable = new Hashtable();

				RegistryKey key = null;
				try
				{
					key = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + RegistryKeyName, false);
				}
				catch (Exception e)
				{
					Tracer.WriteException(e);
				}
				if (key != null)
				{
					try
					{
						string[] subKeys = null;
						try
						{
							subKeys = key.GetSubKeyNames();
						}
						catch (Exception e)
						{
							Tracer.WriteException(e);
						}
						if (subKeys != null)
						{
							foreach (string sk in subKeys)
							{
								RegistryKey subKey = null;
								try
								{
									subKey = key.OpenSubKey(sk, false);
								}
								catch (Exception e)
								{
									Tracer.WriteException(e);
								}
								if (subKey != null)
								{
									try
									{
										FileGroupInfo gi = new FileGroupInfo();
										gi.Name = sk;
										gi.DisplayName = MiscUtils.GetStringResource(subKey, "DisplayName", sk);
										gi.Description = MiscUtils.GetStringResource(subKey, "Description", "");
										try
										{
											// DisplayOrder keeps its inherited value when the
											// registry value is missing or is not an int.
											gi.DisplayOrder = (int)subKey.GetValue("DisplayOrder", gi.DisplayOrder);
										}
										catch
										{}
										try
										{
											string sFactory = subKey.GetValue("FactoryId", null) as string;
											if (sFactory != null)
												gi.FactoryId = new Guid(sFactory);
										}
										catch
										{ }
										itemGroups.Add(gi);
										groupTable.Add(gi.Name.ToLower(), gi);
									}
									finally
									{
										subKey.Close();
									}
								}
							}
							itemGroups.Sort(new GroupInfoComparer());
						}
					}
					finally
					{
						key.Close();
					}
				}
				initialized = true;
			}

			/// <summary>
			/// Tries images from the item's resource assembly first, with load failures traced. If
			/// neither image is found, it falls back to the shell icon associated with the
			/// pattern's extension, keyed by that extension's hash so templates with the same
			/// extension share one pair. It returns null, and caches nothing, when no icon exists
			/// either.
			/// </summary>
			public static ImagePair GetItemImages(FileItemInfo itemInfo)
			{
				// Cached images are rendered with the current style's border colour, so a style
				// change empties the cache.
				if (skin != ServiceManager.VisualStyle.Style)
					itemImageTable.Clear();
				object oResult = itemImageTable[itemInfo.ImagesCode];
				if (oResult != null)
					return (ImagePair)oResult;
				skin = ServiceManager.VisualStyle.Style;
				ImagePair result = new ImagePair();
				if (!string.IsNullOrEmpty(itemInfo.IconResourceAssembly) && !string.IsNullOrEmpty(itemInfo.IconResourceAssembly))
				{
					Assembly asm = null;
					try
					{
						asm = Assembly.Load(itemInfo.IconResourceAssembly);
						if (asm != null)
						{
							result.SmallImage = GetImage(asm, itemInfo.IconSmallResourceName, 16);
							result.LargeImage = GetImage(asm, itemInfo.IconLargeResourceName, 32);
						}
					}
					catch (ArgumentNullException e)
					{
						Tracer.WriteException(e);
					}
					catch (ArgumentException e)
					{
						Tracer.WriteException(e);
					}
					catch (System.IO.FileNotFoundException e)
					{
						Tracer.WriteException(e);
					}
					catch (System.IO.FileLoadException e)
					{
						Tracer.WriteException(e);
					}
					catch (BadImageFormatException e)
					{
						Tracer.WriteException(e);
					}
				}
				if (result.SmallImage == null && result.LargeImage == null)
				{
					// For example, the pattern "Script{0}.sql" yields ".sql".
					string fileExt = System.IO.Path.GetExtension(itemInfo.Pattern);
					int code = fileExt.GetHashCode();
					itemInfo.ImagesCode = code;
					oResult = itemImageTable[code];
					if (oResult != null)
						return (ImagePair)oResult;
					System.Drawing.Icon icon16 = MiscUtils.ExtractAssociatedIcon(fileExt, true);
					System.Drawing.Icon icon32 = MiscUtils.ExtractAssociatedIcon(fileExt, false);
					if (icon16 == null && icon32 == null)
						return null;
					// When only one icon size exists, the other is scaled from it.
					if (icon16 == null)
						icon16 = new System.Drawing.Icon(icon32, 16, 16);
					else if (icon32 == null)
						icon32 = new System.Drawing.Icon(icon16, 32, 32);
					result.SmallImage = icon16.ToBitmap();
					result.LargeImage = icon32.ToBitmap();
					icon16.Dispose();
					icon32.Dispose();
				}
				// Stored under the possibly updated code, so later lookups for the same item hit
				// the cache directly.
				itemImageTable[itemInfo.ImagesCode] = result;
				return result;
			}
			
			/// <summary>
			/// Takes the first type in the assembly whose name ends with the first dotted part, and
			/// calls its static getter named after the second part. The getter's result, as a
			/// string, is passed to XamlImage.Load and rendered at size by size. It returns null
			/// for an empty name or when no type matches, and throws ArgumentException for fewer
			/// than two parts or a missing getter.
			/// </summary>
			private static System.Drawing.Image GetImage(Assembly assembly, string typeString, int size)
			{
				if (string.IsNullOrEmpty(typeString))
					return null;
				// For example, "Icons.Table" gives the type suffix "Icons" and the property
				// "Table"; any further parts are ignored.
				string[] imageType = typeString.Split('.');
				if (imageType.Length < 2)
					throw new ArgumentException("Invalid item registation: " + typeString);
				string resourcesType = imageType[0];
				string resourceName = imageType[1];
				Type[] types = assembly.GetTypes();
				foreach (Type type in types)
				{
					if (type.Name.EndsWith(resourcesType))
					{
						MethodInfo mi = type.GetMethod("get_" + resourceName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
						if (mi == null)
							throw new ArgumentException("Cannot find resource: " + resourceName);
						return XamlImage.Load(mi.Invoke(null, null).ToString(), size, size, ServiceManager.VisualStyle.GetColor(SkinColors.Border), true);
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Returns true only when a document was created and its window activated. The dialog is
		/// disposed in every case.
		/// </summary>
		internal static bool Show(ref NewItemFormInitParams parameters)
		{
			// Must run before the constructor, which reads the static Groups and GroupTable.
			NewItemInfoCollector.GatherInfo();

			NewItemForm dlg = new NewItemForm(ref parameters);
			if (dlg.ShowDialog(ServiceManager.Windows.DialogOwner) == DialogResult.OK && dlg.selectedNewItem != null)
			{
				// Read before Dispose, because it reads the name box and the selected template.
				string moniker = dlg.NewItemMoniker;

				IDocument document = ServiceManager.Documents.CreateDocument(moniker, dlg.selectedNewItem.InitialViewName,
					dlg.selectedNewItem.FactoryId, true, null, parameters.Project, null);
				dlg.Dispose();
				if (document == null)
					return false;

				// Opens a window when CreateDocument did not create one, so the Activate call
				// below has a window.
				if (document.Window == null)
					ServiceManager.Windows.CreateDocumentWindow(document);

				if (parameters.Project != null)
				{
					// The new file item goes under the node given in the parameters and is stored
					// on the document, so UpdateNodeStatus then refreshes that item.
					document.Item = parameters.Project.AddFileItem(parameters.Node, moniker, false, true, document.ImageId);
				}

				if (parameters.Project != null)
				{
					parameters.Project.UpdateNodeStatus(document.Item);
				}
				document.Window.Activate();

				return true;
			}
			else
				dlg.Dispose();
			return false;
		}

		/// <summary>
		/// The designer texts are replaced first by resource strings, then by any non-empty texts
		/// from the parameters. With ShowCategories, an empty-named category with no group is added
		/// before each registered group; otherwise ShowGroups filters the groups.
		/// </summary>
		public NewItemForm(ref NewItemFormInitParams parameters)
		{
			this.initParameters = parameters;
			this.useRegistrySaving = true;
			InitializeComponent();
			InitializeStrings();

			if (this.initParameters.HideDescription)
				this.lvNewItems.ShowDescription = false;
			if (this.initParameters.HideHelpButton)
				this.HelpButton = false;

			if (this.initParameters.ShowCategories)
			{
				this.lvNewItems.ShowCategories = true;
				this.lvNewItems.AddCategory(string.Empty, null);
				foreach (GroupInfo g in NewItemInfoCollector.Groups)
					this.lvNewItems.AddCategory(g.DisplayName, g);
			}
			else
			{
				ShowGroups(parameters.Groups);
			}

			if (!string.IsNullOrEmpty(this.initParameters.DialogCaption))
				this.Text = this.initParameters.DialogCaption;

			if (!string.IsNullOrEmpty(this.initParameters.LabelCategoriesText))
				this.lvNewItems.CategoryHeader = this.initParameters.LabelCategoriesText;
			if (!string.IsNullOrEmpty(this.initParameters.LabelNameText))
				this.lbName.Text = this.initParameters.LabelNameText;

			if (!string.IsNullOrEmpty(this.initParameters.ButtonNewText))
				this.btAdd.Text = this.initParameters.ButtonNewText;
			if (!string.IsNullOrEmpty(this.initParameters.ButtonCancelText))
				this.btCancel.Text = this.initParameters.ButtonCancelText;

			if (!string.IsNullOrEmpty(this.initParameters.HelpKeyword))
				this.HelpKeyword = this.initParameters.HelpKeyword;
		}

		/// <summary>
		/// Appends the template's extension unless the name already ends with it, ignoring case;
		/// with the pattern "Script{0}.sql", "Report" gives "Report.sql" and "Report.SQL" is kept.
		/// It needs a selected template.
		/// </summary>
		internal string NewItemMoniker
		{
			get
			{
				string name = this.edName.Text;
				string fileExt = System.IO.Path.GetExtension(selectedNewItem.Pattern);
				if (string.Compare(System.IO.Path.GetExtension(name), fileExt, StringComparison.InvariantCultureIgnoreCase) != 0)
					name = name + fileExt;
				return name;
			}
		}

		/// <summary>
		/// A null array shows every group. Otherwise names are matched without regard to case, null
		/// or unknown names are dropped, and the array's order is kept.
		/// </summary>
		internal void ShowGroups(string[] groups)
		{
			List<GroupInfo> toAdd = new List<GroupInfo>();
			if (groups == null)
			{
				toAdd = NewItemInfoCollector.Groups;
			}
			else
			{
				foreach (string group in groups)
				{
					if (group != null)
					{
						GroupInfo gi = NewItemInfoCollector.GroupTable[group.ToLower()] as GroupInfo;
						if (gi != null)
							toAdd.Add(gi);
					}
				}
			}
			this.lvNewItems.ShowGroups(toAdd);
		}

		/// <summary>
		/// Puts focus on the list when the dialog opens.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			lvNewItems.Select();
		}

		/// <summary>
		/// Base-dialog hooks that let the list view keep its own state in the dialog's registry
		/// key.
		/// </summary>
		protected override void LoadRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key)
		{
			lvNewItems.LoadRegistryInfo(key);
		}
		protected override void SaveRegistryAdditionalInfo(Microsoft.Win32.RegistryKey key)
		{
			lvNewItems.SaveRegistryInfo(key, false);
		}

		/// <summary>
		/// Tries indexes 1, 2, 3 and so on until a name is free; if "Script1.sql" is open, it
		/// returns "Script2.sql".
		/// </summary>
		private string GenerateItemName(FileItemInfo item)
		{
			string result = string.Empty;
			int nameIndex = 1;
			while (true)
			{
				result = string.Format(CultureInfo.CurrentCulture, item.Pattern, nameIndex);
				if (CheckNameUsage(result, true))
					break;
				nameIndex++;
			}
			return result;
		}

		/// <summary>
		/// Returns false when an open document has this name or, given a project, one of the
		/// project's items does; the warning is shown only when silent is false.
		/// </summary>
		private bool CheckNameUsage(string name, bool silent)
		{
			if (ServiceManager.Documents.FindDocument(name) != null)
			{
				if (!silent)
					ServiceManager.Messages.ShowWarning(this, ShellSR.DocumentNameUsed, name);
				return false;
			}

			if (this.initParameters.Project != null)
			{
				if (this.initParameters.Project.GetItemByMoniker(name, true) != null)
				{
					if (!silent)
						ServiceManager.Messages.ShowWarning(this, string.Format(CultureInfo.CurrentCulture, ShellSR.FileItemAlreadyExists,
							name, this.initParameters.Project.Name));
					return false;
				}
			}

			return true;
		}

		private void UpdateControls()
		{
			// Add requires a selected template, an enabled name box and a non-empty
			// name.
			this.btAdd.Enabled = this.edName.Enabled && this.selectedNewItem != null && this.edName.Text != "";
		}

		private void InitializeComponent()
		{
			this.btAdd = new DevExpress.XtraEditors.SimpleButton();
			this.btCancel = new DevExpress.XtraEditors.SimpleButton();
			this.lbName = new DevExpress.XtraEditors.LabelControl();
			this.edName = new DevExpress.XtraEditors.TextEdit();
			this.lvNewItems = new Devart.Shell.Controls.CategoryListView();
			this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.edName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).BeginInit();
			this.tlpLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// btAdd
			// 
			this.btAdd.Anchor= System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btAdd.Location = new System.Drawing.Point(410, 390);
			this.btAdd.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
			this.btAdd.Name = "btAdd";
			this.btAdd.Size = new System.Drawing.Size(75, 25);
			this.btAdd.TabIndex = 6;
			this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(493, 390);
			this.btCancel.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 25);
			this.btCancel.TabIndex = 7;
			this.btCancel.Text = "Cancel";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// lbName
			// 
			this.lbName.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lbName.Location = new System.Drawing.Point(3, 365);
			this.lbName.Margin = new System.Windows.Forms.Padding(3, 0, 4, 0);
			this.lbName.Name = "lbName";
			this.lbName.Size = new System.Drawing.Size(31, 13);
			this.lbName.TabIndex = 4;
			this.lbName.Text = "&Name:";
			// 
			// edName
			// 
			this.edName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tlpLayout.SetColumnSpan(this.edName, 2);
			this.edName.EditValue = "";
			this.edName.Location = new System.Drawing.Point(38, 362);
			this.edName.Margin = new System.Windows.Forms.Padding(0);
			this.edName.Name = "edName";
			this.edName.Size = new System.Drawing.Size(530, 20);
			this.edName.TabIndex = 5;
			this.edName.TextChanged += new System.EventHandler(this.edName_TextChanged);
			// 
			// lvNewItems
			// 
			this.lvNewItems.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lvNewItems.CategoryHeader = "&Categories:";
			this.tlpLayout.SetColumnSpan(this.lvNewItems, 3);
			this.lvNewItems.LargeImageSize = new System.Drawing.Size(32, 32);
			this.lvNewItems.Location = new System.Drawing.Point(0, 0);
			this.lvNewItems.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.lvNewItems.Name = "lvNewItems";
			this.lvNewItems.ShowCategories = false;
			this.lvNewItems.ShowDescription = true;
			this.lvNewItems.Size = new System.Drawing.Size(568, 354);
			this.lvNewItems.SmallImageSize = new System.Drawing.Size(16, 16);
			this.lvNewItems.TabIndex = 1;
			this.lvNewItems.SelectedIndexChanged += new System.EventHandler<Devart.Shell.Controls.CategoryListEventArgs>(this.lvNewItems_SelectedIndexChanged);
			this.lvNewItems.ItemDoubleClick += new System.EventHandler<Devart.Shell.Controls.CategoryListEventArgs>(this.lvNewItems_DoubleClick);
			// 
			// tlpLayout
			// 
			this.tlpLayout.ColumnCount = 3;
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlpLayout.Controls.Add(this.edName, 1, 1);
			this.tlpLayout.Controls.Add(this.btCancel, 2, 2);
			this.tlpLayout.Controls.Add(this.lbName, 0, 1);
			this.tlpLayout.Controls.Add(this.btAdd, 1, 2);
			this.tlpLayout.Controls.Add(this.lvNewItems, 0, 0);
			this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpLayout.Location = new System.Drawing.Point(8, 8);
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 3;
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpLayout.Size = new System.Drawing.Size(568, 415);
			this.tlpLayout.TabIndex = 8;
			// 
			// NewItemForm          
			// 
			this.AcceptButton = this.btAdd;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(584, 431);          
			this.Controls.Add(this.tlpLayout);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.Name = "NewItemForm";
			this.Padding = new System.Windows.Forms.Padding(8);
			((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edName)).EndInit();
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Resource strings here may in turn be replaced by texts from the parameters in the
		/// constructor.
		/// </summary>
		private void InitializeStrings()
		{
			btCancel.Text = ShellRes.NewItemForm_btCancel_Text;
			lbName.Text = ShellRes.NewItemForm_lbName_Text;
		}

		#region EventHandling
		private void lvNewItems_SelectedIndexChanged(object sender, CategoryListEventArgs e)
		{
            // Selecting a template replaces whatever name was typed with a freshly generated one;
            // clearing the selection keeps selectedNewItem but disables the name box, which turns
            // Add off.
            if (e.SelectedItem != null) {
                lbName.Enabled = edName.Enabled = true;
                selectedNewItem = (FileItemInfo)e.SelectedItem;
                edName.Text = GenerateItemName(selectedNewItem);
            } else {
                lbName.Enabled = edName.Enabled = false;
            }

			UpdateControls();
		}

		/// <summary>
		/// Add has no DialogResult of its own, so the dialog stays open until both checks pass and
		/// DialogResult is set here.
		/// </summary>
		private void btAdd_Click(object sender, System.EventArgs e)
		{
			if (edName.Text.IndexOfAny(Constants.InvalidCharacters) >= 0)
			{
				ServiceManager.Messages.ShowWarning(this, string.Format(CultureInfo.CurrentCulture,
					ErrorsRes.FileNameHasInvalidCharacters, FileUtils.GetInvalidCharsString(false)));
				return;
			}
			if (CheckNameUsage(this.NewItemMoniker, false))
				DialogResult = DialogResult.OK;
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			// Clearing the selection makes Show return false even if the dialog result were OK.
			this.selectedNewItem = null;
		}

		private void btHelp_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}
		#endregion

		private void edName_TextChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void lvNewItems_DoubleClick(object sender, CategoryListEventArgs e)
		{
			// A double-click acts as Add only when Add is enabled.
			if (this.btAdd.Enabled)
				this.btAdd.PerformClick();
		}

	}
}
