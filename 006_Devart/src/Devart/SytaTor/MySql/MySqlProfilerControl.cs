/*
 * Specializes the generic query profiler for MySQL: it names, labels and picks views for diagram,
 * EXPLAIN and SHOW PROFILE elements, and turns EXPLAIN rows into descriptions looked up in
 * resources. Three views are created lazily and kept in fields until Dispose: a diagram view, a
 * profile result view and a diagram comparison view. ShowCompareInfo handles comparisons and
 * records the compared elements in currentElements. A later change to the MySqlProfiler option
 * group re-runs that comparison, so a new Delta threshold takes effect at once. Profile
 * comparisons merge the duration and percentage columns and classify each pair of values against
 * Delta.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Text;

using Devart.SytaTor.Data;
using Devart.SytaTor.QueryProfiler;

using Devart.Shell;

namespace Devart.SytaTor.MySql
{
	// The profiler of the query profiler part (Devart.SytaTor.QueryProfiler), not 002's of the same names in Devart.SytaTor, which this namespace would find first.
	using SqlProfilerControl = Devart.SytaTor.QueryProfiler.SqlProfilerControl;
	using IProfilerElementView = Devart.SytaTor.QueryProfiler.IProfilerElementView;
	using ProfilerHistoryElement = Devart.SytaTor.QueryProfiler.ProfilerHistoryElement;
	internal class MySqlProfilerControl: SqlProfilerControl
	{
		/// <summary>
		/// Subscribes to option changes for the lifetime of the control; Dispose removes this
		/// handler.
		/// </summary>
		public MySqlProfilerControl(Shell.IIocContainer container):
			base(container)
		{
			Shell.ServiceManager.Options.OptionsChanged += new EventHandler<Shell.OptionsChangedEventArgs>(ProfilerOptions_OptionsChanged);
		}
		protected override float Delta
		{
			// Read again on every access, so a comparison that is rebuilt after an options change
			// uses the current threshold.
			get { return Convert.ToSingle(Shell.ServiceManager.Options.GetValue("MySqlProfiler", "ProfilerDifferenceDelta")); }
		}

		#region SqlProfilerControl Members
		public override string GetDescription(IQueryProfilerElement element, object data)
		{
			ProfilerHistoryElement histElement = element as ProfilerHistoryElement;
			// Elements that are not history elements are described by the base class.
			if (histElement == null)
				return base.GetDescription(element, data);
			// Servers with a version number below 40100 all get the same fixed description instead
			// of one built from the row.
			if (histElement.ServerVersionNumber < 40100)
				return MySqlPlanSR.SimpleSelect;
			// The row can arrive as an IDbDataRowView, a DataRowView or a bare DataRow; any other
			// type fails the cast.
			var view = data as IDbDataRowView;
			DataRow row;
			if (view == null)
			{
				var dataRowView = data as DataRowView;
				row = dataRowView == null ? (DataRow) data : dataRowView.Row;
			}
			else
				row = view.Row;

			var reader = row["select_type"].ToString();
			string access = row["type"].ToString();
			// Example: select_type SIMPLE with an empty type becomes the parts SIMPLE and ALL,
			// looked up as Simple_All; DEPENDENT SUBQUERY with ref becomes DependentSubquery_Ref.
			return MakeResourceName(
				new string[] { 
				reader, 
				string.IsNullOrEmpty(access) && reader == "SIMPLE" ? "ALL": access }, 
				MySqlPlanSR.ResourceManager);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IOptionService service = Shell.ServiceManager.TryGetService<Shell.IOptionService>();
				if (service != null)
				{
					// TryGetService is used because the service may be gone at disposal; removing
					// a new delegate for the same method and target detaches the one added in the
					// constructor.
					service.OptionsChanged -= new EventHandler<Shell.OptionsChangedEventArgs>(ProfilerOptions_OptionsChanged);
				}
				if (resultControl != null)
					resultControl.Dispose();
				if (profileResultControl != null)
					profileResultControl.Dispose();
				if (viewDiagramResult != null)
					viewDiagramResult.Dispose();
			}
			base.Dispose(disposing);
		}
		protected virtual string CompareStatusHeader
		{
			get { return MySqlSR.SqlProfilerCompareStatusHeader ; }
		}
		private MySqlProfilerResultControl ResultControl
		{
			get
			{
				// Created only once, so the selection handler is attached only once.
				if (profileResultControl == null)
				{
					profileResultControl = new MySqlProfilerResultControl(this);
					profileResultControl.SelectedResultChanged += new EventHandler(resultControl_SelectedResultChanged);
				}
				return profileResultControl;
			}
		}
		protected override string GetElementNodeName(IQueryProfilerElement element, object extendedData = null)
		{
			switch (element.ElementType)
			{
				case ProfilerElementType.Diagram:
					return  QueryProfilerSR.Diagram;
				case ProfilerElementType.RawProfile:
					return MySqlSR.ProfilerNodeNameProfile;
				default:
					return base.GetElementNodeName(element);
			}
		}
		protected override int GetTreeElementImageId(IQueryProfilerElement element)
		{
			switch (element.ElementType)
			{
				case ProfilerElementType.ExplainExtendedData:
					return 30007;
				case ProfilerElementType.RawProfile:
					return 2104;
				case ProfilerElementType.Diagram:
					return 3525;
			}
			return base.GetTreeElementImageId(element);
		}
		protected override IProfilerElementView GetResultControl(ProfilerElementType elementType)
		{
			switch (elementType)
			{
				case ProfilerElementType.Diagram:
					{
						// The diagram view is built on first request and reused for every later
						// diagram element.
						if (resultControl == null)
							resultControl = new MySqlDiagramResultControl(this, new ExplainLayoutService());

						return resultControl;
					}
				case ProfilerElementType.RawProfile:
					{
						return this.ResultControl;
					}
				default:
					return base.GetResultControl(elementType);
			}
		}
		protected override IProfilerElementView GetViewForElements(IList<IQueryProfilerElement> elements)
		{
			// The comparison view is built once and then asked each time whether it can lay out
			// this set; if it can't, the base class chooses the view.
			if (viewDiagramResult == null)
				viewDiagramResult = new MySqlDiagramCompareControl(this);
			if (!(viewDiagramResult.CanLayoutDiagrams(elements)))
				return base.GetViewForElements(elements);
			else
				return viewDiagramResult;
		}
		protected override void ShowCompareInfo(IList<IQueryProfilerElement> elements)
		{
			// Diagram comparisons are laid out directly, and currentElements is cleared so that an
			// options change does not re-run this comparison.
			if (CurrentElementView == viewDiagramResult)
			{
				viewDiagramResult.LayoutDiagrams(elements);
				currentElements = null;
				return;
			}
			// The first element's type sets the mode; base.ShowCompareInfo runs first, and only
			// RawProfile elements get the extra profile comparison.
			string mode = elements[0].ElementType.ToString();

			base.ShowCompareInfo(elements);
			switch (mode)
			{
				case "RawProfile":
				{
					ShowCompareProfiles(elements);
					break;
				}
				default:
					break;
			}
			// Kept so that ProfilerOptions_OptionsChanged can redo this comparison with a new
			// Delta.
			currentElements = elements;
		}
		protected override void ShowInfo(ProfilerHistoryElement histElement, IQueryProfilerElement profElement)
		{
			base.ShowInfo(histElement, profElement);
			// Showing a single element ends comparison mode, so later option changes do not redraw
			// anything.
			this.currentElements = null;
		}
		protected override bool CanCompare(IQueryProfilerElement first, IQueryProfilerElement current)
		{
			// Diagram elements are rejected here whichever side they are on.
			return first.ElementType != ProfilerElementType.Diagram &&
				current.ElementType != ProfilerElementType.Diagram && 
				base.CanCompare(first, current);
		}
		protected override string GetHeaderText(ProfilerElementType elementType, ProfilerHistoryElement histElement)
		{
			switch (elementType)
			{
				case ProfilerElementType.RawProfile:
					return string.Format(CultureInfo.CurrentCulture, MySqlSR.SqlProfilerChangesHeader, GetHistoryElementName(histElement));
				default:
					return base.GetHeaderText(elementType, histElement);
			}
		}
		protected override string GetElementOperation(ProfilerElementType elementType)
		{
			switch (elementType)
			{
				case ProfilerElementType.ExplainData:
					return "EXPLAIN";
				case ProfilerElementType.RawProfile:
					return "SHOW PROFILE";
				default:
					return base.GetElementOperation(elementType);
			}
		}
		protected override SqlProfilerStatusControl CreateStatusControl()
		{
			return new MySqlProfilerStatusControl();
		}
		#endregion

		#region SqlProfilerControl Members
		#region ShowCompareProfiles
		private void ShowCompareProfiles(IList<IQueryProfilerElement> elements)
		{
			Context cxt = new Context();

			// Context carries the threshold into the CompareRows callback used by the merge.
			cxt.Delta = this.Delta;

			string header = string.Format(CultureInfo.CurrentCulture, MySqlSR.SqlProfilerCompareProfilesHeader, cxt.Delta);

			SetHeaderText(header);

			PlaceViewOfElement(ResultControl, true);

			IList<DataTable> tables = new List<DataTable>();
			for (int i = 0; i < elements.Count; i++)
			{
				// Each element's Data must be a DataTable, or the cast throws.
				tables.Add((DataTable)elements[i].Data);
			}

			IList<string> columns = new List<string> { "duration", "percentage" };
			// The duration and percentage values of matched rows are passed to cxt.CompareRows.
			DataTable result = SqlProfiler.MergeTablesForComparison(tables, columns, 0, cxt.CompareRows);

			ResultControl.ShowCompareResultsTable(result, elements, header);
		}
		#endregion

		#endregion

		#region EvenHandler
		private void resultControl_SelectedResultChanged(object sender, EventArgs e)
		{
			// Forwards the selected profile result to the viewer text.
			UpdateViewerText(profileResultControl.SelectedResult, null);
		}
	  
		void ProfilerOptions_OptionsChanged(object sender, Shell.OptionsChangedEventArgs e)
		{
			string name = e.OptionGroupId;
			 // Only the MySqlProfiler group matters because Delta is read from it, and only while
			 // a non-diagram comparison is shown.
			 if (name == "MySqlProfiler" && this.currentElements != null)
			{
				ShowCompareInfo(currentElements);
			}
		} 
		#endregion

		/// <summary>
		/// Builds a key by title-casing each space-separated word of every non-empty part, joining
		/// words with no space and parts with underscores, then dropping the last underscore. A
		/// missing or empty resource falls back to the default plan item description.
		/// </summary>
		private static string MakeResourceName(string[] parts, ResourceManager resourceManager)
		{
			StringBuilder builder = new StringBuilder();
			foreach (string part in parts)
			{
				if (part.Length == 0)
					continue;
				foreach (string word in part.Split(' '))
				{
					builder.AppendFormat("{0}{1}", char.ToUpper(word[0], CultureInfo.InvariantCulture), word.Substring(1).ToLower(CultureInfo.InvariantCulture));
				}
				builder.Append('_');
			}
			string description = resourceManager.GetString(builder.ToString(0, builder.Length - 1));
			if (string.IsNullOrEmpty(description))
				return SytaTor.SR.DefaultPlanItemDescription;
			return description;
		}
		
		private sealed class Context
		{
			public float Delta {get;set;}
			internal ProfilerDifference CompareRows(object key, object x, object y)
			{
				// Null counts as zero. With Delta 0.5, 1.2 against 1.0 differs by 0.2 and counts
				// as equal; 2.0 against 1.0 gives FirstGreaterThanSecond, and 1.0 against 2.0
				// gives FirstLessThanSecond.
				float valX = x == null ? 0F : Convert.ToSingle(x);
				float valY = y == null ? 0F : Convert.ToSingle(y);

				float difference = valX - valY;
				if (Math.Abs(difference) < Delta)
					return ProfilerDifference.EqualRecords;
				if (difference > 0)
					return ProfilerDifference.FirstGreaterThanSecond;
				return ProfilerDifference.FirstLessThanSecond;
			}
		}

		private MySqlDiagramResultControl resultControl;
		private MySqlProfilerResultControl profileResultControl;
		private PlanDiagramCompareView viewDiagramResult;
		/// <summary>
		/// Non-null only while a non-diagram comparison is on screen.
		/// </summary>
		private IList<IQueryProfilerElement> currentElements;
	}
}
