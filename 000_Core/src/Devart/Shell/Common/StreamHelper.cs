using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Reads and writes the values of the shell's cache files. Numbers are little-endian; a bool is
  /// one byte; a string is its UTF-8 byte count (-1 for null) followed by the bytes; a stream is its
  /// length followed by its whole content; an image is a stream holding the image as PNG (length 0
  /// for none); a structure is a kind byte followed by the structure in a form that names its type,
  /// so that it can be read back without knowing the type. Each Read method reads what the Write
  /// method of the same name wrote.
  /// </summary>
  public static class StreamHelper
  {
    private const byte StructureSerialized = 0;
    private const byte StructureMarshaled = 1;

    public static void WriteByte(Stream stream, byte value)
    {
      stream.WriteByte(value);
    }

    public static byte ReadByte(Stream stream)
    {
      int value = stream.ReadByte();
      if (value < 0)
      {
        throw new EndOfStreamException();
      }
      return (byte)value;
    }

    public static void WriteBool(Stream stream, bool value)
    {
      stream.WriteByte(value ? (byte)1 : (byte)0);
    }

    public static bool ReadBool(Stream stream)
    {
      return ReadByte(stream) != 0;
    }

    /// <summary>
    /// Writes the value as two bytes; callers hand in counts and orders that fit a short.
    /// </summary>
    public static void WriteShort(Stream stream, int value)
    {
      WriteBytes(stream, BitConverter.GetBytes((short)value));
    }

    public static short ReadShort(Stream stream)
    {
      return BitConverter.ToInt16(ReadBytes(stream, 2), 0);
    }

    public static void WriteInt(Stream stream, int value)
    {
      WriteBytes(stream, BitConverter.GetBytes(value));
    }

    public static int ReadInt(Stream stream)
    {
      return BitConverter.ToInt32(ReadBytes(stream, 4), 0);
    }

    public static void WriteGuid(Stream stream, Guid value)
    {
      WriteBytes(stream, value.ToByteArray());
    }

    public static Guid ReadGuid(Stream stream)
    {
      return new Guid(ReadBytes(stream, 16));
    }

    public static void WriteString(Stream stream, string value)
    {
      if (value == null)
      {
        WriteInt(stream, -1);
        return;
      }
      byte[] bytes = Encoding.UTF8.GetBytes(value);
      WriteInt(stream, bytes.Length);
      WriteBytes(stream, bytes);
    }

    public static string ReadString(Stream stream)
    {
      int length = ReadInt(stream);
      if (length < 0)
      {
        return null;
      }
      return Encoding.UTF8.GetString(ReadBytes(stream, length));
    }

    /// <summary>
    /// The number of bytes that WriteStream writes for the stream: its length and its content.
    /// A reader skips a written stream by this count.
    /// </summary>
    public static int ObtainStreamSize(Stream stream)
    {
      return sizeof(int) + (int)stream.Length;
    }

    /// <summary>
    /// Writes the whole content of the source, from its start whatever its position, after its
    /// length. The source's position is kept.
    /// </summary>
    public static void WriteStream(Stream stream, Stream source)
    {
      long position = source.Position;
      WriteInt(stream, (int)source.Length);
      source.Position = 0;
      byte[] buffer = new byte[81920];
      int read;
      while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
      {
        stream.Write(buffer, 0, read);
      }
      source.Position = position;
    }

    /// <summary>
    /// Reads a stream that WriteStream wrote into a new memory stream positioned at its start.
    /// </summary>
    public static MemoryStream ReadStream(Stream stream)
    {
      int length = ReadInt(stream);
      MemoryStream result = new MemoryStream(ReadBytes(stream, length), 0, length, true, true);
      result.Position = 0;
      return result;
    }

    public static void WriteImage(Stream stream, Image image)
    {
      using (MemoryStream imageStream = new MemoryStream())
      {
        if (image != null)
        {
          image.Save(imageStream, ImageFormat.Png);
        }
        WriteStream(stream, imageStream);
      }
    }

    /// <summary>
    /// Reads an image that WriteImage wrote; null where none was written.
    /// </summary>
    public static Image ReadImage(Stream stream)
    {
      using (MemoryStream imageStream = ReadStream(stream))
      {
        if (imageStream.Length == 0)
        {
          return null;
        }
        using (Image image = Image.FromStream(imageStream))
        {
          return new Bitmap(image);
        }
      }
    }

    /// <summary>
    /// Writes a structure. A serializable one is written with the binary formatter; any other is
    /// written as its type's name and its marshaled bytes.
    /// </summary>
    public static void WriteStructure(Stream stream, object structure)
    {
      if (structure == null)
      {
        throw new ArgumentNullException("structure");
      }
      Type type = structure.GetType();
      if (type.IsSerializable)
      {
        stream.WriteByte(StructureSerialized);
        new BinaryFormatter().Serialize(stream, structure);
        return;
      }
      stream.WriteByte(StructureMarshaled);
      WriteString(stream, type.AssemblyQualifiedName);
      int size = Marshal.SizeOf(type);
      byte[] bytes = new byte[size];
      IntPtr buffer = Marshal.AllocHGlobal(size);
      try
      {
        Marshal.StructureToPtr(structure, buffer, false);
        Marshal.Copy(buffer, bytes, 0, size);
      }
      finally
      {
        Marshal.FreeHGlobal(buffer);
      }
      WriteBytes(stream, bytes);
    }

    /// <summary>
    /// Reads a structure that WriteStructure wrote, of whatever type it was written with.
    /// </summary>
    public static object ReadStructure(Stream stream)
    {
      byte kind = ReadByte(stream);
      if (kind == StructureSerialized)
      {
        return new BinaryFormatter().Deserialize(stream);
      }
      if (kind != StructureMarshaled)
      {
        throw new InvalidDataException("Unknown structure kind " + kind + ".");
      }
      Type type = Type.GetType(ReadString(stream), true);
      int size = Marshal.SizeOf(type);
      byte[] bytes = ReadBytes(stream, size);
      IntPtr buffer = Marshal.AllocHGlobal(size);
      try
      {
        Marshal.Copy(bytes, 0, buffer, size);
        return Marshal.PtrToStructure(buffer, type);
      }
      finally
      {
        Marshal.FreeHGlobal(buffer);
      }
    }

    /// <summary>
    /// Reads a structure and checks that it is of the type asked for.
    /// </summary>
    public static object ReadStructure(Stream stream, Type type)
    {
      object structure = ReadStructure(stream);
      if (structure == null || !type.IsInstanceOfType(structure))
      {
        throw new InvalidDataException("The stream holds no " + type.Name + " here.");
      }
      return structure;
    }

    public static T ReadStructure<T>(Stream stream)
    {
      return (T)ReadStructure(stream, typeof(T));
    }

    private static void WriteBytes(Stream stream, byte[] bytes)
    {
      stream.Write(bytes, 0, bytes.Length);
    }

    private static byte[] ReadBytes(Stream stream, int count)
    {
      byte[] bytes = new byte[count];
      int offset = 0;
      while (offset < count)
      {
        int read = stream.Read(bytes, offset, count - offset);
        if (read <= 0)
        {
          throw new EndOfStreamException();
        }
        offset += read;
      }
      return bytes;
    }
  }
}
