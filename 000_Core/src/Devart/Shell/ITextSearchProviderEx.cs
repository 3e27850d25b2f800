namespace Devart.Shell
{
  /// <summary>A search provider whose walk over its targets can be restarted or moved.</summary>
  public interface ITextSearchProviderEx
  {
    /// <summary>Starts the walk over the targets anew.</summary>
    void Reset();

    /// <summary>Makes the given target the current one; false when the provider does not hold it.</summary>
    bool ChangeTarget(ITextSearchProvider newTarget);
  }
}
