using System;
using Devart.Data.Expressions;
using Type = Devart.Data.Expressions.Type;

namespace Devart.Data.Zoho.APIVersion1
{
  /// <summary>
  /// Table metadata that also carries the module name used in requests.
  /// </summary>
  internal sealed class ModuleInfo : TableDescriptor
  {
    private string moduleName;
    public ModuleInfo(ZohoSchemaBase schema)
      : base(schema)
    {
    }

    internal string ModuleName
    {
      get { return moduleName; }
      set { moduleName = value; }
    }

    public override void WriteState(System.IO.BinaryWriter writer)
    {
      base.WriteState(writer);
      // Null is written as empty because BinaryWriter.Write(string) throws on null. After a read,
      // such a name comes back as "".
      writer.Write(this.ModuleName ?? string.Empty);
    }

    public override void ReadState(System.IO.BinaryReader reader)
    {
      base.ReadState(reader);
      ModuleName = reader.ReadString();
    }
  }
}
