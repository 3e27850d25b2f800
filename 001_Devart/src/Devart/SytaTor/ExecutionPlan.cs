/*
 * Holds an indexed set of plan items that subclasses fill from a DataTable in ReadPlanItems, using
 * the given server information. GetBrowseComponent turns one item into an IComponent through
 * BrowseComponentBuilder.
 */
using System;
using System.ComponentModel;
using System.Data;
using Devart.SytaTor.DbObjects;
using Devart.Shell.Utils;
using Devart.Shell.Common;
using Devart.SytaTor.Interfaces;


namespace Devart.SytaTor
{
  public abstract class ExecutionPlan
  {
    protected PlanItemCollection items = new PlanItemCollection();

    public int Count
    {
      get { return this.items.Count; }
    }

    /// <summary>
    /// An index outside the collection returns null instead of throwing.
    /// </summary>
    public IPlanItem this[int index]
    {
      get
      {
        if ((index > -1) && (index < this.items.Count))
        {
          return this.items[index];
        }
        return null;
      }
    }

    private string m_SqlText;
    protected string SqlText
    {
      get { return m_SqlText; }
      set { m_SqlText = value; }
    }

    public static IComponent GetBrowseComponent(IPlanItem item)
    {
      return BrowseComponentBuilder.GetBrowseComponent(SR.ExecutionPlanItem, item, item.Name);
    }

    protected ExecutionPlan()
    {}

    public abstract int ReadPlanItems(DataTable table, IServerInformation serverInformation);
  }
}
