namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a symbol comparison by line action.
  /// </summary>
  public class SymbolComparisonByLineAction : SymbolComparisonAction
  {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolComparisonByLineAction"/> class.
    /// </summary>
    /// <param name="compereControl">The compare control.</param>
    public SymbolComparisonByLineAction(TextCompareControl compereControl)
      : base(compereControl, SymbolComparisonType.ByLine)
    {
    }
    #endregion

    protected override bool IsLatched
    {
      // Shown as latched while the control compares line by line.
      get { return this.CompereControl.SymbolComparison == SymbolComparisonType.ByLine; }
    }
  }
}
