/*
 * Follows window activation to decide what the property browser shows. Activating another window
 * makes it the candidate and starts an 800 ms timer. Activating the browser's own window stops the
 * timer and updates at once. Each update reads the candidate's selection and returns early if a
 * hash of the window and selected objects is unchanged. Otherwise it rebuilds the visible
 * PropertyBrowserTarget list, the anchor and the boxed Targets, then raises TargetChanged. A
 * selected component inside a non-empty site container expands to every component of that
 * container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.Shell.Core.Interfaces.PropertyBrowser;
using Devart.Shell.Core.Extensions;

namespace Devart.Shell
{
	internal class TargetTracker : IDisposable
	{
		private IWindow _targetCandidate;
		private readonly PropertyBrowserWindow _window;
		private readonly System.Windows.Forms.Timer _timer;
		/// <summary>
		/// XOR of the window's hash and the item hashes of the last applied selection; it starts at
		/// 0.
		/// </summary>
		private int _contextHash;

		private readonly List<object> _targets = new List<object>();
		private readonly List<PropertyBrowserTarget> _targetItems = new List<PropertyBrowserTarget>();
		private PropertyBrowserTarget _anchor;

		public TargetTracker(PropertyBrowserWindow window)
		{
			_window = window;
			ServiceManager.Windows.WindowActivated += Windows_WindowActivated;
			// Seeds the candidate with the currently active window, so the first update has a
			// source.
			_targetCandidate = ServiceManager.Windows.ActiveWindow;

			_timer = new System.Windows.Forms.Timer { Enabled = false, Interval = 800 };
			_timer.Tick += Timer_Tick;
		}

		public void Dispose()
		{
			ServiceManager.Windows.WindowActivated -= Windows_WindowActivated;
			_timer.Stop();
			_timer.Dispose();
		}

		public event EventHandler TargetChanged;

		public List<object> Targets => _targets;

		public List<PropertyBrowserTarget> TargetItems => _targetItems;

		public PropertyBrowserTarget Anchor
		{
			get => _anchor;
			private set => _anchor = value;
		}

		private void TryUpdateTarget()
		{
			if (ServiceManager.IsUnloading)
				return;

			// After a successful check the timer keeps running, so the selection is polled every
			// 800 ms while the browser is visible. The timer stops only when the browser is hidden
			// or the candidate exposes no items source.
			if (_window.Window.Visible && _targetCandidate is IPropertyBrowserItemsSource ui)
			{
				var (adapter, objects) = GetSelectionFromItemsSource(ui.SelectedObjects);

				var contextHash = GetContextHash(_targetCandidate, objects);
				// XOR ignores order: selecting A then B hashes the same as B then A, so reordering
				// alone triggers no rebuild.
				if (_contextHash == contextHash)
					return;

				AssignTargets(adapter, objects);
				// This must follow AssignTargets because it copies boxes from the freshly built
				// _targetItems.
				SyncPatternTargets();

				_contextHash = contextHash;
				TargetChanged?.Invoke(this, EventArgs.Empty);
			}
			else
			{
				_timer.Stop();
			}
		}

		private void AssignTargets(IPropertyBrowserItemAdapter itemAdapter, object anchor)
		{
			_targetItems.Clear();
			// The list and anchor are reset first, so a null selection leaves both empty.
			Anchor = null;

			if (anchor != null)
			{
				var container = GetContainerContext(anchor);
				Anchor = container == null ? AddComplexTargets(itemAdapter, anchor) :
					AddContainerTargets(itemAdapter, container);
			}
		}

		private IComponent GetContainerContext(object anchor)
		{
			var target = anchor;

			// When the enumerable's Count() is 1, its First() item is tested instead, so a
			// one-item selection can still resolve to a component.
			if (anchor is System.Collections.IEnumerable enumerable && enumerable.Count() == 1)
				target = enumerable.First();
			
			// A result of null sends AssignTargets to AddComplexTargets, which lists only the
			// selection itself.
			if (target is IComponent component && component.Site?.Container.Components.Count > 0)
				return component;

			return null;
		}

		private PropertyBrowserTarget AddContainerTargets(IPropertyBrowserItemAdapter itemAdapter, IComponent container)
		{
			PropertyBrowserTarget anchor = null;

			foreach (IComponent component in container.Site.Container.Components)
			{
				var target = new PropertyBrowserTarget(itemAdapter, component);
				// The anchor is set only if the selected component itself is visible; otherwise
				// its siblings are listed and nothing is preselected.
				if (component == container && target.Visible)
					anchor = target;

				AddTarget(target);
			}

			return anchor;
		}

		private PropertyBrowserTarget AddComplexTargets(IPropertyBrowserItemAdapter itemAdapter, object anchor)
		{
			if (anchor is System.Collections.IEnumerable enumerable)
			{
				foreach (var item in enumerable)
					AddTarget(new PropertyBrowserTarget(itemAdapter, item));
			}
			else
			{
				AddTarget(new PropertyBrowserTarget(itemAdapter, anchor));
			}

			// An anchor exists only for exactly one visible target; for example, three items with
			// two visible give a null anchor.
			return _targetItems.Count == 1 ? _targetItems[0] : null;
		}

		private void AddTarget(PropertyBrowserTarget target)
		{
			// Hidden targets are left out of both the dropdown and Targets.
			if (target.Visible)
				_targetItems.Add(target);
		}

		private void Windows_WindowActivated(IWindow window)
		{
			if (window == _window.Window)
			{
				// The candidate is kept, so the last other active window stays the source while
				// the browser has focus.
				_timer.Stop();
				TryUpdateTarget();
			}
			else
			{
				_targetCandidate = window;
				_timer.Start();
			}
		}

		private (IPropertyBrowserItemAdapter ItemAdapter, object Anchor) GetSelectionFromItemsSource(object selection)
		{
			// An adapter provides its own SelectedObjects as the anchor; any other selection is
			// used as-is, with no adapter.
			if (selection is IPropertyBrowserItemAdapter adapter)
				return (adapter, adapter.SelectedObjects);

			return (null, selection);
		}

		private void SyncPatternTargets()
		{
			Targets.Clear();

			foreach (var target in _targetItems)
				Targets.Add(target.GetBox());
		}

		private int GetContextHash(IWindow context, object anchor)
		{
			var hash = context.GetHashCode();

			if (anchor is System.Collections.IEnumerable enumerable)
			{
				foreach (var item in enumerable)
					hash ^= item.GetHashCode();
			}
			else if (anchor != null)
			{
				hash ^= anchor.GetHashCode();
			}

			return hash;
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			TryUpdateTarget();
		}
	}
}
