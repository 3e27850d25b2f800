/*
 * Adapts the untyped scalar base to two-argument functions, casting args[0] to T1 and args[1] to
 * T2 and boxing the typed result.
 */
namespace Devart.Data.SQLite
{
  public abstract class SQLiteScalarFunction<T1, T2, TResult> : SQLiteScalarFunction
  {
    protected abstract TResult Execute(T1 arg1, T2 arg2, SQLiteConnection connection);

    public SQLiteScalarFunction()
      : base(2)
    {
    }

    public SQLiteScalarFunction(string name)
      : base(name, 2)
    {
    }

    protected sealed override object Execute(object[] args, SQLiteConnection connection)
    {
      return (object) this.Execute((T1) args[0], (T2) args[1], connection);
    }
  }
}
