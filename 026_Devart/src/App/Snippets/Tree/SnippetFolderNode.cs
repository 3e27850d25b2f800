/*
 * Represents a folder of snippet files in a snippet explorer tree. CreateChildren scans the folder
 * on disk for subfolders and .snippet files. It keeps the inner list with all folders ahead of all
 * snippets, each group sorted by the shared comparer, and reports additions and deletions to the
 * owning SnippetHierarchy before recursing into subfolders. SyncChildren merges another folder's
 * already built children into this one position by position, and Clone produces the deep copies
 * that feed that merge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using CodeSnippets2;
using NodeCloning;
using App.Snippets.Comparison;
using koQAGtRTMEPYsNINRlh;

namespace App.Snippets.Tree
{
  internal class SnippetFolderNode : Devart.Shell.Common.FolderItem, INodeCloner
  {
    private bool isEnvironmentFolder;
    SnippetNodeComparer comparer = new SnippetNodeComparer();

    public SnippetFolderNode(string folderName, bool isEnvironmentFolder)
      : base(folderName, false)
    {
      this.isEnvironmentFolder = isEnvironmentFolder;
      // Environment folders cannot be renamed or deleted.
      this.CanEditText = this.CanDeleteNode = !isEnvironmentFolder;
      this.objectType = "CodeSnippetCollection";
      this.dataFormat = "CF_CODE_SNIPPET_NODE";
    }

    public override IDataObject CreateDataObject()
    {
      // Drag and clipboard data is produced only for a folder that exists on disk; the check also
      // refreshes the node's overlay.
      if (CheckFolderExists())
        return new DataObject(dataFormat, this);
      return null;
    }

    public override string ToString()
    {
      return this.Name;
    }

    public void UpdateHasNodes()
    {
      this.HasNodes = this.InnerList.Count == 0 ? false : true;
    }

    /// <summary>
    /// Matches refNode against the freshly scanned list. A missing match queues refNode for
    /// removal, and a found match is taken out of the scanned list, so that list ends up holding
    /// only new entries. Example: existing A and B, scanned B and C, gives A queued and C left to
    /// insert.
    /// </summary>
    void CheckExistanceInNodeList(List<INode> nodeList, List<INode> nodesToRemove, INode refNode, SnippetHierarchy h)
    {
      int index = nodeList.FindIndex(delegate(INode match)
      {
        return h.AreEquivalentNodes(match, refNode);
      });

      if (index < 0)
      {
        nodesToRemove.Add(refNode);
      }
      else
      {
        nodeList.RemoveAt(index);
      }
    }

    /// <summary>
    /// Returns the index of the first snippet, which is the boundary between the folder and snippet
    /// sections, or Count when there is none. Example: [F1, F2] gives 2, and [S1] gives 0.
    /// </summary>
    int FindCodeSnippetIndex()
    {
      int index = InnerList.Count;

      for (int i = 0; i < InnerList.Count; i++)
      {
        if (InnerList[i] is SnippetNode)
        {
          index = i;
          break;
        }
      }

      return index;
    }

    /// <summary>
    /// Each node goes before the first node in its section that compares greater, or at the section
    /// end, so an equal node lands after existing ones. Example: inserting b into [a, c] gives
    /// index 1.
    /// </summary>
    void InsertNodesInSortedList(List<INode> newNodes, bool isFolderList, SnippetHierarchy explorer)
    {
      int codeSnippetIndex = FindCodeSnippetIndex();
      for (int i = 0; i < newNodes.Count; i++)
      {
        INode node = newNodes[i];

        int interval_start;
        int interval_end;

        if (isFolderList)
        {
          interval_start = 0;
          interval_end = codeSnippetIndex;
        }
        else
        {
          interval_start = codeSnippetIndex;
          // InnerList.Count is read again for every node because each snippet insert grows the
          // list.
          interval_end = InnerList.Count;
        }

        int indexToInsert = interval_end;
        for (int j = interval_start; j < interval_end ; j++)
        {
          object innerNode = InnerList[j];
          if(comparer.Compare(node, innerNode) < 0)
          {
            indexToInsert = j;
            break;
          }

        }
        InnerList.Insert(indexToInsert, node);
        explorer.NotifyNodeAdded(node);
        if (isFolderList)
        {
          // An inserted folder shifts the snippet section one place to the right.
          codeSnippetIndex++;
        }
      }
    }

    public void InsertNodeFromClipboard(INode node)
    {
      // Parent links are set before insertion so the hierarchy notification sees the node in
      // place.
      node.ParentNode = this;
      node.ParentHierarchy = this.ParentHierarchy;
      List<INode> nodeList = new List<INode>();
      nodeList.Add(node);
      InsertNodesInSortedList(nodeList, node is SnippetFolderNode, (SnippetHierarchy)this.ParentHierarchy);
      UpdateHasNodes();
    }

    /// <summary>
    /// The two sections are sorted separately so folders stay ahead of snippets; with no folders, a
    /// single sort covers the whole list.
    /// </summary>
    void SortInnerList()
    {
      int indexSnippetItem = FindCodeSnippetIndex();

      if (indexSnippetItem != 0)
      {
        InnerList.Sort(0, indexSnippetItem, comparer);
        InnerList.Sort(indexSnippetItem, InnerList.Count - indexSnippetItem, comparer);
      }
      else
      {
        InnerList.Sort(0, InnerList.Count, comparer);
      }
    }

    public override void CreateChildren(IList list)
    {
      // The disk scan runs only when list is null; the recursive calls pass null.
      if (list != null)
        return;

      SnippetHierarchy snippetsExplorerHierarchy = (SnippetHierarchy)ParentHierarchy;

      string[] dirNames = System.IO.Directory.GetDirectories(Path);
      string[] fileNames = System.IO.Directory.GetFiles(Path, "*.snippet");

      List<INode> folders = new List<INode>(dirNames.Length);
      List<INode> snippets = new List<INode>(fileNames.Length);
      List<INode> nodesToRemove = new List<INode>();

      foreach (string directory in dirNames)
      {
        folders.Add(new SnippetFolderNode(directory, false)
        {
          ParentNode = this,
          ParentHierarchy = snippetsExplorerHierarchy
        });
      }

      foreach (string fileName in fileNames)
      {
        SnippetNode snippetItem = new SnippetNode(fileName);
        snippetItem.ParentNode = this;
        snippetItem.ParentHierarchy = snippetsExplorerHierarchy;
        // Files whose Snippet is null are left out of the tree.
        if (snippetItem.Snippet != null)
          snippets.Add(snippetItem);
      }
      folders.Sort(comparer);
      snippets.Sort(comparer);

      // With no window, the list is rebuilt from scratch. Otherwise existing node objects are
      // kept, and only vanished and newly found nodes are reported.
      if (snippetsExplorerHierarchy.HierarchyWindow == null)
      {
        Clear();
        InsertNodesInSortedList(folders, true, snippetsExplorerHierarchy); //folders
        InsertNodesInSortedList(snippets, false, snippetsExplorerHierarchy); //files
      }
      else
      {
        // Check File items if they are still there.
        foreach (INode refNode in InnerList)
        {
          if (refNode is SnippetFolderNode)
          {
            CheckExistanceInNodeList(folders, nodesToRemove, refNode, snippetsExplorerHierarchy);
            continue;
          }

          if (refNode is SnippetNode)
          {
            CheckExistanceInNodeList(snippets, nodesToRemove, refNode, snippetsExplorerHierarchy);
          }
        }

        // Remove not existing items from folder.
        foreach (INode forRemovingNode in nodesToRemove)
        {
          // Removal waits until after the loop, because changing InnerList while enumerating it
          // would break the enumeration.
          InnerList.Remove(forRemovingNode);
          snippetsExplorerHierarchy.NotifyNodeDeleted(forRemovingNode);
        }

        // Insert new FileItems to folder after all.
        InsertNodesInSortedList(folders, true, snippetsExplorerHierarchy); //folders
        InsertNodesInSortedList(snippets, false, snippetsExplorerHierarchy); //files
      }

      // Every subfolder is rescanned, including those kept from an earlier scan.
      for (int i = 0; i < InnerList.Count; i++)
      {
        SnippetFolderNode node = InnerList[i] as SnippetFolderNode;
        if (node != null)
          node.CreateChildren(null);
      }
      this.UpdateHasNodes();
    }

    protected override Devart.Shell.Common.FolderItem CreateNewFolder(string newFolderPath)
    {
      return new SnippetFolderNode(newFolderPath, false);
    }

    /// <summary>
    /// A missing folder gets overlay 57 and a refresh. An existing folder clears any overlay to -1,
    /// refreshing only if one was set.
    /// </summary>
    internal bool CheckFolderExists()
    {
      if (!this.Exists)
      {
        this.OverlayIndex = 57;
        this.ParentHierarchy.UpdateNodeStatus(this);
        Tracer.WriteInfoLine("Corresponding folder doesn't exist or you don't have enough permition");
        return false;
      }

      if (this.OverlayIndex != -1)
      {
        this.OverlayIndex = -1;
        this.ParentHierarchy.UpdateNodeStatus(this);
      }

      return true;
    }

    /// <summary>
    /// Puts a folder before a snippet whatever their names, matching the section layout, and
    /// otherwise defers to the comparer.
    /// </summary>
    private int FindIndex(INode node1, INode node2)
    {
      //always place folders before snippets
      if ((node1 is SnippetFolderNode) && (node2 is SnippetNode))
      {
        return -1;
      }

      if ((node1 is SnippetNode) && (node2 is SnippetFolderNode))
      {
        return 1;
      }

      return comparer.Compare(node1, node2);
    }

    /// <summary>
    /// refNode1 comes from the new folder and refNode2 is the existing node. FindIndex never
    /// returns 0 for a folder and snippet pair, so the casts match the kinds.
    /// </summary>
    private void MergeNodes(INode refNode1, INode refNode2)
    {
      SnippetFolderNode folder1 = refNode1 as SnippetFolderNode;
      if (folder1 != null)
      {
        ((SnippetFolderNode)refNode2).SyncChildren(folder1);
        return;
      }

      SnippetNode snippet1 = refNode1 as SnippetNode;
      if (snippet1 != null)
      {
        ((SnippetNode)refNode2).MergeData(snippet1);
      }
    }

    /// <summary>
    /// Both lists share the same ordering, so each position is compared as in a merge. A smaller
    /// new node is cloned in. A smaller existing node is removed, and i-- retries the same new
    /// node. Equal nodes are merged in place. Example: existing [A, C] and new [B, C]: A is
    /// removed, B is inserted, then C is merged.
    /// </summary>
    public void SyncChildren(SnippetFolderNode newFolder)
    {
      SnippetHierarchy hierarchy = (SnippetHierarchy)ParentHierarchy;

      for (int i = 0; i < newFolder.InnerList.Count; i++)
      {
        INode refNode1 = (INode)newFolder.InnerList[i];

        if (i < InnerList.Count)
        {
          INode refNode2 = (INode)InnerList[i];

          int compareResult = FindIndex(refNode1, refNode2);

          if (compareResult < 0)
          {
            INode newNode = CloneNode(refNode1, this, hierarchy);
            InnerList.Insert(i, newNode);
            AddToHierarchy(hierarchy, newNode);
          }
          else if (compareResult > 0)
          {
            InnerList.RemoveAt(i--);
            hierarchy.NotifyNodeDeleted(refNode2);
          }
          else if (compareResult == 0)
          {
            MergeNodes(refNode1, refNode2);
            hierarchy.NotifyNodeChanged(refNode2);
          }
        }
        else
        {
          // Once the existing list is exhausted, remaining new nodes are appended as clones.
          INode newNode = CloneNode(refNode1, this, hierarchy);
          InnerList.Add(newNode);
          AddToHierarchy(hierarchy, newNode);
        }
      }

      //Delete remaining nodes.
      if (InnerList.Count > newFolder.InnerList.Count)
      {
        // Existing nodes past the new count have no counterpart; removing from the end keeps lower
        // indices valid.
        for (int i = InnerList.Count - 1; i >= newFolder.InnerList.Count; i--)
        {
          INode refNode = (INode)(InnerList[i]);
          InnerList.RemoveAt(i);
          hierarchy.NotifyNodeDeleted(refNode);
        }
      }
    }

    /// <summary>
    /// A cloned folder arrives with its children already built, so its descendants are announced
    /// depth first after the folder itself.
    /// </summary>
    private void AddToHierarchy(SnippetHierarchy hierarchy, INode node)
    {
      hierarchy.NotifyNodeAdded(node);
      SnippetFolderNode folder = node as SnippetFolderNode;
      if (folder != null)
      {
        foreach (INode innerNode in folder.InnerList)
        {
          AddToHierarchy(hierarchy, innerNode);
        }
      }
    }

    /// <summary>
    /// Returns null for a node that does not implement INodeCloner.
    /// </summary>
    INode CloneNode(INode refNode, INode parent, IHierarchy hierarchy)
    {
      INode newNode = null;

      INodeCloner snippetCloneable = refNode as INodeCloner;
      if (snippetCloneable != null)
      {
        newNode = snippetCloneable.Clone(parent, hierarchy);
      }
      return newNode;
    }

    /// <summary>
    /// Makes a deep copy without touching the disk. The copy keeps the path, environment flag and
    /// expansion state, and recomputes HasNodes. Children that cannot be cloned are skipped.
    /// </summary>
    public INode Clone(INode parent, IHierarchy hierarchy)
    {
      SnippetFolderNode newFolderItem = new SnippetFolderNode(this.Path, isEnvironmentFolder);
      newFolderItem.ParentNode = parent;
      newFolderItem.ParentHierarchy = hierarchy;

      foreach (INode refNode in this.InnerList)
      {
        INode newNode = CloneNode(refNode, newFolderItem, hierarchy);
        if (newNode != null)
          newFolderItem.InnerList.Add(newNode);
      }

      newFolderItem.UpdateHasNodes();
      newFolderItem.IsExpanded = this.IsExpanded;

      return newFolderItem;
    }
  }
}
