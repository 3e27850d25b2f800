/*
 * Models a tree of code snippets, plus list types for syntax schemes. A SnippetFolder owns a
 * FolderCollection of subfolders and an ItemList of SnippetItems, and each of those lists points
 * back to its folder. Folders and items point back to the list that holds them, which lets
 * GetFullPath and Images walk upward. Paired array getters and setters expose list contents as
 * typed arrays for XML serialization; the setters clear, refill and reset owner links. The
 * serializer classes store an array while detached and read or write the live list once attached.
 * The closing ArrayList wrappers create their element types and find elements by a key.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Collections;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using VelneNo;
using VelneNo.Syntax;
using VelneNo.Common;
using Settings = VelneNo.Common.CommonResources;

namespace VelneNo.Syntax
{
	/// <summary>
	/// A mixed list of ISnippetItem and SnippetNodeBase entries, built by SnippetFolder.GetContent
	/// when a folder has both items and subfolders. Each accessor checks the runtime type and
	/// returns an empty string or -1 for anything else.
	/// </summary>
	internal class SnippetNodeCollection : ItemCollection, INodeList, IItemCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		/// <summary>
		/// Owning folder; it stays null with the parameterless constructor, so GetSubList returns
		/// null and GetDescription returns an empty string.
		/// </summary>
		private SnippetNodeBase folder;

		public SnippetNodeCollection()
		{
			SetVisible(true);
			SetEnabled(false);
			SetTitle(Settings.al);
		}

		public SnippetNodeCollection(SnippetNodeBase owner)
			: this()
		{
			folder = owner;
		}

		/// <summary>
		/// Returns the list that contains the owning folder, one level up; Images uses it as a
		/// fallback.
		/// </summary>
		public override IItemCollection GetSubList()
		{
			if (folder == null)
				return null;
			return folder.Owner();
		}

		/// <summary>
		/// When enabled and the selection is in range, a selected folder hands over its content as
		/// the next list to show. isChanged is true only if that content is non-empty, and a
		/// selected item leaves args untouched. The base handler always runs afterwards.
		/// </summary>
		public override void RaiseItemChanged(object sender, ValueChangedEventArgs args)
		{
			if (args.isEnabled && SelectedIndex() >= 0 && SelectedIndex() < Count)
			{
				object obj = this[SelectedIndex()];
				if (obj is SnippetNodeBase)
				{
					args.item = ((SnippetNodeBase)obj).GetContent();
					args.isChanged = args.item.Count > 0;
				}
			}
			base.RaiseItemChanged(sender, args);
		}

		/// <summary>
		/// The key is the item's full display text (description plus formatted hint), while
		/// GetItemText gives its name.
		/// </summary>
		public override string GetItemKey(int index)
		{
			object obj = this[index];
			if (!(obj is ISnippetItem))
				return string.Empty;
			return ((ISnippetItem)obj).GetDisplayText();
		}

		public override string GetItemText(int index)
		{
			object obj = this[index];
			if (obj is ISnippetItem)
				return ((ISnippetItem)obj).Data().Name();
			if (obj is SnippetNodeBase)
				return ((SnippetNodeBase)obj).Name();
			return string.Empty;
		}

		public override string GetItemName(int index)
		{
			object obj = this[index];
			if (!(obj is ISnippetItem))
				return string.Empty;
			return ((ISnippetItem)obj).Metadata().Hint();
		}

		public override int GetItemImageIndex(int index)
		{
			object obj = this[index];
			if (obj is ISnippetItem)
				return ((ISnippetItem)obj).Index();
			if (obj is SnippetNodeBase)
				return ((SnippetNodeBase)obj).Index();
			return -1;
		}

		public override string GetSubItemText(int index, int subIndex)
		{
			if (subIndex != 0)
				return string.Empty;
			return GetItemText(index);
		}

		public override bool HasSubItem(int index)
		{
			return true;
		}

		/// <summary>
		/// Depth-first search in list order that matches Data().Hint(), not the name, and returns
		/// the first hit. For a folder, its items are searched before its subfolders. caseSensitive
		/// false passes ignoreCase true to string.Compare.
		/// </summary>
		public ISnippetItem FindNode(string value, bool caseSensitive)
		{
			foreach (object obj in this)
			{
				if (obj is ISnippetItem)
				{
					ISnippetItem item = (ISnippetItem)obj;
					if (string.Compare(value, item.Data().Hint(), !caseSensitive) == 0)
						return item;
				}
				else if (obj is SnippetNodeBase)
				{
					SnippetNodeBase node = (SnippetNodeBase)obj;
					ISnippetItem item = node.Items().FindItem(value, caseSensitive);
					if (item != null)
						return item;
					item = node.Folders().FindNode(value, caseSensitive);
					if (item != null)
						return item;
				}
			}
			return null;
		}

		public override int GetSubItemCount()
		{
			return 1;
		}

		public override string GetDescription()
		{
			if (folder == null)
				return string.Empty;
			return folder.GetFullPath();
		}

		/// <summary>
		/// Uses this list's own images if set. Otherwise it asks the parent folder's list, which
		/// can repeat upward until a list with images is found. It returns null at a root without
		/// images.
		/// </summary>
		public override ImageList Images()
		{
			if (base.Images() == null)
			{
				if (GetSubList() == null)
					return null;
				return GetSubList().Images();
			}
			return base.Images();
		}

		public override void SetImages(ImageList value)
		{
			base.SetImages(value);
		}
	}

	/// <summary>
	/// Holds a snippet's data, metadata and three child lists, each created once in a field
	/// initializer. The Data and Metadata setters copy into the existing objects rather than
	/// replacing them, so references obtained earlier stay current.
	/// </summary>
	internal class SnippetItem : ISnippetItem, System.IComparable
	{
		private object tag;

		private ISnippetItemList owner;

		private ISnippetData data = new SnippetData();

		private IImportList imports = new ImportCollection();

		private ITokenList tokens = new TokenCollection();

		private IMarkerList markers = new MarkerCollection();

		private ISnippetMetadata metadata = new SnippetMetadata();

		/// <summary>
		/// Starts at -1 until Index(int) is called; list views read it as the image index.
		/// </summary>
		private int index = -1;
		public SnippetItem()
		{
		}

		public SnippetItem(ISnippetItemList list)
			: this()
		{
			owner = list;
		}

		public ISnippetItemList Owner()
		{
			return owner;
		}

		public void Owner(ISnippetItemList value)
		{
			owner = value;
		}

		/// <summary>
		/// Orders by Data().Name() case-insensitively. Any argument that is not an ISnippetItem,
		/// null included, throws ArgumentException.
		/// </summary>
		public virtual int CompareTo(object value)
		{
			if (value is ISnippetItem)
				return string.Compare(Data().Name(), ((ISnippetItem)value).Data().Name(), true);
			throw new System.ArgumentException();
		}

		public ISnippetData Data()
		{
			return data;
		}

		/// <summary>
		/// The cast holds because the data field is only ever assigned a SnippetData in its
		/// initializer.
		/// </summary>
		public void Data(ISnippetData value)
		{
			((SnippetData)data).CopyFrom(value);
		}

		public SnippetData TypedData()
		{
			return (SnippetData)data;
		}

		public void TypedData(SnippetData value)
		{
			((SnippetData)data).CopyFrom(value);
		}

		public IImportList Imports()
		{
			return imports;
		}

		/// <summary>
		/// Returns a snapshot array; later changes to the list are not reflected in it.
		/// </summary>
		public SnippetBlock[] ImportArray()
		{
			SnippetBlock[] array = new SnippetBlock[Imports().Count];
			((ImportCollection)Imports()).CopyTo(array);
			return array;
		}

		/// <summary>
		/// Clears first, so a null array empties the list and then throws at the foreach.
		/// </summary>
		public void ImportArray(SnippetBlock[] value)
		{
			imports.Clear();
			foreach (SnippetBlock enumerator in value)
				Imports().Add(enumerator);
		}

		public ITokenList Tokens()
		{
			return tokens;
		}

		public TokenEntry[] TokenArray()
		{
			TokenEntry[] array = new TokenEntry[Tokens().Count];
			((TokenCollection)Tokens()).CopyTo(array);
			return array;
		}

		public void TokenArray(TokenEntry[] value)
		{
			tokens.Clear();
			foreach (TokenEntry enumerator in value)
				Tokens().Add(enumerator);
		}

		public IMarkerList Markers()
		{
			return markers;
		}

		public MarkerEntry[] MarkerArray()
		{
			MarkerEntry[] array = new MarkerEntry[Markers().Count];
			((MarkerCollection)Markers()).CopyTo(array);
			return array;
		}

		public void MarkerArray(MarkerEntry[] value)
		{
			markers.Clear();
			foreach (MarkerEntry enumerator in value)
				Markers().Add(enumerator);
		}

		public ISnippetMetadata Metadata()
		{
			return metadata;
		}

		public void Metadata(ISnippetMetadata value)
		{
			((SnippetMetadata)metadata).CopyFrom(value);
		}

		public SnippetMetadata MetadataTyped()
		{
			return (SnippetMetadata)metadata;
		}

		public void MetadataTyped(SnippetMetadata value)
		{
			((SnippetMetadata)metadata).CopyFrom(value);
		}

		/// <summary>
		/// Starts from the description and, if the hint is non-empty, appends a separator and the
		/// hint formatted through Settings.am. The separator is CRLF when there is no owner or the
		/// owner is not editable, otherwise SnippetStrings.a0. Trim then drops edge whitespace;
		/// with an empty description and no owner, the leading CRLF is removed and only the
		/// formatted hint remains.
		/// </summary>
		public string GetDisplayText()
		{
			string text = data.Description();
			if (data.Hint() != null && data.Hint() != string.Empty)
				text = text + ((owner == null || !owner.IsEditable()) ? "\r\n" : SnippetStrings.a0) + string.Format(Settings.am, data.Hint());
			return text.Trim();
		}

		public int Index()
		{
			return index;
		}

		public void Index(int value)
		{
			index = value;
		}

		public object Tag()
		{
			return tag;
		}

		public void Tag(object value)
		{
			tag = value;
		}
	}

	internal class SnippetData : ISnippetData
	{
		private ReferenceCollection references;

		private string name = string.Empty;

		private string description = string.Empty;

		private string category = string.Empty;

		private string hint = string.Empty;
		public SnippetData()
		{
			references = new ReferenceCollection();
		}

		/// <summary>
		/// Copies the four strings, then rebuilds the references: a new entry is created for each
		/// source reference and given its Target. The source's entry objects are never shared.
		/// </summary>
		public void CopyFrom(ISnippetData source)
		{
			Name(source.Name());
			Description(source.Description());
			Category(source.Category());
			Hint(source.Hint());
			references.Clear();
			foreach (IReference enumerator in source.References())
				references.AddReference().Target(enumerator.Target());
		}

		public string Name()
		{
			return name;
		}

		public void Name(string value)
		{
			name = value;
		}

		public string Description()
		{
			return description;
		}

		public void Description(string value)
		{
			description = value;
		}

		public string Category()
		{
			return category;
		}

		public void Category(string value)
		{
			category = value;
		}

		public string Hint()
		{
			return hint;
		}

		public void Hint(string value)
		{
			hint = value;
		}

		public IReferenceList References()
		{
			return references;
		}

		public ReferenceEntry[] ReferenceArray()
		{
			ReferenceEntry[] array = new ReferenceEntry[References().Count];
			((ReferenceCollection)References()).CopyTo(array);
			return array;
		}

		public void ReferenceArray(ReferenceEntry[] value)
		{
			references.Clear();
			foreach (ReferenceEntry enumerator in value)
				references.Add(enumerator);
		}
	}

	/// <summary>
	/// ArrayList whose factory methods create SnippetBlock elements. ImportAt casts, so a foreign
	/// element added through IList throws InvalidCastException.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	internal class ImportCollection : ArrayList, IImportList, IList, ICollection, IEnumerable
	{

		public ImportCollection()
		{
		}

		public IImport AddImport()
		{
			IImport import = new SnippetBlock();
			base.Add(import);
			return import;
		}

		public IImport InsertImport(int index)
		{
			IImport import = new SnippetBlock();
			base.Insert(index, import);
			return import;
		}

		public IImport ImportAt(int index)
		{
			return ((IImport)base[index]);
		}
	}

	/// <summary>
	/// Same pattern as ImportCollection, creating TokenEntry elements.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	internal class TokenCollection : ArrayList, ITokenList, IList, ICollection, IEnumerable
	{

		public TokenCollection()
		{
		}

		public IToken AddToken()
		{
			IToken token = new TokenEntry();
			base.Add(token);
			return token;
		}

		public IToken InsertToken(int index)
		{
			IToken token = new TokenEntry();
			base.Insert(index, token);
			return token;
		}

		public IToken TokenAt(int index)
		{
			return ((IToken)base[index]);
		}
	}

	/// <summary>
	/// Same pattern again, creating MarkerEntry elements.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	internal class MarkerCollection : ArrayList, IMarkerList, IList, ICollection, IEnumerable
	{

		public MarkerCollection()
		{
		}

		public IMarker2 AddMarker()
		{
			IMarker2 marker = new MarkerEntry();
			base.Add(marker);
			return marker;
		}

		public IMarker2 InsertMarker(int index)
		{
			IMarker2 marker = new MarkerEntry();
			base.Insert(index, marker);
			return marker;
		}

		public IMarker2 MarkerAt(int index)
		{
			return ((IMarker2)base[index]);
		}
	}

	internal class SnippetMetadata : ISnippetMetadata
	{
		/// <summary>
		/// Language starts as SnippetStrings.a1; the other three fields start empty.
		/// </summary>
		private string language = SnippetStrings.a1;

		private string shortcut = string.Empty;

		private string tooltip = string.Empty;

		private string hint = string.Empty;

		public SnippetMetadata()
		{
		}

		public void CopyFrom(ISnippetMetadata source)
		{
			Language(source.Language());
			Shortcut(source.Shortcut());
			Tooltip(source.Tooltip());
			Hint(source.Hint());
		}

		public string Language()
		{
			return language;
		}

		public void Language(string value)
		{
			language = value;
		}

		public string Shortcut()
		{
			return shortcut;
		}

		public void Shortcut(string value)
		{
			shortcut = value;
		}

		public string Tooltip()
		{
			return tooltip;
		}

		public void Tooltip(string value)
		{
			tooltip = value;
		}

		public string Hint()
		{
			return hint;
		}

		public void Hint(string value)
		{
			hint = value;
		}
	}

	/// <summary>
	/// The IImport implementation, holding a property list and an extra-property list. Each list
	/// has an array getter and setter used like those on SnippetItem.
	/// </summary>
	internal class SnippetBlock : IImport
	{
		private IPropertyList properties = new PropertyCollection();

		private IExtraPropertyList extraProperties = new ExtraPropertyCollection();

		public SnippetBlock()
		{
		}

		public IPropertyList Properties()
		{
			return properties;
		}

		public PropertyEntry[] PropertyArray()
		{
			PropertyEntry[] array = new PropertyEntry[Properties().Count];
			((PropertyCollection)Properties()).CopyTo(array);
			return array;
		}

		public void PropertyArray(PropertyEntry[] value)
		{
			properties.Clear();
			foreach (PropertyEntry enumerator in value)
				properties.Add(enumerator);
		}

		public IExtraPropertyList ExtraProperties()
		{
			return extraProperties;
		}

		public DefaultPropertyEntry[] ExtraPropertyArray()
		{
			DefaultPropertyEntry[] array = new DefaultPropertyEntry[ExtraProperties().Count];
			((ExtraPropertyCollection)ExtraProperties()).CopyTo(array);
			return array;
		}

		public void ExtraPropertyArray(DefaultPropertyEntry[] value)
		{
			extraProperties.Clear();
			foreach (DefaultPropertyEntry enumerator in value)
				extraProperties.Add(enumerator);
		}
	}

	internal class TokenEntry : IToken
	{
		private string value = string.Empty;
		public TokenEntry()
		{
		}

		public string Value()
		{
			return value;
		}

		public void Value(string value)
		{
			this.value = value;
		}
	}

	internal class MarkerEntry : IMarker2
	{
		private string label = string.Empty;

		private string text = string.Empty;

		public MarkerEntry()
		{
		}

		public string Label()
		{
			return label;
		}

		public void Label(string value)
		{
			label = value;
		}

		public string Text()
		{
			return text;
		}

		public void Text(string value)
		{
			text = value;
		}
	}

	/// <summary>
	/// List of the snippet items directly inside one folder. AddItem and InsertItem give each new
	/// item this list as its owner. ItemAt uses as, so a non-item element yields null and the
	/// display accessors then throw NullReferenceException.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	internal class ItemList : ItemCollection, ISnippetItemList, INodeList, IItemCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private SnippetNodeBase folder;
		public ItemList()
		{
			SetVisible(true);
			SetEnabled(false);
			SetTitle(Settings.al);
		}

		public ItemList(SnippetNodeBase owner)
			: this()
		{
			folder = owner;
		}

		/// <summary>
		/// Names the serializer type that GetData and SetData exchange for this list.
		/// </summary>
		protected override System.Type GetItemType()
		{
			return typeof(ItemListSerializer);
		}

		public ISnippetItem AddItem()
		{
			ISnippetItem item = new SnippetItem(this);
			base.Add(item);
			return item;
		}

		public ISnippetItem InsertItem(int index)
		{
			ISnippetItem item = new SnippetItem(this);
			base.Insert(index, item);
			return item;
		}

		public override IItemCollection GetSubList()
		{
			if (folder == null)
				return null;
			return folder.Owner();
		}

		public override string GetItemKey(int index)
		{
			return this.ItemAt(index).GetDisplayText();
		}

		public override string GetItemText(int index)
		{
			return this.ItemAt(index).Data().Name();
		}

		public override string GetItemName(int index)
		{
			return this.ItemAt(index).Metadata().Hint();
		}

		public override int GetItemImageIndex(int index)
		{
			return this.ItemAt(index).Index();
		}

		public override string GetSubItemText(int index, int subIndex)
		{
			if (subIndex != 0)
				return string.Empty;
			return GetItemText(index);
		}

		public override bool HasSubItem(int index)
		{
			return true;
		}

		/// <summary>
		/// Searches this list only, with no recursion into folders, and matches Data().Hint().
		/// </summary>
		public ISnippetItem FindItem(string value, bool caseSensitive)
		{
			foreach (ISnippetItem enumerator in this)
			{
				if (string.Compare(value, enumerator.Data().Hint(), !caseSensitive) == 0)
					return enumerator;
			}
			return null;
		}

		public override int GetSubItemCount()
		{
			return 1;
		}

		public ISnippetItem ItemAt(int index)
		{
			return base[index] as ISnippetItem;
		}

		public override string GetDescription()
		{
			if (folder == null)
				return string.Empty;
			return folder.GetFullPath();
		}

		public override ImageList Images()
		{
			if (base.Images() == null)
			{
				if (GetSubList() == null)
					return null;
				return GetSubList().Images();
			}
			return base.Images();
		}

		public override void SetImages(ImageList value)
		{
			base.SetImages(value);
		}

		/// <summary>
		/// Wraps this list in an attached serializer, whose Items getter snapshots the current
		/// contents.
		/// </summary>
		public override object GetData()
		{
			return new ItemListSerializer(this);
		}

		public override void SetData(object value)
		{
			((ItemListSerializer)value).Attach(this);
		}
	}

	/// <summary>
	/// Wraps an ItemList for XML. While detached (no list), Items reads and writes the stored
	/// array. Once attached, the getter copies the live list and the setter replaces its contents.
	/// </summary>
	[System.Xml.Serialization.XmlRoot("CodeSnippetCollection")]
	internal class ItemListSerializer
	{
		private ItemList list;

		private SnippetItem[] items;

		public ItemListSerializer()
		{
		}

		public ItemListSerializer(ItemList owner)
			: this()
		{
			list = owner;
		}

		/// <summary>
		/// The list must be set before calling Items, so that the stored array is pushed into it.
		/// If no array was stored, the list is cleared and the foreach over null throws.
		/// </summary>
		public virtual void Attach(ItemList owner)
		{
			list = owner;
			Items(items);
		}

		public SnippetItem[] Items()
		{
			if (list != null)
			{
				SnippetItem[] array = new SnippetItem[list.Count];
				list.CopyTo(array);
				return array;
			}
			return items;
		}

		public void Items(SnippetItem[] value)
		{
			items = value;
			if (list != null)
			{
				list.Clear();
				foreach (SnippetItem enumerator in value)
				{
					list.Add(enumerator);
					// Items deserialized without an owner get their back-reference here, which
					// GetDisplayText reads.
					enumerator.Owner(list);
				}
			}
		}
	}

	/// <summary>
	/// Folder node; its subfolder and item lists are created in the constructor pointing back to
	/// this folder. The owner field is the list that contains this folder.
	/// </summary>
	internal class SnippetFolder : SnippetNodeBase, System.IComparable
	{
		private IFolderList owner;

		private IFolderList folders;

		private ISnippetItemList items;

		private string name = string.Empty;

		private string title = string.Empty;

		private int index = -1;
		public SnippetFolder()
		{
			folders = new FolderCollection(this);
			items = new ItemList(this);
		}

		/// <summary>
		/// Resets back-references after FolderArray adds objects, such as deserialized folders,
		/// whose owner was not set.
		/// </summary>
		protected void RefreshFolders()
		{
			foreach (SnippetNodeBase enumerator in folders)
				enumerator.Owner(folders);
		}

		protected void RefreshItems()
		{
			foreach (ISnippetItem enumerator in items)
				enumerator.Owner(items);
		}

		public SnippetFolder(IFolderList list)
			: this()
		{
			owner = list;
		}

		public virtual int CompareTo(object value)
		{
			if (value is SnippetNodeBase)
				return string.Compare(name, ((SnippetNodeBase)value).Name(), true);
			throw new System.ArgumentException();
		}

		public IFolderList Owner()
		{
			return owner;
		}

		public void Owner(IFolderList value)
		{
			owner = value;
		}

		/// <summary>
		/// Walks from this node to the root through each owner list's Parent, prepending names
		/// joined by SnippetStrings.a2, then adds one trailing separator. Example: folder B inside
		/// root A gives "B", then "A"+a2+"B", then "A"+a2+"B"+a2.
		/// </summary>
		public string GetFullPath()
		{
			string text = string.Empty;
			for (SnippetNodeBase node = this; node != null; node = ((node.Owner() == null) ? null : node.Owner().Parent()))
				text = ((!(text == string.Empty)) ? (node.Name() + SnippetStrings.a2 + text) : node.Name());
			if (text != string.Empty)
				text += SnippetStrings.a2;
			return text;
		}

		public string Name()
		{
			return name;
		}

		public void Name(string value)
		{
			name = value;
		}

		public string Title()
		{
			return title;
		}

		public void Title(string value)
		{
			title = value;
		}

		public int Index()
		{
			return index;
		}

		public void Index(int value)
		{
			index = value;
		}

		/// <summary>
		/// Returns the item list itself when there are no subfolders, so the item list is also
		/// returned when both are empty. Returns the folder list when there are no items. Otherwise
		/// it builds a new SnippetNodeCollection with items first, then folders; adding to that
		/// collection does not change either source list.
		/// </summary>
		public INodeList GetContent()
		{
			if (folders.Count == 0)
				return items;
			if (items.Count == 0)
				return folders;
			INodeList content = new SnippetNodeCollection(this);
			foreach (ISnippetItem enumerator in items)
				content.Add(enumerator);
			foreach (SnippetNodeBase enumerator in folders)
				content.Add(enumerator);
			return content;
		}

		public IFolderList Folders()
		{
			return folders;
		}

		public SnippetFolder[] FolderArray()
		{
			SnippetFolder[] array = new SnippetFolder[Folders().Count];
			((FolderCollection)Folders()).CopyTo(array);
			return array;
		}

		public void FolderArray(SnippetFolder[] value)
		{
			Folders().Clear();
			foreach (SnippetFolder enumerator in value)
				Folders().Add(enumerator);
			RefreshFolders();
		}

		public ISnippetItemList Items()
		{
			return items;
		}

		public SnippetItem[] ItemArray()
		{
			SnippetItem[] array = new SnippetItem[Items().Count];
			((ItemList)Items()).CopyTo(array);
			return array;
		}

		public void ItemArray(SnippetItem[] value)
		{
			Items().Clear();
			foreach (SnippetItem enumerator in value)
				Items().Add(enumerator);
			RefreshItems();
		}
	}

	/// <summary>
	/// List of subfolders under one parent node. GetSubList and GetDescription read through the
	/// parent, and both give null or empty at the root.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	internal class FolderCollection : ItemCollection, IFolderList, INodeList, IItemCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private SnippetNodeBase parent;

		public FolderCollection()
		{
			SetEnabled(false);
			SetTitle(Settings.al);
		}

		public FolderCollection(SnippetNodeBase owner)
			: this()
		{
			parent = owner;
		}

		protected void RefreshParents()
		{
			foreach (SnippetNodeBase enumerator in this)
				enumerator.Owner(this);
		}

		protected override System.Type GetItemType()
		{
			return typeof(FolderListSerializer);
		}

		/// <summary>
		/// Hands the selected folder's content over as the next list; isChanged is true only when
		/// that content is non-empty.
		/// </summary>
		public override void RaiseItemChanged(object sender, ValueChangedEventArgs args)
		{
			if (args.isEnabled && SelectedIndex() >= 0 && SelectedIndex() < Count)
			{
				args.item = FolderAt(SelectedIndex()).GetContent();
				args.isChanged = args.item.Count > 0;
			}
			base.RaiseItemChanged(sender, args);
		}

		public SnippetNodeBase AddFolder()
		{
			SnippetNodeBase folder = new SnippetFolder(this);
			base.Add(folder);
			return folder;
		}

		/// <summary>
		/// Unlike AddFolder, the new folder has no owner until one is set or FolderArray runs
		/// RefreshParents, and GetFullPath stops at it.
		/// </summary>
		public SnippetNodeBase InsertFolder(int index)
		{
			SnippetNodeBase folder = new SnippetFolder();
			base.Insert(index, folder);
			return folder;
		}

		public override string GetItemText(int index)
		{
			return FolderAt(index).Name();
		}

		public override string GetItemName(int index)
		{
			return string.Empty;
		}

		public override int GetItemImageIndex(int index)
		{
			return FolderAt(index).Index();
		}

		public override string GetSubItemText(int index, int subIndex)
		{
			if (subIndex != 0)
				return string.Empty;
			return GetItemText(index);
		}

		public override bool HasSubItem(int index)
		{
			return true;
		}

		public override IItemCollection GetSubList()
		{
			if (parent == null)
				return null;
			return parent.Owner();
		}

		/// <summary>
		/// Depth-first: each folder's items are searched before its subfolders, and the first match
		/// on Data().Hint() wins.
		/// </summary>
		public ISnippetItem FindNode(string value, bool caseSensitive)
		{
			foreach (SnippetNodeBase enumerator in this)
			{
				ISnippetItem item = enumerator.Items().FindItem(value, caseSensitive);
				if (item != null)
					return item;
				item = enumerator.Folders().FindNode(value, caseSensitive);
				if (item != null)
					return item;
			}
			return null;
		}

		public override int GetSubItemCount()
		{
			return 1;
		}

		public override string GetDescription()
		{
			if (parent == null)
				return string.Empty;
			return parent.GetFullPath();
		}

		public SnippetNodeBase Parent()
		{
			return parent;
		}

		public void Parent(SnippetNodeBase value)
		{
			parent = value;
		}

		public SnippetNodeBase FolderAt(int index)
		{
			return base[index] as SnippetNodeBase;
		}

		public SnippetFolder[] FolderArray()
		{
			SnippetFolder[] array = new SnippetFolder[Count];
			CopyTo(array);
			return array;
		}

		/// <summary>
		/// Clears, refills, then points every folder's owner at this list.
		/// </summary>
		public void FolderArray(SnippetFolder[] value)
		{
			Clear();
			foreach (SnippetFolder enumerator in value)
				Add(enumerator);
			RefreshParents();
		}

		public override ImageList Images()
		{
			if (base.Images() == null)
			{
				if (GetSubList() == null)
					return null;
				return GetSubList().Images();
			}
			return base.Images();
		}

		public override void SetImages(ImageList value)
		{
			base.SetImages(value);
		}

		public override object GetData()
		{
			return new FolderListSerializer(this);
		}

		public override void SetData(object value)
		{
			((FolderListSerializer)value).Attach(this);
		}
	}

	/// <summary>
	/// Same attach pattern as ItemListSerializer. In attached mode the setter goes through
	/// FolderArray, which also resets owner links.
	/// </summary>
	[System.Xml.Serialization.XmlRoot("CodeSnippetCollection")]
	internal class FolderListSerializer
	{
		private FolderCollection collection;

		private SnippetFolder[] folders;

		public FolderListSerializer()
		{
		}

		public FolderListSerializer(FolderCollection owner)
			: this()
		{
			collection = owner;
		}

		public virtual void Attach(FolderCollection owner)
		{
			collection = owner;
			// The collection is set first so the stored array reaches it; a null array throws
			// inside FolderArray after the collection was cleared.
			Folders(folders);
		}

		public SnippetFolder[] Folders()
		{
			if (collection == null)
				return folders;
			return collection.FolderArray();
		}

		public void Folders(SnippetFolder[] value)
		{
			folders = value;
			if (collection != null)
				collection.FolderArray(value);
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal class ReferenceCollection : ArrayList, IReferenceList, IList, ICollection, IEnumerable
	{
		public ReferenceCollection()
		{
		}

		public IReference AddReference()
		{
			IReference reference = new ReferenceEntry();
			base.Add(reference);
			return reference;
		}

		public IReference InsertReference(int index)
		{
			IReference reference = new ReferenceEntry();
			base.Insert(index, reference);
			return reference;
		}

		/// <summary>
		/// Uses as, so a non-IReference element gives null rather than throwing as the other typed
		/// accessors do.
		/// </summary>
		public IReference ReferenceAt(int index)
		{
			return base[index] as IReference;
		}
	}

	internal class ReferenceEntry : IReference
	{
		private ReferenceTarget target;
		public ReferenceEntry()
		{
		}

		public ReferenceTarget Target()
		{
			return target;
		}

		public void Target(ReferenceTarget value)
		{
			target = value;
		}
	}

	internal class PropertyEntry : IPropertyEntry
	{
		private string name = string.Empty;

		private string value = string.Empty;

		private string type = string.Empty;

		private string defaultValue = string.Empty;

		/// <summary>
		/// New entries start enabled; every string starts empty.
		/// </summary>
		private bool enabled = true;

		private string description = string.Empty;
		public PropertyEntry()
		{
		}

		public string Name()
		{
			return name;
		}

		public void Name(string value)
		{
			name = value;
		}

		public string Value()
		{
			return value;
		}

		public void Value(string value)
		{
			this.value = value;
		}

		public string Type()
		{
			return type;
		}

		public void Type(string value)
		{
			type = value;
		}

		public string DefaultValue()
		{
			return defaultValue;
		}

		public void DefaultValue(string value)
		{
			defaultValue = value;
		}

		public bool Enabled()
		{
			return enabled;
		}

		public void Enabled(bool value)
		{
			enabled = value;
		}

		public string Description()
		{
			return description;
		}

		public void Description(string value)
		{
			description = value;
		}
	}

	/// <summary>
	/// Adds nothing to PropertyEntry; ExtraPropertyCollection creates it and ExtraPropertyArray is
	/// typed on it.
	/// </summary>
	internal class DefaultPropertyEntry : PropertyEntry, IExtraPropertyEntry, IPropertyEntry
	{
		public DefaultPropertyEntry()
		{
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal class PropertyCollection : ArrayList, IPropertyList, IList, ICollection, IEnumerable
	{

		public PropertyCollection()
		{
		}

		public IPropertyEntry AddProperty()
		{
			IPropertyEntry property = new PropertyEntry();
			base.Add(property);
			return property;
		}

		public IPropertyEntry InsertProperty(int index)
		{
			IPropertyEntry property = new PropertyEntry();
			base.Insert(index, property);
			return property;
		}

		public IPropertyEntry PropertyAt(int index)
		{
			return ((IPropertyEntry)base[index]);
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal class ExtraPropertyCollection : ArrayList, IExtraPropertyList, IList, ICollection, IEnumerable
	{

		public IExtraPropertyEntry AddExtraProperty()
		{
			IExtraPropertyEntry property = new DefaultPropertyEntry();
			base.Add(property);
			return property;
		}

		public IExtraPropertyEntry InsertExtraProperty(int index)
		{
			IExtraPropertyEntry property = new DefaultPropertyEntry();
			base.Insert(index, property);
			return property;
		}

		public IExtraPropertyEntry ExtraPropertyAt(int index)
		{
			return ((IExtraPropertyEntry)base[index]);
		}
		public ExtraPropertyCollection()
		{
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal partial class LineCollection : ArrayList, ILineCollection, IList, ICollection, IEnumerable
	{

		public IFolder AddLine()
		{
			ReswordSet line = new ReswordSet();
			base.Add(line);
			return line;
		}

		public IFolder InsertLine(int index)
		{
			IFolder line = new ReswordSet();
			base.Insert(index, line);
			return line;
		}

		/// <summary>
		/// Returns the index of the first line whose ContainsWord accepts the value, or -1 if none
		/// does or the list is empty.
		/// </summary>
		public int IndexOfLine(string value)
		{
			for (int i = 0; i < Count; i++)
			{
				if (LineAt(i).ContainsWord(value))
					return i;
			}
			return -1;
		}

		public IFolder LineAt(int index)
		{
			return (IFolder)base[index];
		}
		public LineCollection()
		{
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal class SectionCollection : ArrayList, ISectionCollection, IList, ICollection, IEnumerable
	{
		private IScheme scheme;

		private Group group;

		public SectionCollection(Group owner, IScheme scheme)
		{
			this.scheme = scheme;
			group = owner;
		}

		/// <summary>
		/// The new section gets the scheme and this collection, and section.a receives true only
		/// when the group exists and its a29() is true. InsertSection uses the parameterless
		/// Section and passes neither.
		/// </summary>
		public ISection AddSection()
		{
			Section section = new Section(scheme, this);
			section.a(group != null && group.a29());
			base.Add(section);
			return section;
		}

		public ISection InsertSection(int index)
		{
			ISection section = new Section();
			base.Insert(index, section);
			return section;
		}

		/// <summary>
		/// Matches a2q() with ordinal, case-sensitive equality and returns the first hit or null.
		/// </summary>
		public ISection FindSection(string value)
		{
			foreach (ISection enumerator in this)
			{
				if (enumerator.a2q() == value)
					return enumerator;
			}
			return null;
		}

		public ISection SectionAt(int index)
		{
			return (ISection)base[index];
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal partial class EntryCollection : ArrayList, IEntryCollection, IList, ICollection, IEnumerable
	{
		private IScheme scheme;

		public EntryCollection(IScheme owner)
		{
			scheme = owner;
		}

		/// <summary>
		/// AddEntry passes the scheme to the new SyntaxStyle; InsertEntry uses the parameterless
		/// constructor.
		/// </summary>
		public IEntry AddEntry()
		{
			SyntaxStyle style = new SyntaxStyle(scheme);
			base.Add(style);
			return style;
		}

		public IEntry InsertEntry(int index)
		{
			IEntry entry = new SyntaxStyle();
			base.Insert(index, entry);
			return entry;
		}

		/// <summary>
		/// Ordinal, case-sensitive match on Name(); returns the first match or null.
		/// </summary>
		public IEntry FindEntry(string value)
		{
			foreach (IEntry enumerator in this)
			{
				if (enumerator.Name() == value)
					return enumerator;
			}
			return null;
		}

		public IEntry EntryAt(int index)
		{
			return (IEntry)base[index];
		}
	}

	[System.Reflection.DefaultMember("Item")]
	internal partial class GroupCollection : ArrayList, IGroupCollection, IList, ICollection, IEnumerable
	{
		private IScheme scheme;
		public GroupCollection(IScheme owner)
		{
			scheme = owner;
		}

		/// <summary>
		/// AddGroup passes the scheme to the new GroupItem; InsertGroup uses the parameterless
		/// constructor.
		/// </summary>
		public Group AddGroup()
		{
			GroupItem group = new GroupItem(scheme);
			base.Add(group);
			return group;
		}

		public Group InsertGroup(int index)
		{
			Group group = new GroupItem();
			base.Insert(index, group);
			return group;
		}

		/// <summary>
		/// First group whose a25() equals the value under ordinal comparison, or null.
		/// </summary>
		public Group FindGroup(string value)
		{
			foreach (Group enumerator in this)
			{
				if (enumerator.a25() == value)
					return enumerator;
			}
			return null;
		}

		public Group GroupAt(int index)
		{
			return (Group)base[index];
		}
	}
}
