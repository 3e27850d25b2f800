/*
 * Message types and a settings holder for a monitor channel. Each message serializes through a
 * virtual WriteTo and ReadFrom pair. Every override runs the base method first and then handles
 * its own fields, so the stream holds the event id, then the event type and text, then the label.
 * Reading must follow exactly the same order as writing. ConnectionSettings is a property bag with
 * no validation, and its Parent is another instance of the same type.
 */
namespace Devart.DbMonitor
{
    using System;
    using System.Data.Common;
    using System.Runtime.CompilerServices;

    internal abstract class MonitorMessage
    {
        /// <summary>
        /// The session is chosen at construction but can be replaced later. ClientLabelMessage does
        /// this, overwriting the value its base constructor passed in.
        /// </summary>
        private a session;
        private int eventId;

        public MonitorMessage(a session)
        {
            this.session = session;
        }

        /// <summary>
        /// WriteTo and ReadFrom must stay symmetric. A field written here but read in another place
        /// or order would shift every field after it.
        /// </summary>
        public virtual void WriteTo(c writer)
        {
            writer.qd(this.eventId);
        }

        public virtual void ReadFrom(d reader)
        {
            this.eventId = reader.b();
        }

        internal a Session
        {
            get
            {
                return this.session;
            }
            set
            {
                this.session = value;
            }
        }

        public int EventId
        {
            get
            {
                return this.eventId;
            }
            set
            {
                this.eventId = value;
            }
        }
    }

    internal class ClientEventMessage : MonitorMessage
    {
        private MonitorClientEventType eventType;
        private string text;
        private DateTime timestamp;
        private int sequenceNumber;

        /// <summary>
        /// The parameterless constructor passes a fixed session value. ClientLabelMessage relies on
        /// this running first and then overwrites Session.
        /// </summary>
        public ClientEventMessage() : base(Devart.DbMonitor.a.a)
        {
        }

        public override void WriteTo(c writer)
        {
            base.WriteTo(writer);
            // The enum travels as its integer value and is cast back on reading, so changing
            // member values changes how earlier data decodes.
            writer.qd((int) this.EventType);
            writer.qe(this.Text);
        }

        public override void ReadFrom(d reader)
        {
            base.ReadFrom(reader);
            this.EventType = (MonitorClientEventType) reader.b();
            this.Text = reader.c();
        }

        internal MonitorClientEventType EventType
        {
            get
            {
                return this.eventType;
            }
            set
            {
                this.eventType = value;
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// Timestamp and SequenceNumber are not in WriteTo or ReadFrom, so they don't survive a
        /// round trip. A message filled by ReadFrom keeps whatever these fields held before, which
        /// is the default on a new instance.
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return this.timestamp;
            }
            set
            {
                this.timestamp = value;
            }
        }

        public int SequenceNumber
        {
            get
            {
                return this.sequenceNumber;
            }
            set
            {
                this.sequenceNumber = value;
            }
        }
    }

    internal class ClientLabelMessage : ClientEventMessage
    {
        private string label;

        public ClientLabelMessage()
        {
            this.Session = Devart.DbMonitor.a.b;
        }

        public override void WriteTo(c writer)
        {
            base.WriteTo(writer);
            // The label follows all base fields, so it is last in the stream, and ReadFrom reads
            // it last too.
            writer.qe(this.label);
        }

        public override void ReadFrom(d reader)
        {
            base.ReadFrom(reader);
            this.label = reader.c();
        }

        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                this.label = value;
            }
        }
    }

    /// <summary>
    /// No setter here validates its input, so Timeout takes any int, including zero or negative,
    /// and HostName or Description may be null.
    /// </summary>
    internal class ConnectionSettings
    {
        private int timeout;
        private bool enabled;
        private string hostName;
        private b handler;
        private string description;
        private ConnectionSettings parent;
        private bool isSecure;

        public int Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                this.timeout = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
            }
        }

        public string HostName
        {
            get
            {
                return this.hostName;
            }
            set
            {
                this.hostName = value;
            }
        }

        internal b Handler
        {
            get
            {
                return this.handler;
            }
            set
            {
                this.handler = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        internal ConnectionSettings Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        public bool IsSecure
        {
            get
            {
                return this.isSecure;
            }
            set
            {
                this.isSecure = value;
            }
        }
    }
}
