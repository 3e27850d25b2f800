/*
 * Adapts the untyped aggregate base to a zero-argument aggregate with a typed TResult accumulator:
 * the sealed overrides unbox the stored object, call the typed Step or Complete, and box the
 * result back.
 */
namespace Devart.Data.SQLite
{
  public abstract class SQLiteAggregateFunction<TResult> : SQLiteAggregateFunction
  {
    protected abstract void Step(SQLiteConnection connection, ref TResult contextData);

    protected abstract TResult Complete(SQLiteConnection connection, TResult contextData);

    /// <summary>
    /// An argument count of 0 means the args array is never read.
    /// </summary>
    public SQLiteAggregateFunction()
      : base(0)
    {
    }

    public SQLiteAggregateFunction(string name)
      : base(name, 0)
    {
    }

    protected sealed override void Step(object[] args, SQLiteConnection connection, ref object contextData)
    {
      TResult contextData1 = default (TResult);
      if (contextData != null)
        contextData1 = (TResult) contextData;
      this.Step(connection, ref contextData1);
      // For a value-type TResult, changes to the local copy would be lost before the next row
      // unless they are boxed back here.
      contextData = (object) contextData1;
    }

    protected sealed override object Complete(SQLiteConnection connection, object contextData)
    {
      // When no step ran, contextData is null; the accumulator then starts from its default.
      TResult contextData1 = default (TResult);
      if (contextData != null)
        contextData1 = (TResult) contextData;
      return (object) this.Complete(connection, contextData1);
    }
  }
}
