using System;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// A model read from the server could not be bound.
  /// </summary>
  public class BindServerModelsException : RepositoryException
  {
    public BindServerModelsException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
