/*
 * Defines two latched commands that pick the symbol comparison mode, Symbol or Word, by passing a
 * SymbolComparisonType to SymbolComparisonAction. Each reports itself latched only when the
 * control's current SymbolComparison equals its own type, so at most one of the pair is latched at
 * a time.
 */
using Devart.IoC;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
    public class SymbolComparisonBySymbolAction : SymbolComparisonAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SymbolComparisonBySymbolAction(TextCompareControl compereControl) : base(compereControl, SymbolComparisonType.Symbol)
        {
        }

        protected override bool IsLatched
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reads the control's live setting, so the latch follows the setting whatever
                // changed it.
                return (base.CompereControl.SymbolComparison == SymbolComparisonType.Symbol);
            }
        }
    }

    public class SymbolComparisonByWordAction : SymbolComparisonAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SymbolComparisonByWordAction(TextCompareControl compereControl) : base(compereControl, SymbolComparisonType.Word)
        {
        }

        protected override bool IsLatched
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (base.CompereControl.SymbolComparison == SymbolComparisonType.Word);
            }
        }
    }
}
