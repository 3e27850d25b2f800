/*
 * Base for commands that move the active unit to the next or previous change, optionally only to
 * conflicts. Subclasses supply only the IsEnabled rule.
 */
using System.Runtime.CompilerServices;
using Devart.IoC;

namespace Devart.Shell.TextCompare
{
	public abstract class NavigateAction : IAction
	{
		#region CONSTRUCTOR
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NavigateAction(TextCompareControl compareControl, bool isNext, bool onlyConflicts)
		{
			this._compareControl = compareControl;
			this._isNext = isNext;
			this._onlyConflicts = onlyConflicts;
		}
		#endregion

		#region FIELDS
		private readonly TextCompareControl _compareControl;
		private readonly bool _isNext;
		private readonly bool _onlyConflicts;
		#endregion

		#region PROPERTIES

		protected TextCompareControl CompareControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _compareControl; }
		}

		/// <summary>
		/// Availability is delegated entirely to the subclass's IsEnabled.
		/// </summary>
		public bool Enabled
		{
			get { return IsEnabled; }
		}

		public string Description
		{
			get { return "Navigate Action"; }
		}
		#endregion

		protected abstract bool IsEnabled { get; }

		/// <summary>
		/// Reachable only through IAction. It returns false with no active unit; otherwise it hands
		/// the stored direction and conflict filter to NavigateChangeCore and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IAction.Execute(params object[] args)
		{
			if (_compareControl.ActiveUnit != null)
			{
				_compareControl.ActiveUnit.NavigateHelper.NavigateChangeCore(_isNext, true, _onlyConflicts);
				return true;
			}
			else
				return false;
		}
	}
}
