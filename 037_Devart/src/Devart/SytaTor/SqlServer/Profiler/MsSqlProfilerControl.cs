/*
 * Specializes the shared profiler control for SQL Server. It maps each profiler element name
 * ("Plan Tree", "Plan XML", "Diagram", "Top Operations", "TableIO", "Properties", "Sql") to one of
 * eight views that the constructor creates once, and it builds history tree labels from plan cost
 * and statistics data. During live profiling, UpdateLiveHistoryItem replaces an old history
 * element with a new one and re-tags the existing tree nodes in place through the two
 * UpdateChildNodes overloads. It adds nodes only for elements that are new. UpdateLiveStatistics
 * sends monitor data to whichever diagram view is running in real time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Crownwood.DotNetMagic.Controls;
using DevExpress.Utils;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Provider;
using Devart.SytaTor.SqlServer.Profiler;
using Devart.SytaTor.SqlServer.Profiler.Hints;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.SytaTor.SqlServer.Profiler.Statistics;
using Devart.SytaTor.UI;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Interfaces;
namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class MsSqlProfilerControl : SqlProfilerControl
	{
		/// <summary>
		/// Longest label that GetElementNodeName(string) returns; longer text is cut to this length
		/// and gets "..." appended.
		/// </summary>
		private const int NodeNameMaxLength = 150;

		private ExecutionPlanView executionPlanView;

		private ElementPropertiesView elementPropertiesView;

		private SqlPropertiesView sqlPropertiesView;

		private PlanXmlView planXmlView;

		private ProfilerDiagramView diagramView;

		private ProfilerDiagramCompareView diagramCompareView;

		private TopOperationsControl topOperationsView;

		private TableIOControl tableIOView;

		/// <summary>
		/// True only while UpdateLiveHistoryItem re-shows the selected node. ShowCompareInfo reads
		/// it to choose UpdateDiagrams over LayoutDiagrams.
		/// </summary>
		private bool liveHistoryItemUpdating;

		/// <summary>
		/// Set by GetViewForElements: true when every compared element has the same
		/// ProfilerHistoryElement ancestor.
		/// </summary>
		private bool elementsInOneBatch;

		public bool CanSaveExecutePlan
		{
			get
			{
				// Saving is offered for the single diagram view, or for the compare view only when
				// all its diagrams come from one batch.
				return this.ActiveControl == this.diagramView || (this.ActiveControl == this.diagramCompareView && this.elementsInOneBatch);
			}
		}

		public MsSqlProfilerControl()
			: base("SqlProfiler")
		{
			// The handlers on both property views refresh the SQL viewer through UpdateViewerText
			// whenever the user picks a different result in them.
			this.elementPropertiesView = new ElementPropertiesView(this, new Dictionary<string, string>());
			this.elementPropertiesView.SelectedResultChanged += elementPropertiesView_SelectedResultChanged;
			this.sqlPropertiesView = new SqlPropertiesView(this, new Dictionary<string, string>());
			this.sqlPropertiesView.SelectedResultChanged += sqlPropertiesView_SelectedResultChanged;
			this.executionPlanView = new ExecutionPlanView(this);
			this.planXmlView = new PlanXmlView();
			this.diagramView = new ProfilerDiagramView(this);
			this.diagramCompareView = new ProfilerDiagramCompareView(this);
			this.topOperationsView = new TopOperationsControl(this);
			this.tableIOView = new TableIOControl(this);
		}

		public override string GetHistoryElementName(ProfilerHistoryElement historyElement)
		{
			// GetTotalElapsedTime returns -1 when no query statistics exist, so the base name is
			// then used unchanged; otherwise the name becomes, for example, "[42ms] name".
			int totalElapsedTime = this.GetTotalElapsedTime(historyElement);
			if (totalElapsedTime < 0)
			{
				return base.GetHistoryElementName(historyElement);
			}
			return string.Format("[{0}ms] {1}", totalElapsedTime, base.GetHistoryElementName(historyElement));
		}

		public void ShowLiveHistoryItem(ProfilerHistoryElement element)
		{
			base.UpdateInfo(element, null);
		}

		public void UpdateLiveHistoryItem(ProfilerHistoryElement element, ProfilerHistoryElement newElement)
		{
			// Before replacing anything, remember which selected node belongs to the old history
			// element, so that it can be re-shown after its nodes are re-tagged.
			Node nodeToShow = null;
			for (int i = 0; i < base.historyTreeView.SelectedNodes.Count; i++)
			{
				Node selectedNode = base.historyTreeView.SelectedNodes[i];
				ProfilerElement selectedElement = selectedNode.Tag as ProfilerElement;
				if (base.GetParentHistoryElement(selectedElement) == element)
				{
					nodeToShow = selectedNode;
					break;
				}
			}
			base.ProfilerHistory.Replace(element, newElement);
			// The tree node still carries the old element as its Tag, so it is looked up by the
			// old element and then switched to the new one.
			Node historyNode = this.FindHistoryNode(element);
			historyNode.Tag = newElement;
			historyNode.Image = ServiceManager.Images.GetImage(this.GetProfilerHistoryNodeImageId(historyNode));
			int oldCount = element.Elements.Length;
			int newCount = newElement.Elements.Length;
			// Children that exist in both versions are paired by their position in Elements, found
			// in the tree by their node Tag, and updated in place recursively.
			for (int j = 0; j < oldCount && j < newCount; j++)
			{
				ProfilerElement profilerElement = element.Elements[j];
				for (int k = 0; k < historyNode.Nodes.Count; k++)
				{
					if (historyNode.Nodes[k].Tag == profilerElement)
					{
						this.UpdateChildNodes(profilerElement, newElement.Elements[j], historyNode.Nodes[k]);
						break;
					}
				}
			}
			// With no new children the tree keeps its shape. The selected node is re-shown with
			// liveHistoryItemUpdating set, so that a compare view updates its diagrams instead of
			// rebuilding them.
			if (oldCount == newCount)
			{
				if (nodeToShow != null)
				{
					this.liveHistoryItemUpdating = true;
					base.ShowViewOfSelectedProfilerElement(nodeToShow);
					this.liveHistoryItemUpdating = false;
				}
				return;
			}
			// Extra children at the end of the new element get fresh nodes, labelled from their
			// SQL text.
			for (int l = oldCount; l < newCount; l++)
			{
				ProfilerElement addedElement = newElement.Elements[l];
				base.CreateChildNodes(addedElement, this.GetElementNodeName(addedElement.Name), historyNode);
			}
			// With two or more nodes selected, as in a comparison, the selection stays as it is.
			// Otherwise the "Diagram" child of the newest node is selected, so the latest
			// statement's diagram is shown.
			if (base.historyTreeView.SelectedNodes.Count >= 2)
			{
				return;
			}
			Node lastNode = historyNode.Nodes[historyNode.Nodes.Count - 1];
			ProfilerElement diagramElement = ((ProfilerElement)lastNode.Tag).FindElement("Diagram");
			for (int m = 0; m < lastNode.Nodes.Count; m++)
			{
				Node childNode = lastNode.Nodes[m];
				if (childNode.Tag == diagramElement)
				{
					this.UnselectAllSelectedNodes();
					childNode.Select();
					break;
				}
			}
		}

		public void UpdateLiveStatistics(ProfilerMonitorInfo monitorInfo)
		{
			// Monitor data goes to the single diagram view while it is in real-time mode, or to
			// the compare view's real-time diagram if it has one. In every other case it is
			// dropped.
			if (this.currentElementView == this.diagramView && this.diagramView.InRealTime)
			{
				this.diagramView.ShowInfo(monitorInfo);
			}
			else
			{
				if (!(this.currentElementView == this.diagramCompareView) || !this.diagramCompareView.TryGetRealTimeDiagramView(out var diagramView))
				{
					return;
				}
				diagramView.ShowInfo(monitorInfo);
			}
		}

		public double? GetProgressOfPlanExecution()
		{
			// Null means the diagram view is not running in real time, which callers can tell
			// apart from a progress value.
			if (this.diagramView.InRealTime)
			{
				return this.diagramView.ViewModel.ExecutionProgress;
			}
			return null;
		}

		public IEnumerable<ShowPlanXML> GetSelectedPlans()
		{
			List<ProfilerElement> selectedProfilerElements = base.GetSelectedProfilerElements();
			// Returns null, not an empty list, when nothing is selected. Selected elements whose
			// Data is not a ShowPlanXmlViewModel are skipped.
			if (selectedProfilerElements.Count == 0)
			{
				return null;
			}
			List<ShowPlanXML> plans = new List<ShowPlanXML>();
			foreach (ProfilerElement item in selectedProfilerElements)
			{
				ShowPlanXmlViewModel showPlanXmlViewModel = item.Data as ShowPlanXmlViewModel;
				if (showPlanXmlViewModel != null)
				{
					plans.Add(showPlanXmlViewModel.Plan);
				}
			}
			return plans;
		}

		protected override void Dispose(bool disposing)
		{
			// This control owns all eight views, so it disposes them before the base class.
			this.elementPropertiesView.Dispose();
			this.sqlPropertiesView.Dispose();
			this.executionPlanView.Dispose();
			this.planXmlView.Dispose();
			this.diagramView.Dispose();
			this.diagramCompareView.Dispose();
			this.topOperationsView.Dispose();
			this.tableIOView.Dispose();
			base.Dispose(disposing);
		}

		protected override string DefaultProfileElementNodeName => "Diagram";

		protected override string GetTextForInfoPanel()
		{
			return base.GetTextForInfoPanel() + MsSqlProfilerSR.InfoPanelText;
		}

		protected override IProfilerElementView GetResultControl(string elementName)
		{
			switch (elementName)
			{
				case "Plan Tree":
					return this.executionPlanView;
				case "Plan XML":
					return this.planXmlView;
				case "Top Operations":
					return this.topOperationsView;
				case "Diagram":
					return this.diagramView;
				case "TableIO":
					return this.tableIOView;
				case "Properties":
					// The profiler's IsNotSupportWaitStats flag decides which view shows
					// "Properties". Element names not listed here yield null.
					if (((MsSqlProfiler)this.profiler).IsNotSupportWaitStats)
					{
						return this.sqlPropertiesView;
					}
					return this.elementPropertiesView;
				case "Sql":
					return this.sqlPropertiesView;
			}
			return null;
		}

		protected override string GetElementOperation(string elementName)
		{
			return MsSqlProfilerSR.Explain;
		}

		protected override int GetTreeElementImageId(string elementName)
		{
			// Any element name not listed falls back to the default image id.
			return elementName switch
			{
				"Plan Tree" => 2100,
				"Top Operations" => 10278,
				"Plan XML" => 2215,
				"Diagram" => 3525,
				"TableIO" => 10283,
				_ => 10277,
			};
		}

		protected override int GetProfilerHistoryNodeImageId(Node root)
		{
			// The history node gets one of two images, depending on whether any descendant element
			// is named "Plan Tree".
			if (FindActualPlanNode(root.Tag as ProfilerHistoryElement))
			{
				return 10279;
			}
			return 10280;
		}

		protected override object CreateElementTag(ProfilerElement element)
		{
			// Only an element whose first child is of type "Sql" and which has more than one child
			// gets a tag. The tag is the sum of all children's subtree costs, for example 0.3 +
			// 0.1 = 0.4, and GetElementNodeName uses it as the percentage base.
			if (element.Elements != null && element.Elements.Length > 1 && element.Elements[0].Type == "Sql")
			{
				double subtreeCost = 0.0;
				ProfilerElement[] elements = element.Elements;
				foreach (ProfilerElement rootElement in elements)
				{
					subtreeCost += this.FindSubtreeCost(rootElement);
				}
				return subtreeCost;
			}
			return null;
		}

		protected override string GetElementNodeName(ProfilerElement element, object tag)
		{
			switch (element.Type)
			{
				case "Plan Tree":
					return MsSqlProfilerSR.PlanTree;
				case "Plan XML":
					return MsSqlProfilerSR.PlanXml;
				case "Diagram":
					// The cast assumes that "Diagram" data is a ShowPlanXmlViewModel. A NaN
					// subtree cost leaves the cost out of the label.
					ShowPlanXmlViewModel showPlanXmlViewModel = (ShowPlanXmlViewModel)element.Data;
					if (!double.IsNaN(showPlanXmlViewModel.RootModel.SubtreeCost))
					{
						return $"{MsSqlProfilerSR.Diagram} : {showPlanXmlViewModel.RootModel.SubtreeCost}";
					}
					return MsSqlProfilerSR.Diagram;
				case "Top Operations":
					return MsSqlProfilerSR.TopOperations;
				case "TableIO":
					QueryStatisticsViewModel queryStatisticsViewModel = (QueryStatisticsViewModel)element.Data;
					return $"{MsSqlProfilerSR.TableIO} : {queryStatisticsViewModel.TotalLogicalReads}";
				case "Sql":
					// A statement with cost 0.1 under a total of 0.4 is labelled as 25%, plus its
					// elapsed milliseconds when query statistics exist. A null or zero total falls
					// through to the plain label made from the SQL text.
					if (tag != null)
					{
						double totalCost = (double)tag;
						if (totalCost > 0.0)
						{
							QueryStatistics queryStatistics = this.FindQueryStatistics(element);
							if (queryStatistics == null)
							{
								return $"[{this.FindSubtreeCost(element) * 100.0 / totalCost:F}%] {this.GetElementNodeName(element.Name)}";
							}
							return $"[{this.FindSubtreeCost(element) * 100.0 / totalCost:F}% : {queryStatistics.ExecutionTimeStatistic.ElapsedTime}ms] {this.GetElementNodeName(element.Name)}";
						}
					}
					break;
				case null:
					return element.Type;
			}
			return this.GetElementNodeName(element.Name);
		}

		protected override string GetSqlViewerText(ProfilerHistoryElement result, ProfilerElement element)
		{
			// When an element other than the history element is given, the text comes from that
			// element's statement or plan. Otherwise it is the history element's own SqlText.
			if (result == null && element == null)
			{
				return string.Empty;
			}
			if (element != null && result != element)
			{
				return GetSqlViewerText(element);
			}
			return result.SqlText;
		}

		protected override void ShowInfo(ProfilerHistoryElement result, ProfilerElement element)
		{
			base.ShowInfo(result, element);
			// The header text is hidden only when "Properties" is shown by the element properties
			// view, that is, when wait statistics are supported.
			if (element.Type == "Properties" && !((MsSqlProfiler)this.profiler).IsNotSupportWaitStats)
			{
				this.SetHeaderTextVisible(false);
			}
			else
			{
				this.SetHeaderTextVisible(true);
			}
		}

		protected override bool CanCompare(ProfilerElement first, ProfilerElement second)
		{
			// Two history elements can always be compared. Other pairs need StmtData on both sides
			// that is not a StmtInfoViewModel, with one data type assignable to the other.
			if (first is ProfilerHistoryElement && second is ProfilerHistoryElement)
			{
				return true;
			}
			if (first.Data is StmtInfoViewModel)
			{
				return false;
			}
			if (!(first.Data is StmtData))
			{
				return false;
			}
			if (second.Data is StmtInfoViewModel)
			{
				return false;
			}
			if (!(second.Data is StmtData))
			{
				return false;
			}
			Type firstType = first.Data.GetType();
			Type secondType = second.Data.GetType();
			if (!(firstType == secondType) && !firstType.IsAssignableFrom(secondType))
			{
				return secondType.IsAssignableFrom(firstType);
			}
			return true;
		}

		protected override int GetCountOfNodesAvailableForSelection(int nodesToSelect)
		{
			// A request for more than one node allows none. So does a history whose second-to-last
			// entry has more than one child element. All other cases go to the base class.
			if (nodesToSelect > 1)
			{
				return 0;
			}
			int count = base.ProfilerHistory.Count;
			ProfilerHistoryElement profilerHistoryElement = base.ProfilerHistory.ElementAtOrDefault(count - 2);
			if (profilerHistoryElement != null && profilerHistoryElement.Elements.Length > 1)
			{
				return 0;
			}
			return base.GetCountOfNodesAvailableForSelection(nodesToSelect);
		}

		protected override IProfilerElementView GetViewForElements(IList<ProfilerElement> elements)
		{
			// Besides choosing the view, this records elementsInOneBatch by walking each element's
			// Parent chain up to its ProfilerHistoryElement. Example: two diagrams under one
			// history entry give true; a diagram from another entry gives false and stops the
			// loop.
			if (this.diagramCompareView.CanLayoutDiagrams(elements))
			{
				this.elementsInOneBatch = true;
				ProfilerElement profilerElement = null;
				foreach (ProfilerElement element in elements)
				{
					ProfilerElement profilerElement2 = element.Parent;
					while (profilerElement2 != null && !(profilerElement2 is ProfilerHistoryElement))
					{
						profilerElement2 = profilerElement2.Parent;
					}
					if (profilerElement == null)
					{
						profilerElement = profilerElement2;
					}
					else if (profilerElement2 != profilerElement)
					{
						this.elementsInOneBatch = false;
						break;
					}
				}
				return this.diagramCompareView;
			}
			return null;
		}

		protected override void ShowCompareInfo(IList<ProfilerElement> results)
		{
			// During a live update the existing comparison diagrams are refreshed; otherwise they
			// are laid out anew. Outside the compare view, the comparison goes to the element
			// properties view under a delta header.
			if (this.currentElementView == this.diagramCompareView)
			{
				if (this.liveHistoryItemUpdating)
				{
					this.diagramCompareView.UpdateDiagrams(results);
				}
				else
				{
					this.diagramCompareView.LayoutDiagrams(results);
				}
			}
			else
			{
				string headerText = string.Format(CultureInfo.CurrentCulture, SqlProfilerComparePropertiesHeader, Delta);
				base.SetHeaderText(headerText);
				base.PlaceProfilerControl(this.elementPropertiesView);
				this.elementPropertiesView.CompareElements(results, headerText, Delta);
			}
		}

		protected override void SelectAll_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Select All goes to the XML view only while it holds focus; otherwise the base
			// handling applies.
			if (this.planXmlView.ContainsFocus)
			{
				this.planXmlView.SelectAll(command, instance);
			}
			else
			{
				base.SelectAll_Invoke(command, ref status, instance);
			}
		}

		private string GetElementNodeName(string elementName)
		{
			string nodeName = Regex.Replace(elementName, "[\\t\\r\\n]|(--[^\\r\\n]*)|(/\\*[\\w\\W]*?(?=\\*/)\\*/)", " ", RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant);
			nodeName = Regex.Replace(nodeName, "[\\s]+", " ", RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant).Trim();
			if (nodeName.Length > NodeNameMaxLength)
			{
				return nodeName.Substring(0, NodeNameMaxLength).TrimEnd('.') + "...";
			}
			return nodeName;
		}

		private int GetTotalElapsedTime(ProfilerHistoryElement historyElement)
		{
			// Adds up the ElapsedTime of the first QueryStatisticsViewModel among each top-level
			// element's children. Two statements with 30 ms and 12 ms give 42; -1 means none was
			// found.
			int totalElapsedTime = -1;
			ProfilerElement[] elements = historyElement.Elements;
			foreach (ProfilerElement profilerElement in elements)
			{
				if (profilerElement.Elements == null)
				{
					continue;
				}
				ProfilerElement[] childElements = profilerElement.Elements;
				foreach (ProfilerElement childElement in childElements)
				{
					if (childElement.Data is QueryStatisticsViewModel queryStatisticsViewModel)
					{
						if (totalElapsedTime < 0)
						{
							totalElapsedTime = queryStatisticsViewModel.ElapsedTime;
							break;
						}
						totalElapsedTime += queryStatisticsViewModel.ElapsedTime;
						break;
					}
				}
			}
			return totalElapsedTime;
		}

		private static string GetSqlViewerText(ProfilerElement element)
		{
			// For data that is not StmtData, the text is the query of the element's own plan, or
			// of the first sibling that holds a ShowPlanXML. For StmtData it is the element's Name
			// if that is not empty, or else the query of the first child plan. The result is empty
			// when nothing matches.
			if (!(element.Data is StmtData))
			{
				if (element.Data is ShowPlanXML showPlanXML)
				{
					return showPlanXML.SqlQuery;
				}
				if (element.Parent != null && element.Parent.Elements != null)
				{
					for (int i = 0; i < element.Parent.Elements.Length; i++)
					{
						showPlanXML = (element.Parent.Elements[i].Data as ShowPlanXML);
						if (showPlanXML != null)
						{
							return showPlanXML.SqlQuery;
						}
					}
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(element.Name))
				{
					return element.Name;
				}
				if (element.Elements != null)
				{
					for (int j = 0; j < element.Elements.Length; j++)
					{
						ShowPlanXML showPlanXML = element.Elements[j].Data as ShowPlanXML;
						if (showPlanXML != null)
						{
							return showPlanXML.SqlQuery;
						}
					}
				}
			}
			return string.Empty;
		}

		private QueryStatistics FindQueryStatistics(ProfilerElement rootElement)
		{
			// Elements must not be null. Returns the statistics of the first child holding a
			// QueryStatisticsViewModel, or null.
			ProfilerElement[] elements = rootElement.Elements;
			foreach (ProfilerElement profilerElement in elements)
			{
				if (profilerElement.Data is QueryStatisticsViewModel queryStatisticsViewModel)
				{
					return queryStatisticsViewModel.Statistics;
				}
			}
			return null;
		}

		private double FindSubtreeCost(ProfilerElement rootElement)
		{
			// Elements must not be null. Returns the cost of the first StmtInfoViewModel child, or
			// 0.0, which adds nothing to the sums in CreateElementTag.
			ProfilerElement[] elements = rootElement.Elements;
			foreach (ProfilerElement profilerElement in elements)
			{
				if (profilerElement.Data is StmtInfoViewModel stmtInfoViewModel)
				{
					return stmtInfoViewModel.SubtreeCost;
				}
			}
			return 0.0;
		}

		private bool FindActualPlanNode(ProfilerElement rootElement)
		{
			// Depth-first search for any descendant named "Plan Tree".
			if (rootElement.Elements == null || rootElement.Elements.Length == 0)
			{
				return false;
			}
			ProfilerElement[] elements = rootElement.Elements;
			foreach (ProfilerElement profilerElement in elements)
			{
				if (profilerElement.Name.Equals("Plan Tree") || this.FindActualPlanNode(profilerElement))
				{
					return true;
				}
			}
			return false;
		}

		private Node FindHistoryNode(ProfilerHistoryElement element)
		{
			// Only the direct children of the first root node are searched.
			// InvalidOperationException is thrown when none of them is tagged with the element.
			Node node = base.historyTreeView.Nodes[0];
			for (int i = 0; i < node.Nodes.Count; i++)
			{
				if (node.Nodes[i].Tag == element)
				{
					return node.Nodes[i];
				}
			}
			throw new InvalidOperationException("The node of history element not found.");
		}

		private void UpdateChildNodes(ProfilerElement[] oldElements, ProfilerElement[] newElements, Node parent)
		{
			// With a null old list, no node is updated or added.
			if (oldElements == null)
			{
				return;
			}
			for (int i = 0; i < oldElements.Length; i++)
			{
				ProfilerElement profilerElement = oldElements[i];
				for (int j = 0; j < parent.Nodes.Count; j++)
				{
					if (parent.Nodes[j].Tag != profilerElement)
					{
						continue;
					}
					// Once its node is found by Tag, an old element is paired with the new element
					// of the same Name (ordinal compare) and updated recursively.
					for (int k = 0; k < newElements.Length; k++)
					{
						if (string.Equals(newElements[k].Name, profilerElement.Name, StringComparison.Ordinal))
						{
							this.UpdateChildNodes(profilerElement, newElements[k], parent.Nodes[j]);
							break;
						}
					}
					break;
				}
			}
			for (int l = 0; l < newElements.Length; l++)
			{
				ProfilerElement newElement = newElements[l];
				bool isNewElement = true;
				for (int m = 0; m < oldElements.Length; m++)
				{
					if (string.Equals(oldElements[m].Name, newElement.Name, StringComparison.Ordinal))
					{
						isNewElement = false;
						break;
					}
				}
				if (isNewElement)
				{
					// A new element whose Name matches no old one is inserted at its own index, or
					// at the old count when its index lies beyond the old list.
					if (l <= oldElements.Length)
					{
						base.CreateChildNodes(newElement, l, this.GetElementNodeName(newElement, null), parent);
					}
					else
					{
						base.CreateChildNodes(newElement, oldElements.Length, this.GetElementNodeName(newElement, null), parent);
					}
				}
			}
			parent.Expand();
		}

		private void UpdateChildNodes(ProfilerElement oldItem, ProfilerElement newItem, Node node)
		{
			// The node is re-tagged before recursing, so later lookups by Tag find the new
			// element.
			node.Tag = newItem;
			node.Image = base.GetTreeElementImage(newItem);
			this.UpdateChildNodes(oldItem.Elements, newItem.Elements, node);
		}

		private void elementPropertiesView_SelectedResultChanged(object sender, EventArgs e)
		{
			// The SQL viewer follows the result chosen in the element properties view, using its
			// parent history element.
			ProfilerElement selectedProfilerResult = this.elementPropertiesView.SelectedProfilerResult;
			ProfilerHistoryElement parentHistoryElement = base.GetParentHistoryElement(selectedProfilerResult);
			base.UpdateViewerText(parentHistoryElement, selectedProfilerResult);
		}

		private void sqlPropertiesView_SelectedResultChanged(object sender, EventArgs e)
		{
			ProfilerElement selectedProfilerResult = this.sqlPropertiesView.SelectedProfilerResult;
			ProfilerHistoryElement parentHistoryElement = base.GetParentHistoryElement(selectedProfilerResult);
			base.UpdateViewerText(parentHistoryElement, selectedProfilerResult);
		}
	}
}
