using System;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a structure result.
  /// </summary>
  public class StructureResult
  {
    #region Fields
    private BlockScope scope;
    private BlockScope referencedScope;
    private bool isMoved;

    private ITextCompareResults result;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="StructureResult"/> class.
    /// </summary>
    /// <param name="scope">The scope.</param>
    /// <param name="referencedScope">The referenced scope.</param>
    public StructureResult(BlockScope scope, BlockScope referencedScope)
    {
      this.scope = scope;
      this.referencedScope = referencedScope;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets the scope of the block while in collection.
    /// </summary>
    /// <value>The source scope.</value>
    public BlockScope SourceScope
    {
      get { return scope; }
    }

    /// <summary>
    /// Gets the referenced scope.
    /// </summary>
    /// <value>The target scope.</value>
    public BlockScope TargetScope
    {
      get { return referencedScope; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="StructureResult"/> instance is moved.
    /// </summary>
    /// <value><see langword="true"/> if moved; otherwise, <see langword="false"/>.</value>
    public bool IsMoved
    {
      get { return isMoved; }
      set { isMoved = value; }
    }

    /// <summary>
    /// Gets structure state.
    /// </summary>
    /// <value>The state.</value>
    public ComparisonState State
    {
      get
      {
        // Starts at None; an empty result stays None.
        ComparisonState result = ComparisonState.None;
        foreach (ITextBlock textBlock in Results)
        {
          // One differing block state turns the whole structure into Conflict; identical states
          // keep that state.
          if (result != textBlock.State && result != ComparisonState.None)
            result = ComparisonState.Conflict;
          else
            result = textBlock.State;
        }
        return result;
      }
    }

    /// <summary>
    /// Gets the comparison collection result.
    /// </summary>
    /// <value>The results.</value>
    public ITextCompareResults Results
    {
      get { return result; }
      set { result = value; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
      return String.Format("{0} - {1}", SourceScope, TargetScope);
    }

    /// <summary>
    /// Serves as a hash function for a particular type. 
    /// </summary>
    /// <returns>A hash code for the current Object.</returns>
    public override int GetHashCode()
    {
      // The hash comes from the scope text, so two results over the same scopes hash alike
      // whatever their results or move flag.
      return ToString().GetHashCode();
    }
    #endregion
  }
}
