using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>A list node of a statement: the items added to it are held by it.</summary>
  public class ExpressionCollection<T> : Expression, IExpressionCollection, IList<T>, ICollection where T : Expression
  {
    private readonly List<T> items = new List<T>();
    private readonly bool keepParents;

    public ExpressionCollection()
      : this(false)
    {
    }

    /// <summary>keepParents: the items stay held by their own lists (a list made only to walk them).</summary>
    public ExpressionCollection(bool keepParents)
    {
      this.keepParents = keepParents;
      ExpressionType = ExpressionType.Join;
    }

    public T this[int index]
    {
      get { return items[index]; }
      set { items[index] = Own(value); }
    }

    Expression IExpressionCollection.this[int index]
    {
      get { return items[index]; }
    }

    public int Count
    {
      get { return items.Count; }
    }

    public bool IsReadOnly
    {
      get { return false; }
    }

    object ICollection.SyncRoot
    {
      get { return ((ICollection)items).SyncRoot; }
    }

    bool ICollection.IsSynchronized
    {
      get { return false; }
    }

    private T Own(T item)
    {
      if (!keepParents && item != null)
        item.ParentExpression = this;
      return item;
    }

    public void Add(T item)
    {
      items.Add(Own(item));
    }

    public bool Replace(Expression oldExpression, Expression newExpression)
    {
      int index = items.IndexOf(oldExpression as T);
      if (index < 0 || !(newExpression is T))
        return false;
      this[index] = (T)newExpression;
      return true;
    }

    public override IEnumerable<Expression> GetParts()
    {
      foreach (T item in items)
        yield return item;
    }

    public void Insert(int index, T item)
    {
      items.Insert(index, Own(item));
    }

    public bool Remove(T item)
    {
      return items.Remove(item);
    }

    public void RemoveAt(int index)
    {
      items.RemoveAt(index);
    }

    public void Clear()
    {
      items.Clear();
    }

    public bool Contains(T item)
    {
      return items.Contains(item);
    }

    public int IndexOf(T item)
    {
      return items.IndexOf(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      items.CopyTo(array, arrayIndex);
    }

    void ICollection.CopyTo(System.Array array, int index)
    {
      ((ICollection)items).CopyTo(array, index);
    }

    public IEnumerator<T> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return items.GetEnumerator();
    }
  }
}
