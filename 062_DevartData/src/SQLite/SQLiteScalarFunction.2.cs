/*
 * Adapts the untyped scalar base to one-argument functions: args[0] is cast to T1 and the typed
 * result is boxed for return.
 */
namespace Devart.Data.SQLite
{
  public abstract class SQLiteScalarFunction<T1, TResult> : SQLiteScalarFunction
  {
    protected abstract TResult Execute(T1 arg1, SQLiteConnection connection);

    public SQLiteScalarFunction()
      : base(1)
    {
    }

    public SQLiteScalarFunction(string name)
      : base(name, 1)
    {
    }

    protected sealed override object Execute(object[] args, SQLiteConnection connection)
    {
      return (object) this.Execute((T1) args[0], connection);
    }
  }
}
