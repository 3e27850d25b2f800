using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// StreamHelper under the namespace that the files of the shell's other version name it by;
  /// each member is that of Devart.Shell.Common.StreamHelper.
  /// </summary>
  public static class StreamHelper
  {
    public static void WriteByte(Stream stream, byte value)
    {
      Devart.Shell.Common.StreamHelper.WriteByte(stream, value);
    }

    public static byte ReadByte(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadByte(stream);
    }

    public static void WriteBool(Stream stream, bool value)
    {
      Devart.Shell.Common.StreamHelper.WriteBool(stream, value);
    }

    public static bool ReadBool(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadBool(stream);
    }

    public static void WriteShort(Stream stream, int value)
    {
      Devart.Shell.Common.StreamHelper.WriteShort(stream, value);
    }

    public static short ReadShort(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadShort(stream);
    }

    public static void WriteInt(Stream stream, int value)
    {
      Devart.Shell.Common.StreamHelper.WriteInt(stream, value);
    }

    public static int ReadInt(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadInt(stream);
    }

    public static void WriteGuid(Stream stream, Guid value)
    {
      Devart.Shell.Common.StreamHelper.WriteGuid(stream, value);
    }

    public static Guid ReadGuid(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadGuid(stream);
    }

    public static void WriteString(Stream stream, string value)
    {
      Devart.Shell.Common.StreamHelper.WriteString(stream, value);
    }

    public static string ReadString(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadString(stream);
    }

    public static int ObtainStreamSize(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ObtainStreamSize(stream);
    }

    public static void WriteStream(Stream stream, Stream source)
    {
      Devart.Shell.Common.StreamHelper.WriteStream(stream, source);
    }

    public static MemoryStream ReadStream(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadStream(stream);
    }

    public static void WriteImage(Stream stream, Image image)
    {
      Devart.Shell.Common.StreamHelper.WriteImage(stream, image);
    }

    public static Image ReadImage(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadImage(stream);
    }

    public static void WriteStructure(Stream stream, object structure)
    {
      Devart.Shell.Common.StreamHelper.WriteStructure(stream, structure);
    }

    public static object ReadStructure(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadStructure(stream);
    }

    public static object ReadStructure(Stream stream, Type type)
    {
      return Devart.Shell.Common.StreamHelper.ReadStructure(stream, type);
    }

    public static T ReadStructure<T>(Stream stream)
    {
      return Devart.Shell.Common.StreamHelper.ReadStructure<T>(stream);
    }
  }
}
