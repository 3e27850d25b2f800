/*
 * Provides latched actions that set how finely compared text is matched: by line, by word or by
 * symbol. Each subclass fixes one SymbolComparisonType. Execute stores that type in the control's
 * options. Latched reports whether the control's current SymbolComparison equals the subclass's
 * type, and since that property holds one value, at most one of the three is latched at a time.
 */
using System;
using Devart.IoC;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
  public abstract class SymbolComparisonAction : ILatchedAction
  {
    private readonly TextCompareControl compereControl;
    private readonly SymbolComparisonType symbolComparisonType;

    protected abstract System.Boolean IsLatched { get; }
    
    public SymbolComparisonAction(TextCompareControl compereControl, SymbolComparisonType symbolComparisonType)
    {
      this.compereControl = compereControl;
      this.symbolComparisonType = symbolComparisonType;
    }

    protected TextCompareControl CompereControl
    {
      get
      {
        return compereControl;
      }
    }

    /// <summary>
    /// True when at least one visible unit has an editor that is not a stub; false when no units
    /// are visible.
    /// </summary>
    public bool Enabled
    {
      get
      {
        foreach (CompareUnit unit in compereControl.UnitsContainer.VisibleUnits)
          if (!(unit.Editor is IStubTextEditor))
            return true;
        return false;
      }
    }

    #region ILatchedAction Members

    public bool Latched
    {
      get
      {
        return IsLatched;
      }
    }
    #endregion

    #region IAction Members

    public string Description
    {
      get
      {
        return "Symbol Comparison";
      }
    }

    /// <summary>
    /// Stores the mode in the control's options; Latched reads the control's SymbolComparison
    /// property, not the options.
    /// </summary>
    public virtual bool Execute(params object[] args)
    {
      compereControl.Options.SymbolComparison = symbolComparisonType;
      return true;
    }

    #endregion
  }

  public class SymbolComparisonByLineAction : SymbolComparisonAction
  {
    public SymbolComparisonByLineAction(TextCompareControl compereControl)
      : base(compereControl, SymbolComparisonType.Line)
    {
    }

    protected override bool IsLatched
    {
      get
      {
        return CompereControl.SymbolComparison == SymbolComparisonType.Line;
      }
    }
  }

  public class SymbolComparisonBySymbolAction : SymbolComparisonAction
  {
    public SymbolComparisonBySymbolAction(TextCompareControl compereControl)
      : base(compereControl, SymbolComparisonType.Symbol)
    {
    }

    protected override bool IsLatched
    {
      get
      {
        return CompereControl.SymbolComparison == SymbolComparisonType.Symbol;
      }
    }
  }

  public class SymbolComparisonByWordAction : SymbolComparisonAction
  {
    public SymbolComparisonByWordAction(TextCompareControl compereControl)
      : base(compereControl, SymbolComparisonType.Word)
    {
    }

    protected override bool IsLatched
    {
      get
      {
        return CompereControl.SymbolComparison == SymbolComparisonType.Word;
      }
    }
  }
}
