/*
 * Entity definition that also carries a module name, written after the base fields in binary
 * serialization. Read must consume the fields in the same order that Write emits them.
 */
using System;
using Devart.Data.Expressions;

namespace Devart.Data.Zoho.APIVersion1
{
  internal sealed class ModuleInfo : EntityDefinition
  {
    private string moduleName;
    public ModuleInfo(SchemaObjectCache schema)
      : base(schema)
    {
    }

    internal string ModuleName
    {
      get { return moduleName; }
      set { moduleName = value; }
    }

    public override void Write(System.IO.BinaryWriter writer)
    {
      base.Write(writer);
      // A null name is stored as an empty string, so after Read it comes back as empty rather than
      // null.
      writer.Write(this.ModuleName ?? string.Empty);
    }

    public override void Read(System.IO.BinaryReader reader)
    {
      base.Read(reader);
      ModuleName = reader.ReadString();
    }
  }
}
