using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// What a connection is locked for (IDataConnectionSupport.LockConnection): the database the
  /// locked connection is switched to, and the names of the lockers that hold it. Its setters
  /// return the context itself, so that it is filled in one expression.
  /// </summary>
  public class LockConnectionContext
  {
    private readonly List<string> lockers = new List<string>();

    public LockConnectionContext()
    {
    }

    public LockConnectionContext(IIocContainer container)
    {
      Container = container;
    }

    public IIocContainer Container { get; private set; }

    /// <summary>The database to run in; null or empty keeps the connection's own database.</summary>
    public string Database { get; private set; }

    public IList<string> Lockers
    {
      get { return lockers; }
    }

    public LockConnectionContext SetDatabase(string database)
    {
      Database = database;
      return this;
    }

    /// <summary>The given database, or the connection's current one when none is given.</summary>
    public LockConnectionContext SetDatabase(string database, IDataConnectionSupport connectionSupport)
    {
      Database = string.IsNullOrEmpty(database) && connectionSupport != null ? connectionSupport.Database : database;
      return this;
    }

    public LockConnectionContext SetDatabase(IDataConnectionSupport connectionSupport)
    {
      return SetDatabase(null, connectionSupport);
    }

    public LockConnectionContext AddLocker(string locker)
    {
      if (!string.IsNullOrEmpty(locker) && !lockers.Contains(locker))
        lockers.Add(locker);
      return this;
    }

    public LockConnectionContext AddLockers(params string[] names)
    {
      foreach (string name in names)
        AddLocker(name);
      return this;
    }
  }
}
