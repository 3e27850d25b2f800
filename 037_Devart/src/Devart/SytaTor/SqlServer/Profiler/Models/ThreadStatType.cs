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
    public class ThreadStatType {

        private ThreadReservationType[] threadReservationField;

        private int branchesField;

        private int usedThreadsField;

        private bool usedThreadsFieldSpecified;
        
        [XmlElement("ThreadReservation")]
        public ThreadReservationType[] ThreadReservation {
            get {
                return this.threadReservationField;
            }
            set {
                this.threadReservationField = value;
            }
        }

        [XmlAttribute()]
        public int Branches {
            get {
                return this.branchesField;
            }
            set {
                this.branchesField = value;
            }
        }

        [XmlAttribute()]
        public int UsedThreads {
            get {
                return this.usedThreadsField;
            }
            set {
                this.usedThreadsField = value;
            }
        }

        [XmlIgnore()]
        public bool UsedThreadsSpecified {
            get {
                return this.usedThreadsFieldSpecified;
            }
            set {
                this.usedThreadsFieldSpecified = value;
            }
        }
    }
}
