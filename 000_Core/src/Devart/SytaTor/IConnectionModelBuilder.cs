using System;
using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// Builds a connection model from a connection string and parameters.
  /// </summary>
  public interface IConnectionModelBuilder
  {
    Guid Id { get; set; }

    Guid Provider { get; }

    string ConnectionString { get; set; }

    int ExecutionTimeout { get; set; }

    IDictionary<string, object> Parameters { get; }

    IDictionary<string, string> SecuredParameters { get; }

    List<string> GetCredentialsKeys(string connectionString);

    IDataConnectionModel Build();
  }
}
