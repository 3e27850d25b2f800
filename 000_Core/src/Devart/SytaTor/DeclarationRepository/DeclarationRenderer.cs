using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
  /// <summary>
  /// The declaration renderer of the completion windows (the member list, quick info, parameter info
  /// and rename preview resolve it from the provider's container): a kind's caption is its name with
  /// spaces between the words, a data type is the declaration's own type text, and the format
  /// strings mark the keyword between the names in the keyword colour (&lt;color=R, G, B&gt;).
  /// </summary>
  public class DeclarationRenderer : IDeclarationRenderer
  {
    public string GetTypeString(IDeclaration declaration, bool lowerCase)
    {
      return declaration == null ? string.Empty : GetTypeString(declaration.Type, lowerCase);
    }

    public string GetTypeString(BitSet type, bool lowerCase)
    {
      DbObjectType kind = type as DbObjectType;
      string text = kind == null ? string.Empty : DbObjectType.ToString(kind, true);
      return lowerCase ? text.ToLowerInvariant() : text;
    }

    public string GetDataTypeString(IDeclaration declaration)
    {
      IDataTypeInfo dataType = (declaration as ITypedDeclaration)?.DataTypeInfo;
      return dataType == null ? string.Empty : dataType.GetTypeString(null);
    }

    /// <summary>The arguments: the keyword colour's R, G and B, the object's name, its alias, its kind.</summary>
    public string GetRenderString(DeclarationRenderString kind)
    {
      return "{3} <color={0}, {1}, {2}>AS</color> {4} ({5})";
    }

    /// <summary>No image list of kinds is shipped: the preview keeps its own icon.</summary>
    public int GetImageIndex(BitSet type)
    {
      return -1;
    }
  }
}
