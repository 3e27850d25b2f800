namespace JBrU;

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.MySql;
using Devart.SytaTor.Data;
using Devart.SytaTor.QueryProfiler;
using Devart.Shell;

using IContainer = Devart.Shell.IIocContainer;
using IProfilerElementView = Devart.SytaTor.QueryProfiler.IProfilerElementView; // the query profiler part's, not 002's of the same name in Devart.SytaTor
using ProfilerHistoryElement = Devart.SytaTor.QueryProfiler.ProfilerHistoryElement; // the query profiler part's, not 002's of the same name in Devart.SytaTor
using SqlProfilerControl = Devart.SytaTor.QueryProfiler.SqlProfilerControl;
using SqlProfilerStatusControl = Devart.SytaTor.QueryProfiler.SqlProfilerStatusControl;
using SqlProfiler = Devart.SytaTor.QueryProfiler.SqlProfiler; // the query profiler part's, which merges results for comparison

internal class MySqlQueryProfilerControl: SqlProfilerControl
{	
	#region Fields

	private MySqlProfilerResultControl resultControl;
	private ML.MySqlPlanDiagramView planDiagramView;
	private IList<IQueryProfilerElement> comparedElements;
	private string comparedElementType;

	#endregion

	#region Constructor	

	public MySqlQueryProfilerControl(IContainer container) : base(container)
	{
		ServiceManager.Options.OptionsChanged += OnOptionsChanged;
	}
	
	#endregion

	#region Properties
	
	protected override float Delta
	{
		get
		{
			// The option is read on every access, so a comparison always uses the current
			// threshold.
			return Convert.ToSingle(ServiceManager.Options.GetValue("MySqlProfiler", "ProfilerDifferenceDelta"));
		}
	}

	/// <summary>
	/// Gets the description of the special string for the select type.
	/// </summary>
	/// <param name="element">An element of the <see cref="IQueryProfilerElement"/> interface.</param>
	/// <param name="row">An object value.</param>
	/// <returns>The description of the string</returns>
	public override string GetDescription(IQueryProfilerElement element, object row)
	{
		ProfilerHistoryElement historyElement = element as ProfilerHistoryElement;
		if (historyElement == null)
			return base.GetDescription(element, row);
		// Servers older than 4.1 (version number 40100) report no select_type, so every plan row
		// gets the simple-select description.
		if (historyElement.ServerVersionNumber < 40100)
			return MySqlPlanSR.SimpleSelect;
		
		// The row can arrive as an IDbDataRowView, a DataRowView or a bare DataRow; anything else
		// fails the cast below.
		IDbDataRowView dbRowView = row as IDbDataRowView;								
		DataRow r;
		if (dbRowView == null) {
			DataRowView rowView = row as DataRowView;
			r = rowView != null ? rowView.Row : (DataRow)row!;
		}
		else
			r = dbRowView.Row;
		string idType = r["select_type"].ToString();
		string type = r["type"].ToString();			
		// Builds a resource key such as "Simple_All" from the select type and join type; an empty
		// join type on a SIMPLE select is read as a full scan, so it maps to "ALL".
		return GetPlanItemDescription([ idType, string.IsNullOrEmpty(type) && idType == "SIMPLE" ? "ALL" : type ], MySqlPlanSR.ResourceManager);
	}

	#endregion

	#region Methods	
	
