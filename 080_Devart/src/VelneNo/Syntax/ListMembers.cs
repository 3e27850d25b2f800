/*
 * Holds the data behind a member list and the helpers that fill it and look up positions.
 * MemberDetail and ListMember hold the text for one entry; ListMember builds its description from
 * a selected child, its signature and its own text. ListMembersCollection stores ListMember
 * entries and maps them to item text, keys and sub-item columns, with show flags that decide which
 * columns appear. The two surrogate classes are XML-root types that either hold values on their
 * own or, once attached, read and write straight through to a live collection or string list.
 * ListBuilder adds entries to a collection, drops repeats by image index and name for non-root
 * collections, and asks event listeners for objects and text; NodeTracker keeps a root highlight
 * run and a stack of nested runs that are searched by point.
 */
namespace VelneNo.Syntax
{
  using System;
  using System.Collections;
  using System.Drawing;
  using System.Reflection;
  using System.Runtime.CompilerServices;
  using System.Xml.Serialization;

  /// <summary>
  /// One overload or variant of a member: modifiers, return type, name, suffix and an optional
  /// description, all starting as empty strings rather than null.
  /// </summary>
  internal class MemberDetail : IMemberDetail
  {
    private string modifiers;
    private string suffix;
    private string returnType;
    private string name;
    private string description;
    private MemberSource source;

    public MemberDetail()
    {
      this.modifiers = string.Empty;
      this.suffix = string.Empty;
      this.returnType = string.Empty;
      this.name = string.Empty;
      this.description = string.Empty;
    }

    [SpecialName]
    public string GetSuffix()
    {
      return this.suffix;
    }

    [SpecialName]
    public void SetSuffix(string value)
    {
      this.suffix = value;
    }

    [SpecialName]
    public string GetName()
    {
      return this.name;
    }

    [SpecialName]
    public void SetName(string value)
    {
      this.name = value;
    }

    [SpecialName]
    public string GetReturnType()
    {
      return this.returnType;
    }

    [SpecialName]
    public void SetReturnType(string value)
    {
      this.returnType = value;
    }

    [SpecialName]
    public string GetModifiers()
    {
      return this.modifiers;
    }

    [SpecialName]
    public void SetModifiers(string value)
    {
      this.modifiers = value;
    }

    /// <summary>
    /// An explicit description wins; only an empty one falls back to modifiers, name and suffix
    /// joined by single spaces. Each join is trimmed, so empty parts leave no stray spaces:
    /// modifiers "", name "Foo", suffix "(int)" gives "Foo (int)", and modifiers "static" with the
    /// same name and suffix gives "static Foo (int)".
    /// </summary>
    [SpecialName]
    public virtual string GetDescription()
    {
      if (!(this.description != string.Empty))
        return ((this.GetModifiers() + " " + this.GetName()).Trim() + " " + this.GetSuffix()).Trim();
      else
        return this.description;
    }

    [SpecialName]
    public virtual void SetDescription(string value)
    {
      this.description = value;
    }

    [SpecialName]
    public MemberSource GetSource()
    {
      return this.source;
    }

    [SpecialName]
    public void SetSource(MemberSource value)
    {
      this.source = value;
    }
  }

  internal partial class ListMember : IListMember, IComparable
  {
    /// <summary>
    /// The collection this entry belongs to; GetDisplayName and GetDescription read its
    /// serialization and editable state.
    /// </summary>
    private IListMembers owner;
    private string label;
    private string name;
    private string displayName;
    private string description;
    private string typeName;
    /// <summary>
    /// Raised by ListBuilder.IsNewEntry each time a repeat of this entry's name and image index is
    /// seen.
    /// </summary>
    private int depth;
    private bool hasDetails;
    private string signature;
    /// <summary>
    /// Both indexes start at -1, meaning no image and no selected child.
    /// </summary>
    private int imageIndex;
    /// <summary>
    /// Selects one of the children; GetDescription uses it and GetDisplayName skips its prefix and
    /// suffix while it is 0 or more.
    /// </summary>
    private int childIndex;
    private object tag;
    private string category;
    private IMemberDetail[] children;
    public ListMember()
    {
      this.category = string.Empty;
      this.label = string.Empty;
      this.name = string.Empty;
      this.displayName = string.Empty;
      this.description = string.Empty;
      this.typeName = string.Empty;
      this.signature = string.Empty;
      this.imageIndex = -1;
      this.childIndex = -1;
    }

