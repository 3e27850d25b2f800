/*
 * Pairs a type name with its metadata and descriptor, held in public fields set by the
 * constructor.
 */
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class TypeBinding
  {
    public string Name;
    public TypeMetadata Metadata;
    public TypeDescriptor Descriptor;

    public TypeBinding(string name, TypeMetadata metadata, TypeDescriptor descriptor)
    {
      this.Name = name;
      this.Metadata = metadata;
      this.Descriptor = descriptor;
    }
  }
}
