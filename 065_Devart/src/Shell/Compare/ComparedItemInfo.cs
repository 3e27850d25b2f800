/*
 * Value type describing one side of a comparison: file name, display title, language extension,
 * source-control paths and revision, a starting line, a temp-file flag, an item kind and a list of
 * conflict blocks. Equality and hashing use only the kind and the file name, so two infos for the
 * same file with different titles or revisions compare equal. The string fields are marshaled as
 * BSTRs when the struct crosses to unmanaged code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Devart.Shell.Compare
{
  public struct ComparedItemInfo
  {
    [MarshalAs(UnmanagedType.BStr)]
    private String fileName;
    [MarshalAs(UnmanagedType.BStr)]
    private String title;
    [MarshalAs(UnmanagedType.BStr)]
    private String langExt;
    [MarshalAs(UnmanagedType.BStr)]
    private String originalFilePath;
    [MarshalAs(UnmanagedType.BStr)]
    private String repositoryFilePath;
    [MarshalAs(UnmanagedType.BStr)]
    private String revision;
    private Int32 initialLine;
    private Boolean isTempFile;
    private ComparedItemType type;
    /// <summary>
    /// Copies of the struct share this one list, so blocks added through one copy show in every
    /// copy. default(ComparedItemInfo) leaves it null, since only the constructors allocate it.
    /// </summary>
    private readonly List<ConflictBlock> conflictBlocks;
    
    [ MethodImpl( MethodImplOptions.NoInlining )]
    public ComparedItemInfo(String fileName)
      : this(ComparedItemType.Common, fileName, String.Empty, String.Empty, false)
    { }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public ComparedItemInfo(ComparedItemType type, String fileName)
      : this(type, fileName, String.Empty, String.Empty, false)
    { }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public ComparedItemInfo(ComparedItemType type, String fileName, String title, String langExt, Boolean isTempFile)
    {
      this.type = type;
      this.fileName = fileName;
      this.title = title;
      this.langExt = langExt;
      this.isTempFile = isTempFile;
      originalFilePath = String.Empty;
      repositoryFilePath = String.Empty;
      revision = String.Empty;
      // -1 is the initial line, and the source-control fields start as empty strings rather than
      // null.
      initialLine = -1;
      conflictBlocks = new List<ConflictBlock>();
    }

    public static ComparedItemInfo Empty
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        // Builds a fresh instance on each access with kind None, so Empty equals any info whose
        // kind is None and whose file name is empty.
        return new ComparedItemInfo(ComparedItemType.None, String.Empty, String.Empty, String.Empty, false);
      }
    }

    public ComparedItemType Type
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return type;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set
      {
        type = value;
      }
    }

    public String FileName
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return fileName;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set {
        fileName = value;
      }
    }

    public String Title
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return title;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set {
        title = value;
      }
    }

    public String LangExt
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return langExt;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set {
        langExt = value;
      }
    }

    public String OriginalFilePath
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return originalFilePath;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set {
        originalFilePath = value;
      }
    }

    public String RepositoryFilePath
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return repositoryFilePath;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set {
        repositoryFilePath = value;
      }
    }

    public String Revision
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return revision;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set {
        revision = value;
      }
    }

    public Boolean IsTempFile
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return isTempFile;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set {
        isTempFile = value;
      }
    }

    public Int32 InitialLine
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return initialLine;
      }
      [ MethodImpl( MethodImplOptions.NoInlining )]
      set {
        initialLine = value;
      }
    }

    /// <summary>
    /// There is no setter, so callers change the contents of the list, never the reference.
    /// </summary>
    public List<ConflictBlock> ConflictBlocks
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get {
        return conflictBlocks;
      }
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static bool operator ==(ComparedItemInfo first, ComparedItemInfo second)
    {
      return first.Equals(second);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static bool operator !=(ComparedItemInfo first, ComparedItemInfo second)
    {
      return !(first == second);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public override bool Equals(Object obj)
    {
      // Null and boxed values of other types are not equal.
      if (!(obj is ComparedItemInfo))
        return false;
      ComparedItemInfo other = (ComparedItemInfo)obj;
      // File names use ordinal, case-sensitive string equality, so C:\A.txt and c:\a.txt differ.
      if (other.Type == Type && other.FileName == FileName)
        return true;
      else
        return false;
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public override int GetHashCode()
    {
      // An XOR of the same two fields that Equals uses keeps equal values hashing alike.
      return Type.GetHashCode() ^ FileName.GetHashCode();
    }
  }
}