    public ListMember(IListMembers owner)
      : this()
    {
      this.owner = owner;
    }

    public virtual void Reset()
    {
    }

    public virtual string GetLabel(bool full)
    {
      return this.label;
    }

    public virtual string GetSignatureText()
    {
      return this.signature;
    }

    /// <summary>
    /// Orders entries by name, ignoring case, so "count" and "Count" compare as equal; any value
    /// that is not an IListMember throws ArgumentException.
    /// </summary>
    public virtual int CompareTo(object value)
    {
      if (value is IListMember)
      {
        return string.Compare(this.name, ((IListMember) value).GetName(), true);
      }
      throw new ArgumentException();
    }

    [SpecialName]
    public IListMembers GetOwner()
    {
      return this.owner;
    }

    [SpecialName]
    public void SetOwner(IListMembers value)
    {
      this.owner = value;
    }

    [SpecialName]
    public string GetName()
    {
      return this.name;
    }

    [SpecialName]
    public void SetName(string value)
    {
      this.name = value;
    }

    /// <summary>
    /// The display name falls back to the plain name when it is empty. Prefix and suffix are added
    /// only when no child is selected, an owner is set and that owner reports that it supports
    /// serialization. The owner is cast to ItemCollection for that check, so an owner of any other
    /// type throws InvalidCastException.
    /// </summary>
    [SpecialName]
    public virtual string GetDisplayName()
    {
      var str = (this.displayName != string.Empty) ? this.displayName : this.GetName();
      if (this.childIndex >= 0 || this.owner == null || !((ItemCollection) this.owner).SupportsSerialization()) return str;
      return SnippetStrings.DisplayNamePrefix + str + SnippetStrings.DisplayNameSuffix;
    }

    [SpecialName]
    public virtual void SetDisplayName(string value)
    {
      this.displayName = value;
    }

    [SpecialName]
    public string GetTypeName()
    {
      return this.typeName;
    }

    [SpecialName]
    public void SetTypeName(string value)
    {
      this.typeName = value;
    }

    /// <summary>
    /// Takes the first source that has text. First comes the selected child's return type, used
    /// only when childIndex is within the children array. Next, for entries with details, comes the
    /// signature, joined to the description with the separator if the owner is editable or with a
    /// line break otherwise. Last comes the bare description. With no child selected, signature
    /// "int Foo()" and description "Adds", a non-editable owner gives "int Foo()\r\nAdds".
    /// </summary>
    [SpecialName]
    public virtual string GetDescription()
    {
      if (this.children != null && this.childIndex >= 0 && this.childIndex < this.children.Length)
      {
        var str = this.children[this.childIndex].GetReturnType();
        if (str != string.Empty)
          return str;
      }
      if (this.hasDetails)
      {
        if (this.description != null && this.description != string.Empty)
          return (this.GetSignatureText() + (this.owner != null && this.owner.IsEditable() ? SnippetStrings.DescriptionSeparator : "\r\n")
                 + this.description).Trim();
        else
          return this.GetSignatureText();
      }
      else
        return this.description;
    }

    [SpecialName]
    public virtual void SetDescription(string value)
    {
      this.description = value;
    }

    [SpecialName]
    public int GetImageIndex()
    {
      return this.imageIndex;
    }

    [SpecialName]
    public void SetImageIndex(int value)
    {
      this.imageIndex = value;
    }

    [SpecialName]
    public string GetCategory()
    {
      return this.category;
    }

    [SpecialName]
    public void SetCategory(string value)
    {
      this.category = value;
    }

    [SpecialName]
    public object GetTag()
    {
      return this.tag;
    }

    [SpecialName]
    public void SetTag(object value)
    {
      this.tag = value;
    }

    [SpecialName]
    public virtual string GetLabel()
    {
      return this.GetLabel(true);
    }

    [SpecialName]
    public virtual void SetLabel(string value)
    {
      this.label = value;
    }

    [SpecialName]
    public virtual IMemberDetail[] GetChildren()
    {
      return this.children;
    }

    [SpecialName]
    public virtual void SetChildren(IMemberDetail[] value)
    {
      this.children = value;
    }

    /// <summary>
    /// Returns a new array each time, so replacing its elements does not change the entry; null
    /// children give null.
    /// </summary>
    [SpecialName]
    public MemberDetail[] GetDetailChildren()
    {
      if (this.children != null)
      {
        var x = new MemberDetail[this.children.Length];
        this.children.CopyTo((Array) x, 0);
        return x;
      }
      else
        return null;
    }

