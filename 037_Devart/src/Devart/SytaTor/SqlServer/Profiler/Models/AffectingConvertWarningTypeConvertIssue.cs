using System;
using System.CodeDom.Compiler;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum AffectingConvertWarningTypeConvertIssue {
        
        /// <remarks/>
        [XmlEnumAttribute("Cardinality Estimate")]
        CardinalityEstimate,
        
        /// <remarks/>
        [XmlEnumAttribute("Seek Plan")]
        SeekPlan,
    }
}
