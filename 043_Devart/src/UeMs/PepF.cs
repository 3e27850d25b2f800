/*
 * Customizes DevExpress grid and progress-bar editors, and tracks elapsed task time for a
 * ProgressControl. The progress-bar view info skips the value-change animation when the new value
 * converts to position zero, and jumps straight there instead. ProgressTimeTracker owns a
 * Stopwatch that task events and the control's ElapsedEnabled flag start, pause, resume and reset;
 * it pushes the formatted elapsed text to the control. ProgressGridControl registers a GridView
 * registrator whose paint style wraps the look-and-feel style. That wrapper delegates every member
 * except view-info creation, which returns a ProgressGridViewInfo. Before a data source change,
 * the control clears the animation items on those view infos.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using Devart.SytaTor.Controls;
using System;
using System.Diagnostics;

namespace UeMs
{
	internal class AnimatedProgressBarViewInfo : ProgressBarViewInfo {
		public AnimatedProgressBarViewInfo (RepositoryItem ownerItem): base (ownerItem) {}
		protected override void OnEditValueChanged (object val) {
			// A zero position stops any running animation and applies the value at once; otherwise
			// the base handler would animate toward zero.
			if (((AnimatedRepositoryItemProgressBar)Item).ConvertToPosition(EditValue) == 0) {
				StopValueChangeAnimation ();
				UpdatePosition (EditValue);
				UpdateDisplayText ();
			}
			else
				base.OnEditValueChanged (val);
		}
	}
	internal class AnimatedRepositoryItemProgressBar : RepositoryItemProgressBar {
		public override string EditorTypeName => "SytaTorProgressBarControl";
		/// <summary>
		/// Gives the view info the integer position that the base ConvertValue produces, so it can
		/// test for zero.
		/// </summary>
		public int ConvertToPosition (object value) => ConvertValue (value);
	}
	internal class ProgressTimeTracker {
		private Stopwatch stopwatch;
		private ProgressControl progressControl;
		public ProgressTimeTracker (ProgressControl control) {
			this.progressControl = control;
			stopwatch = new Stopwatch ();
		}
		public void UpdateElapsedTime () {
			// The text is rebuilt from the stopwatch on each call, so callers must invoke this
			// repeatedly to refresh the display.
			progressControl.PepO (FormatElapsed (stopwatch.Elapsed));
		}
		public void OnPauseChanged (TaskViewModel task) {
			// While paused, zepD always receives false, whatever task.CanSkip is.
			if (progressControl.IsPaused)
				progressControl.zepD (false);
			else
				progressControl.zepD (task.CanSkip);
		}
		public void OnStatusChanged (TaskViewModel task) {
			// The stopwatch starts only for a Started task and only when elapsed tracking is
			// enabled.
			if (task.Status == TaskState.Started && (progressControl.ElapsedEnabled && !stopwatch.IsRunning))
				stopwatch.Start ();
			// zepD gets true only when fepe allows it and the task is both Started and skippable.
			if (progressControl.fepe ())
				progressControl.zepD (task.Status == TaskState.Started && task.CanSkip);
		}
		public void OnPositionChanged (TaskViewModel task) {
			// A zero or negative position leaves the bar untouched.
			if (task.Position > 0)
				progressControl.UpdateProgressBar (task);
		}
		public void Start () {
			// Unlike Reset, Pause and Resume, this ignores ElapsedEnabled.
			if (!stopwatch.IsRunning) stopwatch.Start ();
		}
		public void Reset () {
			// After a reset the elapsed time is zero, so FormatElapsed returns CompareSR.NA until
			// time accrues again.
			if (progressControl.ElapsedEnabled) {
				stopwatch.Stop ();
				stopwatch.Reset ();
			}
		}
		public void Pause () {
			if (progressControl.ElapsedEnabled)
				stopwatch.Stop ();
		}
		public void Resume () {
			if (progressControl.ElapsedEnabled)
				stopwatch.Start ();
		}

		private static string FormatElapsed (TimeSpan timeSpan) {
			// Zero time and spans of two or more days give NA; for example, 75 seconds gives "01
			// min  15 sec", and 1 day 3 hours gives "1 days  03 hours".
			if (timeSpan == TimeSpan.Zero || timeSpan.Days > 1)
				return Devart.SytaTor.CompareSR.NA;
			if (timeSpan.Days > 0)
				return string.Format ("{0} days  {1:0#} hours", timeSpan.Days, timeSpan.Hours);
			if (timeSpan.Hours > 0)
				return string.Format ("{0:0#} hours  {1:0#} min", timeSpan.Hours, timeSpan.Minutes);
			return timeSpan.Minutes > 0 ? string.Format ("{0:0#} min  {1:0#} sec", timeSpan.Minutes, timeSpan.Seconds) : string.Format ("{0:0#} sec", timeSpan.Seconds);
		}
	}
	internal class ProgressGridControl : GridControl {
		protected override void RegisterAvailableViewsCore (InfoCollection collection) {
			// The custom registrator is added after the borders, so GridView views get the
			// wrapping paint style.
			RegisterBorders (collection);
			collection.Add (new ProgressGridInfoRegistrator ());
		}
		protected override void OnDataSourceChanging () {
			// Each ProgressGridViewInfo drops its animation items before the base reacts to the
			// new source.
			for (var i = 0; i < ViewCollection.Count; i++) {
				if (ViewCollection [i].ViewInfo is ProgressGridViewInfo progressGridViewInfo)
					progressGridViewInfo.RemoveAnimationItems ();
			}
			base.OnDataSourceChanging ();
		}
	
		private class ProgressGridInfoRegistrator : GridInfoRegistrator {
			public override string ViewName => "GridView";
			public override ViewPaintStyle PaintStyleByLookAndFeel (DevExpress.LookAndFeel.UserLookAndFeel ull, string name) {
				return new ProgressGridPaintStyle (base.PaintStyleByLookAndFeel (ull, name) as GridPaintStyle);
			}
		}

		private class ProgressGridPaintStyle : GridPaintStyle {
			private readonly GridPaintStyle inner;
			public ProgressGridPaintStyle (GridPaintStyle orig) {
				inner = orig;
			}
			public override bool CanUsePaintStyle => inner.CanUsePaintStyle;
			public override DevExpress.XtraGrid.Views.Grid.Drawing.GridElementsPainter CreateElementsPainter (DevExpress.XtraGrid.Views.Base.BaseView view) {
				return inner.CreateElementsPainter (view);
			}
			public override DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo CreateViewInfo (DevExpress.XtraGrid.Views.Base.BaseView gridView) {
				// The only member that does not delegate to the inner style; it assumes the view
				// is a GridView.
				return new ProgressGridViewInfo ((DevExpress.XtraGrid.Views.Grid.GridView)gridView);
			}
			public override DevExpress.XtraGrid.Views.Base.BaseViewPainter CreatePainter (DevExpress.XtraGrid.Views.Base.BaseView gridView) {
				return inner.CreatePainter (gridView);
			}
			public override void Dispose () {
				inner.Dispose ();
			}
			public override bool Equals (object obj) {
				ProgressGridPaintStyle other = obj as ProgressGridPaintStyle;
				// Comparing a wrapper unwraps the other wrapper's inner style, so equality and
				// GetHashCode both follow the inner style.
				return inner.Equals (other != null ? other.inner : obj);
			}
			public override DevExpress.Utils.AppearanceDefaultInfo [] GetAppearanceDefaultInfo (DevExpress.XtraGrid.Views.Base.BaseView view) {
				return inner.GetAppearanceDefaultInfo (view);
			}
			public override DevExpress.Utils.Drawing.BorderPainter GetBorderPainter (DevExpress.XtraGrid.Views.Base.BaseView view, DevExpress.XtraEditors.Controls.BorderStyles borderStyle) {
				return inner.GetBorderPainter (view, borderStyle);
			}
			public override int GetHashCode () {
				return inner.GetHashCode ();
			}
			public override DevExpress.XtraGrid.Views.Grid.GroupDrawMode GetGroupDrawMode (DevExpress.XtraGrid.Views.Base.BaseView view) {
				return inner.GetGroupDrawMode (view);
			}
			public override bool IsSkin => inner.IsSkin;
			public override string Name => inner.Name;
			public override string ToString () {
				return inner.ToString ();
			}
			public override void UpdateElementsLookAndFeel (DevExpress.XtraGrid.Views.Base.BaseView view) {
				inner.UpdateElementsLookAndFeel (view);
			}
		}
	}
}
