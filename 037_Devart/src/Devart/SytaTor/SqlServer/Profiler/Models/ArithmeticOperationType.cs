using System;
using System.CodeDom.Compiler;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models 
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum ArithmeticOperationType {
        
        /// <remarks/>
        ADD,

        /// <remarks/>
        BIT_ADD,

        /// <remarks/>
        BIT_AND,

        /// <remarks/>
        BIT_COMBINE,

        /// <remarks/>
        BIT_NOT,

        /// <remarks/>
        BIT_OR,

        /// <remarks/>
        BIT_XOR,

        /// <remarks/>
        DIV,

        /// <remarks/>
        HASH,

        /// <remarks/>
        MINUS,

        /// <remarks/>
        MOD,

        /// <remarks/>
        MULT,

        /// <remarks/>
        SUB,
    }
}
