namespace Devart.SytaTor.SqlServer.Profiler.Models {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [Serializable]
    public class ThreadReservationType {

        private int nodeIdField;

        private int reservedThreadsField;

        [XmlAttribute()]
        public int NodeId {
            get {
                return this.nodeIdField;
            }
            set {
                this.nodeIdField = value;
            }
        }

        [XmlAttribute()]
        public int ReservedThreads {
            get {
                return this.reservedThreadsField;
            }
            set {
                this.reservedThreadsField = value;
            }
        }
    }
}
