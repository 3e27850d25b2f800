/*
 * Wraps a data connection model so XmlSerializer can read and write it under a "ConnectionModel"
 * root. Both ReadXml and WriteXml wrap the reader or writer in an XmlStorageGeneral and hand the
 * work to an IDataConnectionModelSerializer resolved from the service container.
 */
using System.Xml.Serialization;
using Devart.Shell;
using Devart.Shell.Common.ObjectSerializer;


namespace Devart.SytaTor.Utils
{

    [XmlRoot("ConnectionModel")]
    public class ConnectionSerializer : IXmlSerializable
    {
        private IDataConnectionModel connection;
        private bool saveSecurity;

        /// <summary>
        /// Needed by XmlSerializer; Connection stays null until ReadXml sets it.
        /// </summary>
        public ConnectionSerializer()
        {
        }

        public ConnectionSerializer(IDataConnectionModel model)
        {
            Connection = model;
        }

        public IDataConnectionModel Connection
        {
            get { return connection; }
            private set { connection = value; }
        }

        #region IXmlSerializable Members
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Used only when writing, where it is passed to Serialize; reading ignores it.
        /// </summary>
        public bool SaveSecurity
        {
            get { return saveSecurity; }
            set { saveSecurity = value; }
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // If the first Read returns false, nothing is deserialized and Connection keeps its
            // previous value.
            if (reader.Read())
            {
                reader.MoveToContent();
                using (XmlStorageGeneral storage = new XmlStorageGeneral(reader, null))
                {
                    Connection = ServiceManager.Container.Resolve<IDataConnectionModelSerializer>().Deserialize(storage);
                }
                reader.Read();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            using (XmlStorageGeneral storage = new XmlStorageGeneral(null, writer))
            {
                ServiceManager.Container.Resolve<IDataConnectionModelSerializer>().Serialize(storage, Connection, SaveSecurity);
            }
        }

        #endregion
    }
}
