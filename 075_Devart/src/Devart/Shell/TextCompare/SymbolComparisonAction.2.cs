/*
 * Latched actions selecting symbol comparison by word or by symbol. Each passes its
 * SymbolComparisonType to the base and is latched while the control's current type equals it.
 */
namespace Devart.Shell.TextCompare
{
  public class SymbolComparisonByWordAction : SymbolComparisonAction
  {
    public SymbolComparisonByWordAction(TextCompareControl compereControl)
      : base(compereControl, SymbolComparisonType.ByWord)
    {
    }

    /// <summary>
    /// Read from the control on each query, so only one of the two actions is latched at a time.
    /// </summary>
    protected override bool IsLatched
    {
      get { return CompereControl.SymbolComparison == SymbolComparisonType.ByWord; }
    }
  }

  public class SymbolComparisonBySymbolAction : SymbolComparisonAction
  {
    public SymbolComparisonBySymbolAction(TextCompareControl compereControl)
      : base(compereControl, SymbolComparisonType.BySymbol)
    {
    }

    protected override bool IsLatched
    {
      get { return CompereControl.SymbolComparison == SymbolComparisonType.BySymbol; }
    }
  }
}
