/*
 * Builds the Magento type metadata from a WSDL file and saves it as gzip-compressed JSON, with the
 * same serializer and compression that MagentoWsdl reads back. ReadWsdl collects every named
 * schema type into loadedTypes and seeds wsMetadata with scalar types. ProcessXmlSchemaTypes then
 * turns each complex type named in supportedClasses into a WsdlComplexType through
 * GetOrCreateWsdlType. One ReadWsdl call fills the instance's dictionaries, and a second call on
 * the same instance throws from Dictionary.Add.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Runtime.Serialization.Json;
using System.IO.Compression;

namespace Devart.Data.Magento
{
	internal sealed class WsdlReader
	{
		internal WsdlMetadata ReadWsdl()
		{
			// The WSDL is read from a fixed local path and parsed by ServiceDescription.Read; only
			// the schemas in its types section are scanned.
			using (FileStream stream = new FileStream(@"d:\Projects\Net\Data.vNext\Magento\Src\Data\Service\magento.wsdl", 
                FileMode.Open, FileAccess.Read))
			{
				ServiceDescription sd = ServiceDescription.Read(stream);

				foreach (XmlSchema sch in sd.Types.Schemas)
				{
					foreach (var ro in sch.Items)
					{
						XmlSchemaType st = ro as XmlSchemaType;
						if (st != null)
						{
							// Keys take the form namespace:name, the same form GetOrCreateWsdlType
							// rebuilds from an XmlQualifiedName; a second type with the same name
							// in one namespace makes Add throw.
							loadedTypes.Add(sch.TargetNamespace + ":" + st.Name, st);
						}
					}
				}
			}

			wsMetadata.Types = new Dictionary<string, WsdlType>();
			// Keys are the bare XSD type names that members store in Type; for example, a member
			// of type xsd:string records "string".
			wsMetadata.Types.Add("boolean", new WsdlScalarType() { Name = "Boolean", Type = MagentoNativeType.Boolean });
			wsMetadata.Types.Add("string", new WsdlScalarType() { Name = "String", Type = MagentoNativeType.String });
			wsMetadata.Types.Add("double", new WsdlScalarType() { Name = "Double", Type = MagentoNativeType.Double });
			wsMetadata.Types.Add("int", new WsdlScalarType() { Name = "Int", Type = MagentoNativeType.Int });
			wsMetadata.Types.Add("ArrayOfString", new WsdlScalarType() { Name = "ArrayOfString", Type = MagentoNativeType.ArrayOfString });

			ProcessXmlSchemaTypes();

            // Disposing the GZipStream before the file closes writes out the rest of the
            // compressed data.
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(WsdlMetadata));
            using (Stream s = new FileStream(@"d:\Projects\Net\Data.vNext\Magento\Src\Data\Service\magento.metadata",
                FileMode.Create, FileAccess.Write))
            {
                using (GZipStream gsw = new GZipStream(s, CompressionMode.Compress))
                    ser.WriteObject(gsw, wsMetadata);
            }

			return wsMetadata;
		}

		private void ProcessXmlSchemaTypes()
		{
			// Iterate on each complexType
			foreach (KeyValuePair<string, XmlSchemaType> t in loadedTypes)
			{
				XmlSchemaComplexType dt = t.Value as XmlSchemaComplexType;
				if (dt == null)
					continue;

				// Complex types whose names are not in supportedClasses, compared ignoring case,
				// are skipped.
				if (!supportedClasses.Any(s => s.Equals(dt.Name, StringComparison.InvariantCultureIgnoreCase)))
					continue;

				// Create an XmlQualifiedName to the complexType
				XmlQualifiedName schemaType = new XmlQualifiedName(t.Value.Name, ((XmlSchema)t.Value.Parent).TargetNamespace);

				// Create ObjectType for the complexType
				WsdlType objType = GetOrCreateWsdlType(schemaType);
			}
		}

		private WsdlType GetOrCreateWsdlType(XmlQualifiedName schemaType)
		{
			WsdlType wsdlType = null;

			// The lookup uses only the local name, so a type already present is returned as-is,
			// whatever its namespace.
			if (!wsMetadata.Types.TryGetValue(schemaType.Name, out wsdlType))
			{
				// The indexer throws KeyNotFoundException when no schema type was loaded under
				// this key.
				XmlSchemaType t = loadedTypes[schemaType.Namespace + ":" + schemaType.Name];

				if (t is XmlSchemaComplexType)
				{
					XmlSchemaComplexType dt = (XmlSchemaComplexType)t;

					WsdlComplexType complexType = new WsdlComplexType();
					complexType.Name = dt.Name;
					complexType.Members = new Dictionary<string, WsdlComplexTypeMember>();

					// Only sequence and all particles yield members, and any other particle leaves
					// Members empty. Each member's Type keeps only the local name of its schema
					// type, and a repeated element name makes Add throw.
					if (dt.Particle is XmlSchemaSequence)
					{
						XmlSchemaSequence seq = dt.Particle as XmlSchemaSequence;
						foreach (XmlSchemaElement el in seq.Items)
						{
							complexType.Members.Add(el.Name, new WsdlComplexTypeMember() { Name = el.Name, Type = el.SchemaTypeName.Name });
						}
					}

					if (dt.Particle is XmlSchemaAll)
					{
						XmlSchemaAll seq = dt.Particle as XmlSchemaAll;
						foreach (XmlSchemaElement el in seq.Items)
						{
							complexType.Members.Add(el.Name, new WsdlComplexTypeMember() { Name = el.Name, Type = el.SchemaTypeName.Name });
						}
					}

					wsdlType = complexType;
				}
			}

			// Reached with null only when the loaded type is not complex, for example a
			// simpleType.
			if (wsdlType == null)
				throw new InvalidOperationException(string.Format("Type '{0}' is not supported.", schemaType.Name));

			if (!wsMetadata.Types.ContainsKey(wsdlType.Name))
				wsMetadata.Types.Add(wsdlType.Name, wsdlType);

			return wsdlType;
		}

		private void LoadXmlSchemaTypes(XmlSchema schema)
		{
			foreach (var o in schema.Includes)
			{
				string location = ((XmlSchemaExternal)o).SchemaLocation;
				if (!loadedSchemas.ContainsKey(location.ToLower()))
				{
					XmlSchema includedSchema;
					using (Stream xmlStream = OpenXmlStream(location))
					{
						includedSchema = XmlSchema.Read(xmlStream, null);
					}
					loadedSchemas.Add(location.ToLower(), includedSchema);
					LoadXmlSchemaTypes(includedSchema);
				}
			}

			foreach (var sro in schema.Items)
			{
				XmlSchemaType t = sro as XmlSchemaType;

				if (t != null)
					loadedTypes.Add(schema.TargetNamespace + ":" + t.Name, t);
			}
		}

		private static Stream OpenXmlStream(string location)
		{
			HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(new Uri(location));

			httpReq.ContentType = "text/xml;charset=\"utf-8\"";
			httpReq.Method = "GET";
			httpReq.Accept = "text/xml";

			return httpReq.GetResponse().GetResponseStream();
		}

		Dictionary<string, XmlSchema> loadedSchemas = new Dictionary<string, XmlSchema>();
		Dictionary<string, XmlSchemaType> loadedTypes = new Dictionary<string, XmlSchemaType>();
		WsdlMetadata wsMetadata = new WsdlMetadata();

		/// <summary>
		/// Matched ignoring case in ProcessXmlSchemaTypes; an entry listed twice matches the same
		/// type and changes nothing.
		/// </summary>
		string[] supportedClasses = new string[]
		{
			"catalogCategoryInfo",
			"catalogCategoryEntityCreate",

            "catalogProductAttributeSetEntity",
			"catalogProductAttributeEntity",
			"catalogProductAttributeEntityToCreate",
			"catalogProductAttributeEntityToUpdate",

			"catalogProductReturnEntity",
			"catalogProductCreateEntity",
			"catalogProductImageEntity",
			"catalogProductAttributeMediaCreateEntity",

			"customerCustomerEntity",
			"customerCustomerEntityToCreate",
			"customerAddressEntityItem",
			"customerAddressEntityCreate",

			"giftcardAccountEntity",
			"giftcardAccountCreateGiftcardAccountData",
			"giftcardAccountEntityToUpdate",

			"catalogInventoryStockItemEntity",
			"customerGroupEntity",
			"directoryCountryEntity",
			"directoryRegionEntity",

			"salesOrderEntity",
			"salesOrderItemEntity",
			"salesOrderInvoiceEntity",
			"salesOrderInvoiceItemEntity",
			"salesOrderCreditmemoEntity",
			"salesOrderCreditmemoItemEntity",
			"salesOrderShipmentEntity",
			"salesOrderShipmentItemEntity",
			"salesOrderAddressEntity",

			"catalogProductReturnEntity"
		};
	}
}
