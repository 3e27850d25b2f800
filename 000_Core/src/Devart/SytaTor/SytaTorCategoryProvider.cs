using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The base of a database provider's connection categories: kept in the storage under a node named after the provider's id.
  /// </summary>
  public abstract class SytaTorCategoryProvider : CategoryProvider
  {
    protected SytaTorCategoryProvider(Guid providerId)
      : base(providerId.ToString("B"))
    {
      ProviderId = providerId;
    }

    /// <summary>The id of the database provider whose connections the categories mark.</summary>
    public Guid ProviderId { get; private set; }
  }
}
