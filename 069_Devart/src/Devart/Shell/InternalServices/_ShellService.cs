/*
 * Provides two pieces of internal shell support: a store of named variables backed by a Hashtable,
 * and a tree node for settings pages. Reading an unknown variable through the indexer throws,
 * while writing through it adds a new entry or replaces an existing one. Each settings page links
 * to its parent and keeps its children sorted as they are added: pages with a non-negative
 * Position come first in ascending order, followed by pages with a negative Position in
 * display-name order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Shell.InternalServices
{
  internal class GlobalsService : IGlobalsService, IService
  {
      private System.Collections.Hashtable variables;
    public GlobalsService(){
        variables = new Hashtable();
    }

    #region IGlobalsService Members

    public object this[string name]
    {get{if (variables.ContainsKey(name))
        return variables[name];
      else
        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Variable {0} does not exist.", name));}
      set{variables[name] = value;}}

    public bool GetVariableExists(string name){return variables.ContainsKey(name);}
    /// <summary>
    /// The names come out in the Hashtable's enumeration order, which is neither sorted nor the
    /// order in which the variables were added.
    /// </summary>
    public string[] GetVariableNames()
    {string[] names = new string[variables.Count];
      variables.Keys.CopyTo(names, 0);
      return names;}

    /// <summary>
    /// Persistence is not supported here: every name reports false, and both members are virtual so
    /// a subclass can override them.
    /// </summary>
    public virtual bool GetVariablePersists(string global){return false;}
    public virtual void SetVariablePersists(string name, bool persists){throw new NotSupportedException();}

    #endregion

    #region IService Members

    public void Load()
    {
    }

    public virtual void Unload()
    {
      // The null check means a second Unload does nothing.
      if (variables != null){variables.Clear();variables = null;}
    }

    #endregion
  }

  [System.Diagnostics.DebuggerDisplay("Page:{PageId}; Display:{DisplayName}")]
  internal sealed class SettingsPage{
      private System.Guid pageId;
      private string pageTitle;
      private string displayName;
      private string settingPageMsgId;
      private int position;
      private readonly System.Collections.Generic.List<
      SettingsPage> children;
      private SettingsPage parent;
    public SettingsPage(Guid pageId, string pageTitle, string settingPageMsgId,
    string displayName, int position){PageId = pageId;PageTitle = pageTitle;DisplayName = displayName;Position = position;SettingPageMsgId = settingPageMsgId;children = new System.Collections.Generic.List<SettingsPage>();}

    public System.Guid PageId
    {get{return pageId;}private set{pageId = value;}}
    public string PageTitle
    {get{return pageTitle;}private set{pageTitle = value;}}
    public string DisplayName
    {get{return displayName;}private set{displayName = value;}}
    public string SettingPageMsgId
    {get{return settingPageMsgId;}private set{settingPageMsgId = value;}}
    public int Position
    {get{return position;}private set{position = value;}}
    public System.Collections.Generic.List<SettingsPage> Children
    {get{return children;}}
    public SettingsPage Parent
    {get{return parent;}set{parent = value;}}

    public void AddChild(SettingsPage page)
    {
      int i = 0;
      if (page.Position >= 0)
      {
        for (; i < Children.Count; i++)
        {
          // The page goes before the first unpositioned child or the first child with a larger
          // Position, so equal positions keep their arrival order; for example, adding Position 2
          // to [1, 3, -1] gives [1, 2, 3, -1].
          if (Children[i].Position <= -1 || page.Position < Children[i].Position)
            break;
        }
        Children.Insert(i, page);
        page.Parent = this;
        return;
      }
      // A page with a negative Position skips past all positioned children and lands before the
      // first unpositioned child whose DisplayName sorts after its own, using culture-sensitive
      // string.Compare; equal names go after the existing ones.
      for (; i < Children.Count; i++)
      {
        if (Children[i].Position >= 0)
          continue;
        if (string.Compare(page.DisplayName, Children[i].DisplayName) < 0)
          break;
      }
      Children.Insert(i, page);
      page.Parent = this;
    }
  }
}
