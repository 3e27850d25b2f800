using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>A provider's test of whether two connection strings sign in as the same login to the same server.</summary>
  public interface IConnectionStringComparer
  {
    /// <summary>Values in <paramref name="defaultValues"/> stand for the keys that a connection string leaves out.</summary>
    bool CompareLogins(string connectionString1, string connectionString2, IDictionary<string, object> defaultValues = null);
  }
}
