/*
 * Specializes the shared SQL profiler control for MySQL. It adds SHOW PROFILE results as a
 * server-profile element beside EXPLAIN plans, shows them in a MySqlProfilerResultControl that is
 * created on first use, and compares several profiles side by side. A comparison keeps its items
 * so that a change in the MySqlProfiler option group, such as the difference delta, redraws it,
 * and showing a single item drops them. Plan rows are described by a resource key built from their
 * select_type and type columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using App.MySqlProfiler.Status;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.MySql;
using Devart.Shell;
using SR = Devart.SytaTor.SR;

namespace App.MySqlProfiler.Controls
{
	internal class MySqlQueryProfilerControl : Devart.SytaTor.SqlProfilerControl
	{
		#region Private Fields
		private MySqlProfilerResultControl _resultControl;
		/// <summary>
		/// Items of the comparison currently on screen, or null after ShowInfo; a non-null value is
		/// what lets an options change redraw the comparison.
		/// </summary>
		private IList<IQueryProfilerElement> comparingHistoryItems;
		private string _compareType;
		#endregion
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MySqlQueryProfilerControl(IIocContainer container)
			: base(container)
		{
			((IOptionService)ServiceManager.Options).OptionsChanged += Settings_OptionsChanged;
		}

		/// <summary>
		/// Subscribed in the constructor and removed in Dispose; it only redraws when a comparison
		/// is showing, so option changes during single-item views are ignored here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void Settings_OptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			if (e.OptionGroupId == "MySqlProfiler" && comparingHistoryItems != null)
			{
				ShowCompareInfo(comparingHistoryItems);
			}
		}

		/// <summary>
		/// Comparison threshold read from the options on every access, so a changed setting applies
		/// the next time a comparison is drawn.
		/// </summary>
		protected override float Delta
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Convert.ToSingle(((IOptionService)ServiceManager.Options).GetValue("MySqlProfiler", "ProfilerDifferenceDelta")); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDescription(IQueryProfilerElement he, object value)
		{
			var history = he as ProfilerHistoryElement;
			if (history == null)
				return base.GetDescription(he, value);

			// Servers whose version number is below 40100 get one fixed description instead of a
			// per-row lookup.
			if (history.ServerVersionNumber < 40100)
				return MySqlPlanSR.SimpleSelect;

			// The row can arrive as an IDbDataRowView, a DataRowView or a bare DataRow; any other
			// type fails the final cast with InvalidCastException.
			DataRow row = null;
			IDbDataRowView itemView = value as IDbDataRowView;
			if (itemView == null)
			{
				DataRowView rowView = value as DataRowView;
				if (rowView == null)
					row = (DataRow)value;
				else
					row = rowView.Row;
			}
			else
				row = itemView.Row;

			var selectType = row["select_type"].ToString();
			var type = row["type"].ToString();
			// An empty type on a SIMPLE select is looked up as ALL, so SIMPLE with no type yields
			// the key Simple_All.
			return SeeOptionResource(new[] { selectType, string.IsNullOrEmpty(type) && selectType == "SIMPLE" ? "ALL" : type } , MySqlPlanSR.ResourceManager);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Looked up with TryGetService so disposal does not fail when the option service
				// is no longer available.
				var settings = ServiceManager.TryGetService<IOptionService>();
				if (settings != null)
				{
					settings.OptionsChanged -= Settings_OptionsChanged;
				}
			}
			base.Dispose(disposing);
		}

		protected override ProfilerElementType DefaultProfileElementType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ProfilerElementType.ServerProfile; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual string GetCompareStatusHeader()
		{
			return MySqlSR.SqlProfilerCompareStatusHeader;
		}

		/// <summary>
		/// Creates the result control once and hooks its selection event once; both the
		/// single-profile view and comparisons reuse this instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private MySqlProfilerResultControl GetProfilerResultControl()
		{
			if (_resultControl == null)
			{
				_resultControl = new MySqlProfilerResultControl(this);
				_resultControl.SelectedResultChanged += resultControl_SelectedResultChanged;
			}
			return _resultControl;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetElementNodeName(IQueryProfilerElement profilerElement, object changes =  null)
		{
			if (profilerElement.ElementType == ProfilerElementType.ServerProfile)
			{
				return MySqlSR.ProfilerNodeNameProfile;
			}
			else
			{
				return base.GetElementNodeName(profilerElement);
			}
		}
    
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int GetTreeElementImageId(ProfilerElementType elementType)
		{
			switch (elementType)
			{
				case ProfilerElementType.Explain:
					return 30007;
				case ProfilerElementType.ServerProfile:
					return 2104;
				default:
					return base.GetTreeElementImageId(elementType);
			}
		}
    
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IProfilerElementView GetResultControl(ProfilerElementType elementType)
		{
			if (elementType == ProfilerElementType.ServerProfile)
			{
				return GetProfilerResultControl();
			}
			return base.GetResultControl(elementType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ShowCompareInfo(IList<IQueryProfilerElement> historyItems)
		{
			// The type is taken from the first item, so at least one item is required and the
			// whole list is treated as that type.
			string type = historyItems[0].ElementType.ToString();
			base.ShowCompareInfo(historyItems);

			if (type == ProfilerElementType.ServerProfile.ToString())
			{
				ShowCompareInfoForProfile(historyItems);
			}
			_compareType = type;
			comparingHistoryItems = historyItems;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ShowInfo(ProfilerHistoryElement historyItem, IQueryProfilerElement childItem)
		{
			base.ShowInfo(historyItem, childItem);
			// Leaving compare mode stops Settings_OptionsChanged from redrawing a comparison that
			// is no longer shown.
			comparingHistoryItems = null;
			_compareType = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetHeaderText(ProfilerElementType elementType, ProfilerHistoryElement historyItem)
		{
			if (elementType == ProfilerElementType.ServerProfile)
				return String.Format(CultureInfo.CurrentCulture, MySqlSR.SqlProfilerChangesHeader, GetHistoryElementName(historyItem));
			return base.GetHeaderText(elementType, historyItem);
		}

		#region Profiler Actions

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetElementOperation(ProfilerElementType elementType)
		{
			if (elementType == ProfilerElementType.Plan)
				return "EXPLAIN";
			if (elementType == ProfilerElementType.ServerProfile)
				return "SHOW PROFILE";

			return base.GetElementOperation(elementType);
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override SqlProfilerStatusControl CreateStatusControl()
		{
			return new MySqlProfilerStatusControl(this);
		}

		/// <summary>
		/// Merges the DataTables of all compared profiles into one table and marks each duration
		/// and percentage cell pair as equal or larger on one side.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowCompareInfoForProfile(IList<IQueryProfilerElement> historyItems)
		{
			var delta = Delta;

			string compareProfilesHeader =
				string.Format(
					CultureInfo.CurrentCulture,
					MySqlSR.SqlProfilerCompareProfilesHeader,
					delta);

			SetHeaderText(compareProfilesHeader);
			PlaceViewOfElement(GetProfilerResultControl(), true);

			IList<DataTable> tables = new List<DataTable>();
			for (int i = 0; i < historyItems.Count; i++)
			{
				tables.Add((DataTable) historyItems[i].Data);
			}

			var columnsToSort = new List<string>
									{
										"duration",
										"percentage",
									};

			// The comparer treats null as zero. With delta 0.1, 0.35 against 0.30 gives 0.05,
			// which is Equal; 0.5 against 0.2 gives 0.3, which is MoreLeft; 0.2 against 0.5 is
			// MoreRight.
			DataTable newTable = SqlProfiler.MergeTablesForComparison(tables, columnsToSort, 0, delegate(object o, object x, object y)
			{
				float fx = x == null ? 0.0f : Convert.ToSingle(x);
				float fy = y == null ? 0.0f : Convert.ToSingle(y);
				float res = fx - fy;
				if (Math.Abs(res) < delta)
					return ProfilerDifference.Equal;

				return res > 0 ? ProfilerDifference.MoreLeft : ProfilerDifference.MoreRight;
			});

			GetProfilerResultControl().ShowCompareResultsTable(newTable, historyItems, compareProfilesHeader);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void resultControl_SelectedResultChanged(object sender, EventArgs e)
		{
			// Shows the result the user selected in the result control in the viewer text.
			UpdateViewerText(_resultControl.SelectedResult, null);
		}

		#region Static 

		/// <summary>
		/// Builds a resource name by joining each non-empty part with underscores, with every
		/// space-separated word capitalized. For example DEPENDENT SUBQUERY and ref give
		/// DependentSubquery_Ref. A missing or empty resource falls back to the default plan
		/// description.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string SeeOptionResource(string[] collization, ResourceManager resourceManager)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string variant in collization)
			{
				if (variant.Length == 0)
					continue;
				string[] temp = variant.Split(' ');

				foreach (string tstr in temp)
				{
					sb.AppendFormat("{0}{1}", Char.ToUpper(tstr[0], CultureInfo.InvariantCulture), tstr.Substring(1).ToLower(CultureInfo.InvariantCulture));
				}
				sb.Append('_');
			}
			// The last character is dropped to remove the trailing underscore added after the
			// final part.
			string typeResult = resourceManager.GetString(sb.ToString(0, sb.Length - 1));
			return String.IsNullOrEmpty(typeResult) ? SR.DefaultPlanItemDescription : typeResult;
		}
		#endregion
	}
}