    [SpecialName]
    public void SetDetailChildren(MemberDetail[] value)
    {
      this.children = value;
    }

    [SpecialName]
    public int GetDepth()
    {
      return this.depth;
    }

    [SpecialName]
    public void SetDepth(int value)
    {
      this.depth = value;
    }

    [SpecialName]
    public bool GetHasDetails()
    {
      return this.hasDetails;
    }

    [SpecialName]
    public void SetHasDetails(bool value)
    {
      this.hasDetails = value;
    }

    [SpecialName]
    public string GetSignature()
    {
      return this.signature;
    }

    [SpecialName]
    public void SetSignature(string value)
    {
      this.signature = value;
    }

    [SpecialName]
    public int GetChildIndex()
    {
      return this.childIndex;
    }

    [SpecialName]
    public void SetChildIndex(int value)
    {
      this.childIndex = value;
    }
  }

  [DefaultMember("Item")]
  internal partial class ListMembersCollection : ItemCollection, IListMembers, IItemCollection, IList, ICollection, IEnumerable
  {
    private bool showDescriptions;
    private bool showFields;
    private bool showProperties;
    private bool showInherited;
    /// <summary>
    /// Descriptions, fields and properties start shown, inherited members start hidden, and the
    /// collection starts editable.
    /// </summary>
    public ListMembersCollection()
    {
      this.showDescriptions = true;
      this.showFields = true;
      this.showProperties = true;
      this.SetEditable(true);
    }

    /// <summary>
    /// Tells the base collection to serialize through ListMembersSurrogate, which matches GetData
    /// and SetData below.
    /// </summary>
    protected override Type GetItemType()
    {
      return typeof(ListMembersSurrogate);
    }

    public override string GetItemText(int index)
    {
      return this.GetMember(index).GetName();
    }

    public override string GetItemName(int index)
    {
      return this.GetMember(index).GetName();
    }

    public override int GetItemImageIndex(int index)
    {
      return this.GetMember(index).GetImageIndex();
    }

    /// <summary>
    /// The key is the entry's full description when descriptions are shown, and empty otherwise.
    /// </summary>
    public override string GetItemKey(int index)
    {
      if (this.showDescriptions)
        return this.GetMember(index).GetDescription();
      else
        return string.Empty;
    }

    /// <summary>
    /// Casts whatever the base indexer holds, so the collection must contain only IListMember
    /// items.
    /// </summary>
    public IListMember GetMember(int index)
    {
      return (IListMember) base[index];
    }

    /// <summary>
    /// New entries get this collection as owner, so their display name and description follow its
    /// state.
    /// </summary>
    public virtual IListMember CreateMember()
    {
      return new ListMember((IListMembers) this);
    }

    /// <summary>
    /// Creates and appends in one step; the caller then fills in the returned entry.
    /// </summary>
    public IListMember AddMember()
    {
      var member = this.CreateMember();
      this.Add((object) member);
      return member;
    }

    public virtual IListMember InsertMember(int index)
    {
      var member = this.CreateMember();
      this.Insert(index, (object) member);
      return member;
    }

