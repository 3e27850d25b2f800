/*
 * Base for latched commands that switch the control's symbol comparison mode. Each subclass fixes
 * one SymbolComparisonType and reports itself latched when the control is in that mode.
 */
using System.Runtime.CompilerServices;
using Devart.IoC;

namespace Devart.Shell.TextCompare
{
	public abstract class SymbolComparisonAction : ILatchedAction
	{
		private readonly TextCompareControl _compereControl;
		private readonly SymbolComparisonType _symbolComparisonType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SymbolComparisonAction(TextCompareControl compereControl,
			SymbolComparisonType symbolComparisonType)
		{
			_compereControl = compereControl;
			_symbolComparisonType = symbolComparisonType;
		}

		protected TextCompareControl CompereControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _compereControl; }
		}

		/// <summary>
		/// Enabled if at least one visible unit has a real editor rather than a stub; with no
		/// visible units it is disabled.
		/// </summary>
		public bool Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				foreach (CompareUnit unit in _compereControl.UnitsContainer.VisibleUnits)
				{
					if (!(unit.Editor is IStubTextEditor))
						return true;
				}
				return false;
			}
		}

		protected abstract bool IsLatched { get; }

		public bool Latched
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return IsLatched; }
		}

		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Symbol Comparison"; }
		}

		/// <summary>
		/// Writes the mode into Options even when it is already active, and always returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool Execute(params object[] args)
		{
			_compereControl.Options.SymbolComparison = _symbolComparisonType;
			return true;
		}
	}
}
