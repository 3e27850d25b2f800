using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget SOAP API's type catalogue, read once from the resource
  /// Devart.Data.ExactTarget.Wsdl.xml (000_Core/resources): complexType, scalarType (with the
  /// ExactTargetNativeType it maps to) and enum (with its space-separated values) elements.
  /// </summary>
  internal static class ExactTargetWsdl
  {
    internal static readonly WsdlMetadata Metadata;

    static ExactTargetWsdl()
    {
      XDocument document;
      using (var stream = typeof(ExactTargetWsdl).Assembly.GetManifestResourceStream("Devart.Data.ExactTarget.Wsdl.xml"))
        document = XDocument.Load(stream);
      var types = new Dictionary<string, WsdlType>();
      foreach (XElement element in document.Root.Elements())
      {
        string name = (string)element.Attribute("name");
        if (element.Name == "complexType")
          types[name] = new WsdlComplexType { Name = name };
        else if (element.Name == "scalarType")
          types[name] = new WsdlScalarType { Name = name, Type = (ExactTargetNativeType)System.Enum.Parse(typeof(ExactTargetNativeType), (string)element.Attribute("type")) };
        else if (element.Name == "enum")
          types[name] = new WsdlEnum { Name = name, Values = ((string)element.Attribute("values")).Split(' ').ToList() };
      }
      Metadata = new WsdlMetadata { Types = types };
    }
  }
}
