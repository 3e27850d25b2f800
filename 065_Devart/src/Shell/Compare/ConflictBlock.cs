/*
 * Immutable record of a conflict region: an identifier, a starting line, a line count and a hash,
 * with a fixed binary layout for storage. Read consumes exactly what Write produces, in the same
 * order: 16 GUID bytes and then three 32-bit integers, 28 bytes per block.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Devart.Common;
using Devart.Shell.Interfaces.Compare;

namespace Devart.Shell.Compare
{
  public sealed class ConflictBlock
  {
    private readonly Guid id;
    private readonly int startLine;
    private readonly int lineCount;
    private readonly int hash;
    
    [ MethodImpl( MethodImplOptions.NoInlining )]
    public ConflictBlock(Guid id, int startLine, int lineCount, int hash)
    {
      this.id = id;
      this.startLine = startLine;
      this.lineCount = lineCount;
      this.hash = hash;
    }

    public Guid Id
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return this.id;
      }
    }

    public int StartLine
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return this.startLine;
      }
    }

    public int LineCount
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return this.lineCount;
      }
    }

    public int EndLine
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        // The end is one past the block: a start of 10 with 3 lines gives 13.
        return this.startLine + this.lineCount;
      }
    }

    public int Hash
    {
      [ MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return this.hash;
      }
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public static ConflictBlock Read(BinaryReader reader)
    {
      // If fewer than 16 bytes remain, the Guid constructor throws, and the integer reads throw at
      // end of stream.
      var id = new Guid(reader.ReadBytes(16));
      int startLine = reader.ReadInt32();
      int lineCount = reader.ReadInt32();
      int hash = reader.ReadInt32();
      return new ConflictBlock(id, startLine, lineCount, hash);
    }

    [ MethodImpl( MethodImplOptions.NoInlining )]
    public void Write(BinaryWriter writer)
    {
      writer.Write(Id.ToByteArray());
      writer.Write(StartLine);
      writer.Write(LineCount);
      writer.Write(Hash);
    }
  }
}
