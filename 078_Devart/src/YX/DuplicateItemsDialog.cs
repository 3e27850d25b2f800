/*
 * Holds one document or project chosen for duplication, with its save options, new name and six
 * flags, and sorts such entries by displayed name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.Shell.Utils;
using Devart.Common;


namespace YX
{
  internal sealed class DuplicateItemInfo
  {
    public object Item;
    public Devart.Shell.SaveOptions SaveOptions;
    public string NewName;
    public bool Option1;
    public bool Option2;
    public bool Option3;
    public bool Option4;
    public bool Option5;
    public bool Option6;

    public DuplicateItemInfo(object item, Devart.Shell.SaveOptions saveOptions, string newName)
    {
      Item = item;
      SaveOptions = saveOptions;
      NewName = newName;
    }
    public override string ToString()
    {
      if (Item is Devart.Shell.IDocument)
        return ((Devart.Shell.IDocument) Item).Name;
      return ((Devart.Shell.IProject) Item).Name;
    }
  }
  
  internal sealed class DuplicateItemComparer : IComparer<DuplicateItemInfo>
  {
    /// <summary>
    /// Compares the names returned by ToString, ignoring case. ToString casts any non-document Item
    /// to IProject.
    /// </summary>
    public int Compare(DuplicateItemInfo i, DuplicateItemInfo j)
    {
      return String.Compare(i.ToString(), j.ToString(), true);
    }
  }
}