    /// <summary>
    /// Columns 0 to 4 map to category, type name, display name, label and description; any other
    /// column gives an empty string.
    /// </summary>
    public override string GetSubItemText(int index, int column)
    {
      switch (column)
      {
        case 0:
          return this.GetMember(index).GetCategory();
        case 1:
          return this.GetMember(index).GetTypeName();
        case 2:
          return this.GetMember(index).GetDisplayName();
        case 3:
          return this.GetMember(index).GetLabel();
        case 4:
          return this.GetMember(index).GetDescription();
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// Column 2 is always present; columns 0, 1 and 3 follow the fields, properties and inherited
    /// flags, and every other column is reported as absent.
    /// </summary>
    public override bool HasSubItem(int column)
    {
      switch (column)
      {
        case 0:
          return this.showFields;
        case 1:
          return this.showProperties;
        case 2:
          return true;
        case 3:
          return this.showInherited;
        default:
          return false;
      }
    }

    public virtual void EnableDescriptions()
    {
      this.SetShowDescriptions(true);
    }

    public virtual void HideInherited()
    {
      this.SetShowInherited(false);
    }

    public virtual void EnableFields()
    {
      this.SetShowFields(true);
    }

    public virtual void EnableProperties()
    {
      this.SetShowProperties(true);
    }

    [SpecialName]
    public override int GetSubItemCount()
    {
      return 4;
    }

    [SpecialName]
    public bool GetShowFields()
    {
      return this.showFields;
    }

    [SpecialName]
    public void SetShowFields(bool value)
    {
      this.showFields = value;
    }

    [SpecialName]
    public bool GetShowProperties()
    {
      return this.showProperties;
    }

    [SpecialName]
    public void SetShowProperties(bool value)
    {
      this.showProperties = value;
    }

    [SpecialName]
    public bool GetShowInherited()
    {
      return this.showInherited;
    }

    [SpecialName]
    public void SetShowInherited(bool value)
    {
      this.showInherited = value;
    }

    [SpecialName]
    public bool GetShowDescriptions()
    {
      return this.showDescriptions;
    }

    [SpecialName]
    public void SetShowDescriptions(bool value)
    {
      this.showDescriptions = value;
    }

    [SpecialName]
    public IListMember GetItemAt(int index)
    {
      return this.GetMember(index);
    }

    /// <summary>
    /// Each call returns a new surrogate tied to this collection, so reading its values reads the
    /// current state of the collection.
    /// </summary>
    [SpecialName]
    public override object GetData()
    {
      return new ListMembersSurrogate(this);
    }

    /// <summary>
    /// The value must be a ListMembersSurrogate; attaching it copies its stored members and flags
    /// into this collection.
    /// </summary>
    [SpecialName]
    public override void SetData(object value)
    {
      ((ListMembersSurrogate) value).Attach(this);
    }
  }

  /// <summary>
  /// Serialization form of ListMembersCollection. With no owner it keeps every value in its own
  /// fields, which is how it is filled through the parameterless constructor; with an owner each
  /// getter reads the collection and each setter writes through to it.
  /// </summary>
  [XmlRoot("ListMembersCollection")]
  internal class ListMembersSurrogate
  {
    private bool showMethods;
    private bool showDescriptions;
    private bool showFields;
    private bool showProperties;
    private bool showInherited;
    private ListMembersCollection owner;
    private ListMember[] members;

    public ListMembersSurrogate()
    {
    }

    public ListMembersSurrogate(ListMembersCollection owner)
      : this()
    {
      this.owner = owner;
    }

    /// <summary>
    /// The owner is set first so that each following setter pushes the stored value into the
    /// collection. SetMembers clears the collection before adding the stored members, so earlier
    /// entries are replaced rather than merged.
    /// </summary>
    public virtual void Attach(ListMembersCollection owner)
    {
      this.owner = owner;
      this.SetMembers(this.members);
      this.SetShowDescriptions(this.showDescriptions);
      this.SetShowFields(this.showFields);
      this.SetShowProperties(this.showProperties);
      this.SetShowInherited(this.showInherited);
      this.SetShowMethods(this.showMethods);
    }

    /// <summary>
    /// Maps onto the owner's visibility rather than onto a collection flag of its own.
    /// </summary>
    [SpecialName]
    public bool GetShowMethods()
    {
      if (this.owner == null)
        return this.showMethods;
      else
        return this.owner.IsVisible();
    }

    [SpecialName]
    public void SetShowMethods(bool value)
    {
      this.showMethods = value;
      if (this.owner != null)
        this.owner.SetVisible(value);
    }

    [SpecialName]
    public bool GetShowDescriptions()
    {
      if (this.owner == null)
        return this.showDescriptions;
      else
        return this.owner.GetShowDescriptions();
    }

    [SpecialName]
    public void SetShowDescriptions(bool value)
    {
      this.showDescriptions = value;
      if (this.owner != null)
        this.owner.SetShowDescriptions(value);
    }

    [SpecialName]
    public bool GetShowFields()
    {
      if (this.owner == null)
        return this.showFields;
      else
        return this.owner.GetShowFields();
    }

    [SpecialName]
    public void SetShowFields(bool value)
    {
      this.showFields = value;
      if (this.owner != null)
        this.owner.SetShowFields(value);
    }

    [SpecialName]
    public bool GetShowProperties()
    {
      if (this.owner == null)
        return this.showProperties;
      else
        return this.owner.GetShowProperties();
    }

    [SpecialName]
    public void SetShowProperties(bool value)
    {
      this.showProperties = value;
      if (this.owner != null)
        this.owner.SetShowProperties(value);
    }

    [SpecialName]
    public bool GetShowInherited()
    {
      if (this.owner == null)
        return this.showInherited;
      else
        return this.owner.GetShowInherited();
    }

    [SpecialName]
    public void SetShowInherited(bool value)
    {
      this.showInherited = value;
      if (this.owner != null)
        this.owner.SetShowInherited(value);
    }

    /// <summary>
    /// When attached, copies the owner's current items into a new array sized to its Count; when
    /// detached, returns the stored array as is.
    /// </summary>
    [SpecialName]
    public ListMember[] GetMembers()
    {
      if (this.owner != null)
      {
        var arr = new ListMember[this.owner.Count];
        this.owner.CopyTo((Array) arr);
        return arr;
      }
      else
        return this.members;
    }

    /// <summary>
    /// Clears the owner even when the value is null, so setting null on an attached surrogate
    /// empties the collection.
    /// </summary>
    [SpecialName]
    public void SetMembers(ListMember[] value)
    {
      this.members = value;
      if (this.owner == null)
        return;
      this.owner.Clear();
      if (value == null)
        return;
      foreach (var member in value)
        this.owner.Add((object) member);
    }
  }

  /// <summary>
  /// Root-level member list; ListBuilder treats it as a root owner, so it is never checked for
  /// repeats and its entries never get details.
  /// </summary>
  internal class RootListMembers : ListMembersCollection, IRootListMembers, IListMembers, IItemCollection, IList, ICollection, IEnumerable
  {
    public RootListMembers()
    {
    }

    /// <summary>
    /// Only an editable root list reports serialization support, which is also what makes
    /// ListMember display names get their prefix and suffix.
    /// </summary>
    protected internal override bool SupportsSerialization()
    {
      return this.IsEditable();
    }
  }

  /// <summary>
  /// Same detached-or-attached pattern as ListMembersSurrogate, for a single text value held in a
  /// StringValueList.
  /// </summary>
  [XmlRoot("QuickInfoCollection")]
  internal class QuickInfoSurrogate
  {
    private StringValueList list;
    private string text;

    public QuickInfoSurrogate()
    {
    }

    public QuickInfoSurrogate(StringValueList list)
      : this()
    {
      this.list = list;
    }

    /// <summary>
    /// Setting the list first lets SetText push the stored text into it.
    /// </summary>
    public virtual void Attach(StringValueList list)
    {
      this.list = list;
      this.SetText(this.text);
    }

    [SpecialName]
    public string GetText()
    {
      if (this.list == null)
        return this.text;
      else
        return this.list.Value();
    }

    [SpecialName]
    public void SetText(string value)
    {
      this.text = value;
      if (this.list != null)
        this.list.SetValue(value);
    }
  }

  /// <summary>
  /// Passed to object request handlers; the handler fills Value and Kind, and ListBuilder ignores
  /// Kind unless Value is non-null.
  /// </summary>
  internal class ObjectRequestEventArgs : EventArgs
  {
    public object Target;
    public string Name;
    public object Value;
    public RequestKind Kind;

    public ObjectRequestEventArgs(object target, string name)
    {
      this.Target = target;
      this.Name = name;
    }
  }

  /// <summary>
  /// Passed to text request handlers; whatever the handler leaves in Text is returned to the
  /// caller.
  /// </summary>
  internal class TextRequestEventArgs : EventArgs
  {
    public object Target;
    public string Name;
    public string Text;

    public TextRequestEventArgs(object target, string name)
    {
      this.Target = target;
      this.Name = name;
    }
  }

  internal partial class NodeTracker : INodeTracker
  {
    /// <summary>
    /// Always set by the constructor, so GetRoot never returns null; Select casts it to
    /// HighlightRunRoot.
    /// </summary>
    private HighlightRun root;
    /// <summary>
    /// Runs pushed while moving into nested runs; the top is the current run.
    /// </summary>
    private ArrayList stack;
    private IComparer comparer;

    public NodeTracker()
    {
      this.stack = new ArrayList();
      this.root = new HighlightRunRoot();
      this.comparer = (IComparer) new NodeTracker.PointOrderComparer();
    }

    public void SelectInRectangle(Rectangle rect)
    {
      ((HighlightRunRoot) this.root).Select(rect, this.comparer);
    }

    public void SelectInBounds(int left, int top, int right, int bottom, EditAction action)
    {
      ((HighlightRunRoot) this.root).Select(left, top, right, bottom, this.comparer);
    }

    public void Push(HighlightRun run)
    {
      this.stack.Add((object) run);
    }

    /// <summary>
    /// Returns null on an empty stack. If the top item is not a HighlightRun, null is returned and
    /// that item stays on the stack.
    /// </summary>
    public HighlightRun Pop()
    {
      var run = this.stack.Count <= 0 ? (HighlightRun) null : this.stack[this.stack.Count - 1] as HighlightRun;
      if (run != null)
        this.stack.RemoveAt(this.stack.Count - 1);
      return run;
    }

    public void Sort(IComparer comparer)
    {
      this.GetRoot().Sort(comparer);
    }

    /// <summary>
    /// Empties both the root's runs and the stack, so GetCurrent falls back to the root afterward.
    /// </summary>
    public void Reset()
    {
      this.root.Clear();
      this.stack.Clear();
    }

    /// <summary>
    /// Walks down from the root, asking each run for the child that holds the position, until no
    /// child is found. The last run reached is returned, so the result is at least the root.
    /// </summary>
    public HighlightRun FindDeepest(object position, IComparer comparer)
    {
      var current = this.GetRoot();
      HighlightRun found = null;
      for (; current != null; current = current.FindChild(position, comparer))
        found = current;
      return found;
    }

    [SpecialName]
    public HighlightRun GetRoot()
    {
      return this.root;
    }

    /// <summary>
    /// An empty stack means the root is current.
    /// </summary>
    [SpecialName]
    public HighlightRun GetCurrent()
    {
      if (this.stack.Count <= 0)
        return this.root;
      else
        return this.stack[this.stack.Count - 1] as HighlightRun;
    }

    /// <summary>
    /// Compares a run's start point with a Point: first by row (Y), then by column (X). Run start
    /// (5,3) against point (2,3) gives Y difference 0, then X difference 3, so the run sorts after
    /// the point.
    /// </summary>
    private class PointOrderComparer : IComparer
    {
      public int Compare(object x, object y)
      {
        var point = ((HighlightRun) x).GetRange().GetStart();
        var point2 = (Point) y;
        var result = point.Y - point2.Y;
        if (result == 0)
          result = point.X - point2.X;
        return result;
      }
    }
  }

  /// <summary>
  /// Case-insensitive comparison of the ToString text of any two objects.
  /// </summary>
  internal class IgnoreCaseComparer : IComparer
  {
    public int Compare(object x, object y)
    {
      return string.Compare(x.ToString(), y.ToString(), true);
    }

    /// <summary>
    /// Compares only as many characters as the shorter string has, so "Con" and "Console" compare
    /// as 0 and either one counts as a prefix of the other.
    /// </summary>
    public int ComparePrefix(object x, object y)
    {
      var str1 = x.ToString();
      var str2 = y.ToString();
      return string.Compare(str1, 0, str2, 0, Math.Min(str1.Length, str2.Length), true);
    }

    /// <summary>
    /// The lookup result counts only if the index is inside the list and the item there matches the
    /// text by ComparePrefix. Typing "wri" finds a match at an item such as "WriteLine", and an
    /// index at or past Count returns false.
    /// </summary>
    public bool TryFindIndex(VelneNo.Common.GeometryHelper list, string text, out int index)
    {
      list.FindIndex(text, out index, (IComparer) this);
      if (index >= 0 && index < list.Count)
        return this.ComparePrefix((object) text, list[index].ToString()) == 0;
      else
        return false;
    }
  }

  /// <summary>
  /// ToString returns only the name, so IgnoreCaseComparer sorts and matches these pairs by name.
  /// </summary>
  internal class NameIndexPair
  {
    public string Name;
    public int Index;

    public NameIndexPair(string name, int index)
    {
      this.Name = name;
      this.Index = index;
    }

    public override string ToString()
    {
      return this.Name;
    }
  }

  /// <summary>
  /// Base list provider: fills member collections, keeps track of entries already added and
  /// forwards object and text lookups to event handlers. Most lookup methods are overridable hooks
  /// that return empty results here.
  /// </summary>
  internal class ListBuilder : IListProvider
  {
    private bool isRoot;
    private INodeTracker owner;
    private ArrayList children;
    private Hashtable flags;
    /// <summary>
    /// Entries added to non-root collections during the current build, keyed by BuildKey; BuildList
    /// and RebuildFrom clear it.
    /// </summary>
    private Hashtable entries;
    /// <summary>
    /// One args object of each kind is reused for every raise instead of being allocated each time.
    /// </summary>
    private ObjectRequestEventArgs objectRequestArgs;
    private TextRequestEventArgs textRequestArgs;
    private ObjectRequestEventHandler objectRequest;
    private TextRequestEventHandler textRequest;
    private bool enabled;

    public ListBuilder(bool isRoot, INodeTracker owner)
    {
      this.enabled = true;
      this.isRoot = isRoot;
      this.owner = owner;
      this.children = new ArrayList();
      this.entries = new Hashtable();
      this.flags = new Hashtable();
      this.objectRequestArgs = new ObjectRequestEventArgs((object) null, string.Empty);
      this.textRequestArgs = new TextRequestEventArgs((object) null, string.Empty);
    }

    /// <summary>
    /// Keys join image index and name, so name "Foo" with image 3 gives "3|Foo" and the same name
    /// with another image is a different entry.
    /// </summary>
    protected virtual object BuildKey(string name, int imageIndex)
    {
      return (object) (imageIndex.ToString() + "|" + name);
    }

    /// <summary>
    /// Root collections skip the check and accept every entry. For other collections an existing
    /// key means a repeat; with countDuplicate set, the existing entry's depth goes up by one
    /// instead of a second entry being added.
    /// </summary>
    protected virtual bool IsNewEntry(IListMembers members, string name, int imageIndex, bool countDuplicate)
    {
      if (this.IsRootOwner(members))
        return true;
      var existing = this.entries[this.BuildKey(name, imageIndex)];
      if (existing != null && countDuplicate)
      {
        var member = (IListMember) existing;
        member.SetDepth(member.GetDepth() + 1);
      }
      return existing == null;
    }

    /// <summary>
    /// Details are kept only for non-root collections, and only those are recorded in entries,
    /// which matches IsNewEntry never checking root collections.
    /// </summary>
    protected virtual IListMember CreateEntry(IListMembers members, string name, int imageIndex, bool hasDetails)
    {
      var member = members.AddMember();
      member.SetName(name);
      member.SetImageIndex(imageIndex);
      member.SetHasDetails(hasDetails && this.IsNestedOwner(members));
      if (!this.IsRootOwner(members))
        this.entries[this.BuildKey(name, imageIndex)] = (object) member;
      return member;
    }

    protected virtual bool IsRootOwner(IListMembers members)
    {
      return members is IRootListMembers;
    }

    protected virtual bool IsNestedOwner(IListMembers members)
    {
      return !(members is IRootListMembers);
    }

    protected virtual void AssignIndex(IListMember member, int index)
    {
      member.SetChildIndex(index);
    }

    /// <summary>
    /// Gives every member of the collection the same child index, which selects that child in each
    /// member's description.
    /// </summary>
    protected virtual void AssignIndexes(IListMembers members, int index)
    {
      var enumerator = members.GetEnumerator();
      while (enumerator.MoveNext())
      {
        var current = (IListMember) enumerator.Current;
        this.AssignIndex(current, index);
      }
    }

    protected virtual void BuildEntries(HighlightRun run, Point position, IListMembers members, IList items, object target, string name, RequestKind kind, ref int index)
    {
    }

    protected virtual object ResolveValue(string text, HighlightRun run, Point position, int depth)
    {
      return (object) null;
    }

    public virtual object ResolveDefault(string text, HighlightRun run, Point position)
    {
      return this.ResolveValue(text, run, position, 0);
    }

    /// <summary>
    /// The shared args are reset before each raise so that a value left by the previous request
    /// cannot be returned. A result counts only when a handler sets a non-null Value; otherwise, or
    /// with no handlers, kind is None and null is returned.
    /// </summary>
    public virtual object RaiseObjectRequest(HighlightRun run, Point position, object target, string name, out RequestKind kind)
    {
      if (this.objectRequest != null)
      {
        this.objectRequestArgs.Target = target;
        this.objectRequestArgs.Name = name;
        this.objectRequestArgs.Value = (object) null;
        this.objectRequestArgs.Kind = RequestKind.None;
        this.objectRequest((object) this, this.objectRequestArgs);
        if (this.objectRequestArgs.Value != null)
        {
          kind = this.objectRequestArgs.Kind;
          return this.objectRequestArgs.Value;
        }
      }
      kind = RequestKind.None;
      return null;
    }

    /// <summary>
    /// Text is reset to empty before the raise, so a handler that sets nothing yields an empty
    /// string.
    /// </summary>
    public virtual string RaiseTextRequest(IListMembers members, HighlightRun run, object target, string name, bool full)
    {
      if (this.textRequest != null)
      {
        this.textRequestArgs.Target = target;
        this.textRequestArgs.Name = name;
        this.textRequestArgs.Text = string.Empty;
        this.textRequest((object) this, this.textRequestArgs);
        return this.textRequestArgs.Text;
      }
      else
        return string.Empty;
    }

    public virtual object GetHoverInfo(string text, HighlightRun run, ref string name, ref Point start, ref Point end, out RequestKind kind)
    {
      kind = RequestKind.None;
      return (object) null;
    }

    public virtual object GetTooltipInfo(string text, HighlightRun run, ref string name, ref Point start, ref Point end, out RequestKind kind)
    {
      kind = RequestKind.None;
      return (object) null;
    }

    /// <summary>
    /// The defaults mean nothing was found: index -1, count 0, kind None.
    /// </summary>
    public virtual object GetSelectionRange(string text, HighlightRun run, ref string name, ref Point start, ref Point end, out int index, out int count, out RequestKind kind)
    {
      index = -1;
      count = 0;
      kind = RequestKind.None;
      return (object) null;
    }

    /// <summary>
    /// Clears the entry keys first, so repeats are counted only within one build.
    /// </summary>
    public virtual void BuildList(HighlightRun run, Point position, IListMembers members, object target, string name, RequestKind kind, ref int index)
    {
      this.entries.Clear();
      IList items = (IList) new ArrayList();
      this.BuildEntries(run, position, members, items, target, name, kind, ref index);
    }

    public virtual void PrepareEntries(IListMembers members, object target, string name, RequestKind kind)
    {
    }

    /// <summary>
    /// Order matters: entries are cleared before PrepareEntries can record new ones, and indexes
    /// are assigned last, after the collection has been filled.
    /// </summary>
    public virtual void RebuildFrom(IListMembers members, object target, string name, int index, RequestKind kind)
    {
      this.entries.Clear();
      this.PrepareEntries(members, target, name, kind);
      this.AssignIndexes(members, index);
    }

    public virtual object ResolveAtPoint(string text, HighlightRun run, Point position)
    {
      return this.ResolveValue(text, run, position, 0);
    }

    /// <summary>
    /// The list ends up holding only the given run, and 0 is its index.
    /// </summary>
    public virtual int FillSingle(HighlightRun run, ElementList list)
    {
      list.Clear();
      list.Add((object) run);
      return 0;
    }

    public virtual void AddChild(INodeTracker child)
    {
      this.children.Add((object) child);
    }

    public virtual bool RemoveChild(INodeTracker child)
    {
      var index = this.children.IndexOf((object) child);
      if (index >= 0)
        this.children.RemoveAt(index);
      return index >= 0;
    }

    /// <summary>
    /// Hashtable.Add throws ArgumentException if the name is already present, so a flag must be
    /// removed before it can be added again.
    /// </summary>
    public virtual void AddFlag(string name, bool value)
    {
      this.flags.Add((object) name, (object) value);
    }

    public virtual bool RemoveFlag(string name)
    {
      if (this.flags.Contains((object) name))
      {
        this.flags.Remove((object) name);
        return true;
      }
      else
        return false;
    }

    public virtual INodeList FindItem(string name)
    {
      return null;
    }

    [SpecialName]
    public bool GetEnabled()
    {
      return this.enabled;
    }

    [SpecialName]
    public void SetEnabled(bool value)
    {
      this.enabled = value;
    }

    [SpecialName]
    public bool IsRoot()
    {
      return this.isRoot;
    }

    [SpecialName]
    public INodeTracker GetOwner()
    {
      return this.owner;
    }

    [SpecialName]
    public IList GetChildren()
    {
      return (IList) this.children;
    }

    [SpecialName]
    public Hashtable GetFlags()
    {
      return this.flags;
    }

    /// <summary>
    /// Synchronized locks the instance for the call, so adding and removing handlers from different
    /// threads cannot lose an update.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    [SpecialName]
    public void AddObjectRequest(ObjectRequestEventHandler handler)
    {
      this.objectRequest += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    [SpecialName]
    public void RemoveObjectRequest(ObjectRequestEventHandler handler)
    {
      this.objectRequest -= handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    [SpecialName]
    public void AddTextRequest(TextRequestEventHandler handler)
    {
      this.textRequest += handler;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    [SpecialName]
    public void RemoveTextRequest(TextRequestEventHandler handler)
    {
      this.textRequest -= handler;
    }
  }
}
