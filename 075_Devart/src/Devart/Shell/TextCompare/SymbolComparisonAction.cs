using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a symbol comparison action.
  /// </summary>
  public abstract class SymbolComparisonAction : ILatchedAction
  {
    #region Fields
    private readonly TextCompareControl compereControl;
    private readonly SymbolComparisonType symbolComparisonType;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolComparisonAction"/> class.
    /// </summary>
    /// <param name="compereControl">The compare control.</param>
    /// <param name="symbolComparisonType">Type of the symbol comparison.</param>
    public SymbolComparisonAction(TextCompareControl compereControl, SymbolComparisonType symbolComparisonType)
    {
      this.compereControl = compereControl;
      this.symbolComparisonType = symbolComparisonType;
    }
    #endregion

    #region Properties
    protected TextCompareControl CompereControl
    {
      get { return compereControl; }
    }

    /// <summary>
    /// Gets a value indicating whether <see cref="SymbolComparisonAction"/> is enabled.
    /// </summary>
    /// <value><see langword="true"/> if enabled; otherwise, <see langword="false"/>.</value>
    public bool Enabled
    {
      get
      {
        // The comparison mode only matters when at least one visible pane holds a real editor
        // rather than a stub.
        foreach (CompareUnit unit in compereControl.UnitsContainer.VisibleUnits)
        {
          if (!(unit.Editor is IStubTextEditor))
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Gets a value indicating whether <see cref="SymbolComparisonAction"/> is latched.
    /// </summary>
    /// <value><see langword="true"/> if latched; otherwise, <see langword="false"/>.</value>
    public bool Latched
    {
      get { return IsLatched; }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    public string Description
    {
      get { return "Symbol Comparison"; }
    }

    /// <summary>
    /// Derived actions say which comparison type they represent as checked.
    /// </summary>
    protected abstract bool IsLatched { get;}
    #endregion

    #region Methods
    /// <summary>
    /// Executes a symbol comparison action.
    /// </summary>
    /// <param name="args">The action arguments.</param>
    public virtual bool Execute(params object[] args)
    {
      // Writes the option rather than the control; the latched state is read back from the
      // control, so a derived action's check stays in step.
      compereControl.Options.SymbolComparison = this.symbolComparisonType;
      return true;
    }
    #endregion

  }
}
