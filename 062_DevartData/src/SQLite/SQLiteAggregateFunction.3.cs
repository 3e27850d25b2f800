/*
 * Adapts the untyped aggregate base to a one-argument aggregate, casting each row's argument to T1
 * and keeping a boxed TResult accumulator between rows.
 */
namespace Devart.Data.SQLite
{
  public abstract class SQLiteAggregateFunction<T1, TResult> : SQLiteAggregateFunction
  {
    protected abstract void Step(T1 arg1, SQLiteConnection connection, ref TResult contextData);

    protected abstract TResult Complete(SQLiteConnection connection, TResult contextData);

    public SQLiteAggregateFunction()
      : base(1)
    {
    }

    public SQLiteAggregateFunction(string name)
      : base(name, 1)
    {
    }

    protected sealed override void Step(object[] args, SQLiteConnection connection, ref object contextData)
    {
      TResult contextData1 = default (TResult);
      if (contextData != null)
        contextData1 = (TResult) contextData;
      // GetParameters yields int for 16- and 32-bit values and long for 64-bit ones, so a T1 that
      // doesn't match throws InvalidCastException, as does an SQL NULL cast to a value-type T1.
      this.Step((T1) args[0], connection, ref contextData1);
      contextData = (object) contextData1;
    }

    protected sealed override object Complete(SQLiteConnection connection, object contextData)
    {
      // Gets null when no step ran for the group; the accumulator then starts from its default.
      return (object) this.Complete(connection, contextData == null ? default (TResult) : (TResult) contextData);
    }
  }
}