	/// <summary>
	/// Unsubscribes from option changes.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// TryGetService is used because the option service may be gone during shutdown; the
			// handler attached in the constructor is removed only if it is still there.
			IOptionService optionService = ServiceManager.TryGetService<IOptionService>();
			if (optionService != null)
			{
				optionService.OptionsChanged -= OnOptionsChanged;
			}
		}
		base.Dispose(disposing);
	}
	
	protected override ProfilerElementType DefaultProfileElementType
	{
		get { return ProfilerElementType.Profile; }
	}

    /// <summary>Gets the header text for comparing statuses.</summary>
    /// <returns>The header text for comparing statuses.</returns>
    protected virtual string GetCompareStatusHeader()
    {
        return MySqlSR.SqlProfilerCompareStatusHeader;
    }

	/// <summary>
	/// Created once and reused; the event handler is attached only on that first creation.
	/// </summary>
	private MySqlProfilerResultControl GetProfileResultControl()
	{
		if (resultControl == null)
		{
			resultControl = new MySqlProfilerResultControl(this);
			resultControl.SelectedResultChanged += OnSelectedResultChanged;
		}
		return resultControl;
	}
	
	/// <summary>
	/// Gets the name of the current node.
	/// </summary>
	/// <param name="element">An element of the <see cref="IQueryProfilerElement"/> interface.</param>
	/// <param name="value">An object value.</param>
	/// <returns>The name of the node.</returns>
	protected override string GetElementNodeName(IQueryProfilerElement element, object value = null)
	{
		return element.ElementType != ProfilerElementType.Profile ? base.GetElementNodeName(element, (object)null) : MySqlSR.ProfilerNodeNameProfile;
	}

	protected override int GetTreeElementImageId(IQueryProfilerElement element)
	{
		switch (element.ElementType)
		{
			case ProfilerElementType.Status:
				return 30007;
			case ProfilerElementType.Profile:
				return 2104;
			default:
				return base.GetTreeElementImageId(element);
		}
	}

	/// <summary>
	/// Gets the control that is associated with the current data type.
	/// </summary>
	/// <param name="elementType">The type of profiling data.</param>
	/// <returns>The control that is associated with the current data type.</returns>
	protected override IProfilerElementView GetResultControl(ProfilerElementType elementType)
	{
		// The JSON plan (MySqlQueryProfiler's QueryPlan element) is shown on ML's plan diagram with its hints.
		if (elementType == ProfilerElementType.QueryPlan) return planDiagramView ??= new ML.MySqlPlanDiagramView(this, new ML.MySqlHintBuilder());
		if (elementType != ProfilerElementType.Profile) return base.GetResultControl(elementType);

        IProfilerElementView view = GetProfileResultControl();
		return view;
	}

	/// <summary>
	/// Compares the data extracted from the elements.
	/// </summary>
	/// <param name="elements">List of <see cref="IQueryProfilerElement"/> objects which will be compared.</param>
	protected override void ShowCompareInfo(IList<IQueryProfilerElement> elements)
	{
		// The type is read before the base call, and the list must be non-empty because
		// elements[0] is indexed.
		string elementType = (elements[0]).ElementType.ToString();
		base.ShowCompareInfo(elements);
		if (elementType == ProfilerElementType.Profile.ToString())
			CompareResult(elements);
		// The element type and list are kept so an options change can redo the comparison with the
		// new delta.
		comparedElementType = elementType;
		comparedElements = elements;
	}

	/// <summary>
	/// Shows the information of the selected element.
	/// </summary>
	/// <param name="historyElement">The history element.</param>
	/// <param name="element">An element of the <see cref="IQueryProfilerElement"/> interface.</param>
	protected override void ShowInfo(ProfilerHistoryElement historyElement, IQueryProfilerElement element)
	{
		base.ShowInfo(historyElement, element);
		// Clearing the list stops option changes from bringing back a comparison once a single
		// element is shown.
		comparedElements = null;
		comparedElementType = null;
	}

	/// <summary>
	/// Gets the header text that is associated with the profiler element type.
	/// </summary>
	/// <param name="elementType">The type of profiling data.</param>
	/// <param name="historyElement">The profiler element.</param>
	/// <returns>Text that is associated with the profiler element type.</returns>
	protected override string GetHeaderText(ProfilerElementType elementType, ProfilerHistoryElement historyElement)
	{
		if (elementType != ProfilerElementType.Profile) return base.GetHeaderText(elementType, historyElement);

        return string.Format(CultureInfo.CurrentCulture, MySqlSR.SqlProfilerChangesHeader, GetHistoryElementName(historyElement));
	}

	/// <summary>
	/// Gets the operation of the element.
	/// </summary>
	/// <param name="elementType">The type of an element.</param>
	/// <returns>The operation of the element.</returns>
	protected override string GetElementOperation(ProfilerElementType elementType)
	{
		string operation;
		switch (elementType)
		{
			case ProfilerElementType.Plan:
				operation = "EXPLAIN";
				break;
			case ProfilerElementType.Profile:
				operation = "SHOW PROFILE";
				break;
			default:
				operation = base.GetElementOperation(elementType);
				break;
		}
		return operation;
	}

	protected override SqlProfilerStatusControl CreateStatusControl()
	{
		return new MySqlProfilerStatusControl();
	}

	private void CompareResult(IList<IQueryProfilerElement> elements)
	{   
        float delta = Delta;
		string header = string.Format(CultureInfo.CurrentCulture, MySqlSR.SqlProfilerCompareProfilesHeader, delta);
		// The header shows the delta in use, so the user can see which differences count.
		SetHeaderText(header);
		PlaceViewOfElement(GetProfileResultControl(), true);
		IList<DataTable> tables = new List<DataTable>();
		for (int i = 0; i < elements.Count; i++)
		{
			tables.Add((DataTable)elements[i].Data);
		}

        IList<string> columns = ["duration", "percentage"];
        // Key column 0 lines up profile steps across runs; only duration and percentage are
        // compared.
        DataTable comparison = SqlProfiler.MergeTablesForComparison(tables, columns, 0,
            (key, x, y) => {
                // A step missing from one profile is compared as zero, so it shows as a pure gain
                // or loss.
                float double1 = x == null ? 0.0F : Convert.ToSingle(x);
                float double2 = y == null ? 0.0F : Convert.ToSingle(y);
                float num = double1 - double2;
                // A difference smaller than the option delta counts as equal. With delta 0.05,
                // 0.12 against 0.10 differs by 0.02 and is Equal, while 0.20 against 0.10 is
                // Greater.
                if (!(Math.Abs(num) < delta))
                    return num > 0.0F ? ProfilerDifference.Greater : ProfilerDifference.Less;
                else
                    return ProfilerDifference.Equal;
            });
        GetProfileResultControl().ShowCompareResultsTable(comparison, elements, header);
	}

	#endregion

	#region Privates

	private void OnSelectedResultChanged(object sender, EventArgs e)
	{
        UpdateViewerText(resultControl.SelectedResult, null);
	}
	
	private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
	{
		// Only profiler option changes matter, and only while a comparison is on screen.
		if (e.OptionGroupId == "MySqlProfiler" && 
            comparedElements != null)
		{
			ShowCompareInfo(comparedElements);
		}
	}

    private static string GetPlanItemDescription(string[] words, ResourceManager resources)
    {
        StringBuilder builder = new StringBuilder();
        foreach (string word in words)
        {
            if (word.Length != 0)
            {
                foreach (string part in word.Split(' '))
                {
                    // Title-cases each space-separated part and joins the parts without a space,
                    // so "DEPENDENT SUBQUERY" becomes "DependentSubquery". Two spaces in a row
                    // leave an empty part, and part[0] then throws.
                    builder.AppendFormat("{0}{1}", char.ToUpper(part[0], CultureInfo.InvariantCulture), 
						part.Substring(1).ToLower(CultureInfo.InvariantCulture));
                }
                builder.Append('_');
            }
        }
        // Drops the trailing underscore. If every word is empty the length is zero and ToString(0,
        // -1) throws.
        var description = resources.GetString(builder.ToString(0, builder.Length - 1));
        // Keys with no resource fall back to the generic description instead of showing an empty
        // string.
        return string.IsNullOrEmpty(description) ? SR.DefaultPlanItemDescription : description;
    }

	#endregion
}
