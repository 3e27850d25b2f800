/*
 * Toggles synchronized scrolling between compare panes and reports, as its latched state, whether
 * synchronization is on.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	public class SynchronizeScrollbarsAction : ILatchedAction
	{
		private readonly TextCompareControl _compareControl;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SynchronizeScrollbarsAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		public bool Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				foreach (CompareUnit unit in _compareControl.UnitsContainer.VisibleUnits)
				{
					if (!(unit.Editor is IStubTextEditor))
						return true;
				}
				return false;
			}
		}

		public bool Latched
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Latched only when synchronization is possible, some visible unit has a non-stub
				// editor, and synchronization is currently on.
				return _compareControl.CanSynchronizeScrollbars &&
					Enabled && _compareControl.IsSynchronizeScrollbars;
			}
		}

		public String Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "Synchronize Scrollbars action"; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Execute(params object[] args)
		{
			// Because Latched already requires CanSynchronizeScrollbars, this condition reduces to
			// synchronization being unavailable. In that case a warning is shown if a message
			// service exists and nothing changes; otherwise the option is set to the opposite of
			// the current state.
			if (!Latched && !_compareControl.CanSynchronizeScrollbars)
			{
				IMessageService service = _compareControl.GetService<IMessageService>();
				if (service != null)
					service.ShowWarning(_compareControl, "Scrollbar synchronization is inaccessible when word wrap is on");
			}
			else
				_compareControl.Options.EnableScrollSynchronization = !_compareControl.IsSynchronizeScrollbars;
			return true;
		}
	}
}
