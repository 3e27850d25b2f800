/*
 * Saves and reapplies which styles a StyleCollection holds and in what order. Capture stores the
 * current items, and Attach binds a collection and refills it from them.
 */
namespace VelneNo.Editor
{
  internal class StyleCollectionState
  {
    private StyleCollection collection;
    private StyleColorEditor[] items;

    public StyleCollectionState()
    {
    }

    public StyleCollectionState(
      StyleCollection collection)
      : this()
    {
      this.collection = collection;
    }

    public virtual void Capture()
    {
      if (this.collection == null)
        return;
      this.items = this.Snapshot();
    }

    public virtual void Attach(StyleCollection collection)
    {
      this.collection = collection;
      this.Restore(this.items);
    }

    /// <summary>
    /// The array holds the same objects GetStyleAt returns, not copies, so later changes to those
    /// objects show through it.
    /// </summary>
    public StyleColorEditor[] Snapshot()
    {
      if (this.collection != null)
      {
        StyleColorEditor[] result = new StyleColorEditor[this.collection.Count];
        for (int i = 0; i < this.collection.Count; ++i)
          result[i] = this.collection.GetStyleAt(i);
        return result;
      }
      return this.items;
    }

    /// <summary>
    /// Clears the bound collection first, so afterwards it holds exactly these styles.
    /// </summary>
    public void Restore(StyleColorEditor[] styles)
    {
      this.items = styles;
      if (this.collection == null)
        return;
      this.collection.Clear();
      foreach (StyleColorEditor style in styles)
        this.collection.AddStyleItem(style);
    }
  }
}
