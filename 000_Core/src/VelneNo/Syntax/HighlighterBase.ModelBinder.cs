namespace VelneNo.Syntax
{
  /// <summary>
  /// HighlighterBase's names that ModelBinder and DocumentBinding call and it does not declare
  /// itself: ro()/rp() are BeginUpdate()/EndUpdate(), b7()/b8() GetRules()/SetRules(), cb()/cc()
  /// GetCurrentState()/SetCurrentState(), GetBinder()/SetBinder() CreateMemento()/RestoreMemento()
  /// (a ModelBinder holding the scheme and state).
  /// </summary>
  internal partial class HighlighterBase
  {
    public int ro()
    {
      return this.BeginUpdate();
    }

    public int rp()
    {
      return this.EndUpdate();
    }

    public IScheme b7()
    {
      return this.GetRules();
    }

    public void b8(IScheme value)
    {
      this.SetRules(value);
    }

    public int cb()
    {
      return this.GetCurrentState();
    }

    public void cc(int value)
    {
      this.SetCurrentState(value);
    }

    public object GetBinder()
    {
      return this.CreateMemento();
    }

    public void SetBinder(object binder)
    {
      this.RestoreMemento(binder);
    }
  }
}
