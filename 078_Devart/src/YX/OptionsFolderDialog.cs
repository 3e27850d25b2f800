/*
 * Value holders that describe registered document types: their file extensions and file filters,
 * each with a suffix length, plus an ordering value for each file object kind. DocumentTypeInfo
 * owns lists of both and keeps its filters sorted by suffix length as they are added.
 * FileObjectKindOrderComparer sorts kind orders in ascending order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace YX
{
  /// <summary>
  /// Holds an extension string and a suffix length, both fixed at construction.
  /// </summary>
  internal sealed class FileExtensionInfo
  {
    private string extension;
    private int suffixLength;

    public FileExtensionInfo(string fileFilterExtension, int suffixLength)
    { 
      SetExtension(fileFilterExtension);
      SetSuffixLength(suffixLength);
    }
    public string GetExtension()
    {
      return this.extension;
    }
    private void SetExtension(string value)
    {
      this.extension = value;
    }
    public int GetSuffixLength()
    {
      return this.suffixLength;
    }
    private void SetSuffixLength(int value)
    {
      this.suffixLength = value;
    }
  }

  /// <summary>
  /// Holds a filter string, suffix length and usage, all fixed at construction.
  /// </summary>
  internal sealed class FileFilterInfo
  {
    private string filter;
    private int suffixLength;
    private Devart.Shell.FilterUsages usage;
    public FileFilterInfo(string fileFilterExtension, int suffixLength, Devart.Shell.FilterUsages usage)
    { 
      Filter = fileFilterExtension;
      SetSuffixLength(suffixLength);
      this.Usage = usage;
    }
    public string Filter
    {
      get { return this.filter; }
      private set { this.filter = value; }
    }
    public int GetSuffixLength()
    {
      return this.suffixLength;
    }
    private void SetSuffixLength(int value)
    {
      this.suffixLength = value;
    }
    public Devart.Shell.FilterUsages Usage
    {
      get { return this.usage; }
      private set { this.usage = value; }
    }
  }

  internal sealed class DocumentTypeInfo
  {
    private string name;
    private string fileObjectKind;
    private Guid documentType;
    private Guid moduleId;
    private Guid logicalViewId;
    /// <summary>
    /// Exposed only as array copies through Extensions and Filters, so callers cannot change these
    /// lists.
    /// </summary>
    private List<FileExtensionInfo> extensions = new List<FileExtensionInfo>();
    private List<FileFilterInfo> filters = new List<FileFilterInfo>();
    private Devart.Shell.IDocumentFactory documentFactory;

    public string Name
    {
      get { return this.name; }
      private set { this.name = value; }
    }
    public string GetFileObjectKind()
    {
      return this.fileObjectKind;
    }
    private void SetFileObjectKind(string value)
    {
      this.fileObjectKind = value;
    }
    public Guid GetDocumentType()
    {
      return this.documentType;
    }
    private void SetDocumentType(Guid value)
    {
      this.documentType = value;
    }
    public Guid ModuleId
    {
      get { return this.moduleId; }
      private set { this.moduleId = value; }
    }
    public Guid GetLogicalViewId()
    {
      return this.logicalViewId;
    }
    private void SetLogicalViewId(Guid value)
    {
      this.logicalViewId = value;
    }
    /// <summary>
    /// The factory is the only value that can be set after construction.
    /// </summary>
    public Devart.Shell.IDocumentFactory GetDocumentFactory()
    {
      return this.documentFactory;
    }
    public void SetDocumentFactory(Devart.Shell.IDocumentFactory value)
    {
      this.documentFactory = value;
    }
    public FileExtensionInfo[] Extensions
    {
      get { return this.extensions.ToArray(); }
    }
    public FileFilterInfo[] Filters
    {
      get { return this.filters.ToArray(); }
    }
    public DocumentTypeInfo(string doctypeName, string fileObjectKindUid, Guid docTypeGuid, Guid moduleId, Guid logicalViewId)
    {
      this.Name = doctypeName;
      this.SetFileObjectKind(fileObjectKindUid);
      this.SetDocumentType(docTypeGuid);
      this.ModuleId = moduleId;
      this.SetLogicalViewId(logicalViewId);
    }
    public void AddExtension(string fileFilterExtension, int suffixLength)
    {
      this.extensions.Add(new FileExtensionInfo(fileFilterExtension, suffixLength));
    }
    /// <summary>
    /// Inserts the new filter after every filter whose suffix length is not greater, keeping the
    /// list ascending and equal lengths in insertion order. Example: with lengths [1,3,3], a new 3
    /// moves the index to 3 and is appended; a new 2 stops at index 1, giving [1,2,3,3].
    /// </summary>
    public void AddFilter(string extension, int suffixLength, Devart.Shell.FilterUsages usage)
    {
      FileFilterInfo filter = new FileFilterInfo(extension, suffixLength, usage);
      int index = 0;

      while (index < filters.Count && (filter.GetSuffixLength() >= Filters[index].GetSuffixLength()))
        index++;

      filters.Insert(index, filter);
    }
  }

  internal sealed class FileObjectKindOrder
  {
    private Guid fileObjectKind;
    private int order;

    public FileObjectKindOrder(Guid fileObjectKind, int order)
    {
      this.SetFileObjectKind(fileObjectKind);
      this.SetOrder(order);
    }
    public Guid GetFileObjectKind()
    {
      return this.fileObjectKind;
    }
    private void SetFileObjectKind(Guid value)
    {
      this.fileObjectKind = value;
    }
    public int GetOrder()
    {
      return this.order;
    }
    private void SetOrder(int value)
    {
      this.order = value;
    }
  }
  

  /// <summary>
  /// Orders by the order value only, smallest first. Equal orders compare as 0, so the Guid plays
  /// no part.
  /// </summary>
  internal sealed class FileObjectKindOrderComparer : IComparer<FileObjectKindOrder>
  {
    public int Compare(FileObjectKindOrder x, FileObjectKindOrder y)
    {
      if (x.GetOrder() < y.GetOrder())
        return -1;

      if (x.GetOrder() > y.GetOrder())
        return 1;

      return 0;
    }
  }
}
