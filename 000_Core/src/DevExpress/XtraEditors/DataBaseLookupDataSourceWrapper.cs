using System;
using System.Collections;

namespace DevExpress.XtraEditors
{
  /// <summary>
  /// The rows the server lookup binds to (DataBaseLookupHelper): the placeholder row that holds typed text first, then
  /// the rows of the helper's collection (InnerList) as they stand now. The wrapper reads through; it is read only.
  /// </summary>
  public class DataBaseLookupDataSourceWrapper : IList
  {
    private readonly IList innerList;
    private readonly object emptyNodeValue;

    public DataBaseLookupDataSourceWrapper(IList dataSource, object emptyNodeValue, string valueMember, string displayMember)
    {
      if (dataSource == null)
        throw new ArgumentNullException("dataSource");
      innerList = dataSource;
      this.emptyNodeValue = emptyNodeValue;
      ValueMember = valueMember;
      DisplayMember = displayMember;
    }

    /// <summary>The helper's own rows, without the placeholder.</summary>
    public IList InnerList
    {
      get { return innerList; }
    }

    /// <summary>The member of a row that the lookup takes as its value.</summary>
    public string ValueMember { get; private set; }

    /// <summary>The member of a row that the lookup shows.</summary>
    public string DisplayMember { get; private set; }

    public int Count
    {
      get { return innerList.Count + 1; }
    }

    public object this[int index]
    {
      get { return index == 0 ? emptyNodeValue : innerList[index - 1]; }
      set { throw new NotSupportedException(); }
    }

    public bool IsReadOnly
    {
      get { return true; }
    }

    public bool IsFixedSize
    {
      get { return false; }
    }

    public object SyncRoot
    {
      get { return innerList.SyncRoot; }
    }

    public bool IsSynchronized
    {
      get { return false; }
    }

    public bool Contains(object value)
    {
      return IndexOf(value) >= 0;
    }

    public int IndexOf(object value)
    {
      if (Equals(value, emptyNodeValue))
        return 0;
      int index = innerList.IndexOf(value);
      return index < 0 ? -1 : index + 1;
    }

    public IEnumerator GetEnumerator()
    {
      yield return emptyNodeValue;
      foreach (object row in innerList)
        yield return row;
    }

    public void CopyTo(Array array, int index)
    {
      foreach (object row in this)
        array.SetValue(row, index++);
    }

    int IList.Add(object value)
    {
      throw new NotSupportedException();
    }

    void IList.Clear()
    {
      throw new NotSupportedException();
    }

    void IList.Insert(int index, object value)
    {
      throw new NotSupportedException();
    }

    void IList.Remove(object value)
    {
      throw new NotSupportedException();
    }

    void IList.RemoveAt(int index)
    {
      throw new NotSupportedException();
    }
  }
}
