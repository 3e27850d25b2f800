using System;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// A model read from the server could not be bound.
  /// </summary>
  public class BindServerModelsException : RepositoryException
  {
    /// <summary>A reader found no model to bind a row to.</summary>
    public BindServerModelsException()
      : base(null, null)
    {
    }

    public BindServerModelsException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
