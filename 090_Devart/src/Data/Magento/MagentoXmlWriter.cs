/*
 * XML writer for Magento SOAP request bodies, built on TagXmlWriter. WriteSessionElement emits an
 * element bound to the urn:Magento namespace, with an xsd:string sessionId child whose content is
 * a placeholder rather than literal text. RenderValueElement renders value elements from the
 * parameter collection by position. It special-cases nulls and the column at ordinal 8, which it
 * writes as a SOAP string array parsed from bracketed list text. Date and time values use fixed
 * format strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Magento2;

namespace Devart.Data.Magento
{
  internal sealed class MagentoXmlWriter : TagXmlWriter
  {
    private bool useArrayEncoding;
    private string itemName;
    private string resultName;
    private RowBuffer typeInfo;

    internal MagentoXmlWriter()
    {
      this.ItemName = "item";
      this.ResultName = "result";
    }

    public void WriteSessionElement(string name, int value, string prefix = "q1")
    {
      this.StartBlockElement(name, prefix);
      // An empty prefix declares urn:Magento as the default namespace (xmlns), while the default
      // prefix q1 gives xmlns:q1.
      this.WriteAttribute(string.IsNullOrEmpty(prefix) ? "xmlns" : "xmlns:" + prefix, (object) "urn:Magento", DbType.String, (ColumnMetadata) null);
      this.CloseTagHeader();
      this.StartInlineElement("sessionId", "");
      this.WriteAttribute("xsi:type", (object) "xsd:string", DbType.String, (ColumnMetadata) null);
      this.CloseTagHeader();
      this.AddPlaceholder(value, null, null);
      this.EndTag();
    }

    protected override string RenderValueElement(TagXmlWriter.ElementValue element, IParameterCollection context)
    {
      ColumnDefinition column = (ColumnDefinition) element.GetMetadata();
      object obj = context[element.GetPosition()].Value;
      // A null or DBNull parameter value falls back to the element's own value before the null
      // handling below.
      if (obj == null || obj is DBNull)
        obj = element.GetValue();
      if (obj == null || obj is DBNull)
      {
        // With array encoding off, a null value goes to the base renderer instead of producing an
        // empty element.
        if (this.UseArrayEncoding)
        {
          if (column.Ordinal == 8)
            return string.Format("<{0} SOAP-ENC:arrayType=\"xsd:string[0]\" xsi:type=\"ns1:ArrayOfString\" xmlns:ns1=\"urn:Magento\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\">\r\n</{0}>", (object) element.GetElementName());
          return string.Format("<{0} xsi:type=\"xsd:string\" />", (object) element.GetElementName());
        }
      }
      else if (column.Ordinal == 8)
      {
        List<string> stringList = new List<string>();
        string str1 = string.Empty;
        bool flag = false;
        char[] chArray1 = new char[1]{ '[' };
        // The value must be a string, or the cast throws. Every leading '[' and every trailing ']'
        // is trimmed, then surrounding whitespace.
        string str2 = ((string) obj).TrimStart(chArray1);
        char[] chArray2 = new char[1]{ ']' };
        string str3 = str2.TrimEnd(chArray2).Trim();
        if (!string.IsNullOrEmpty(str3))
        {
          foreach (char ch in str3)
          {
            // Commas split items only outside double quotes. Quote marks toggle that state and are
            // dropped, and whitespace is kept only inside quotes: ["a b", c] gives the items a b
            // and c, so arrayType becomes xsd:string[2].
            if (ch == ',' && !flag)
            {
              stringList.Add(str1);
              str1 = string.Empty;
            }
            else if (ch == '"')
              flag = !flag;
            else
            {
              if (!flag)
              {
                switch (ch)
                {
                  case ' ':
                    continue;
                  case '\t':
                    continue;
                  case '\n':
                    continue;
                  case '\r':
                    continue;
                }
              }
              str1 = str1 + (object) ch;
            }
          }
          // The last item has no trailing comma, so it is added after the loop. Text that trims to
          // empty yields no items and string[0].
          stringList.Add(str1);
        }
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.AppendLine(string.Format("<{0} SOAP-ENC:arrayType=\"xsd:string[{1}]\" xsi:type=\"ns1:ArrayOfString\" xmlns:ns1=\"urn:Magento\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\">", (object) element.GetElementName(), (object) stringList.Count));
        foreach (string item in stringList)
          stringBuilder.AppendLine(string.Format("  <item xsi:type=\"xsd:string\">{0}</item>", (object) System.Security.SecurityElement.Escape(item)));
        stringBuilder.AppendLine(string.Format("</{0}>", (object) element.GetElementName()));
        return stringBuilder.ToString();
      }
      return base.RenderValueElement(element, context);
    }

    public bool UseArrayEncoding
    {
      get
      {
        return this.useArrayEncoding;
      }
      set
      {
        this.useArrayEncoding = value;
      }
    }

    public string ItemName
    {
      get
      {
        return this.itemName;
      }
      set
      {
        this.itemName = value;
      }
    }

    public string ResultName
    {
      get
      {
        return this.resultName;
      }
      set
      {
        this.resultName = value;
      }
    }

    public RowBuffer TypeInfo
    {
      get
      {
        return this.typeInfo;
      }
      set
      {
        this.typeInfo = value;
      }
    }

    public override string GetDateTimeFormat()
    {

      {
        // T and Z are not .NET format specifiers, so they are written as literal characters.
        return "yyyy-MM-ddTHH:mm:ssZ";
      }
    }

    public override string GetDateFormat()
    {

      {
        return "yyyy-MM-dd";
      }
    }

    public override string GetTimeFormat()
    {

      {
        // Lowercase z writes the hours of the UTC offset without a leading zero.
        return "HH:mm:ssz";
      }
    }
  }
}
