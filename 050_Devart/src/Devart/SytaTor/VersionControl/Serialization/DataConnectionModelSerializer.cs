/*
 * Lets an IDataConnectionModel take part in XmlSerializer output by handing the work to a
 * provider-specific IDataConnectionSerializationModel. Writing resolves that model from the
 * container of the connection's provider and serializes it by its runtime type. Reading does the
 * reverse, first using the Provider element's text as a Guid to pick the container.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl.Serialization
{
    public class DataConnectionModelSerializer : IXmlSerializable
    {
        private Devart.SytaTor.IDataConnectionModel dataConnectionModel;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; the model stays null until
        /// ReadXml fills it.
        /// </summary>
        public DataConnectionModelSerializer()
        {
            dataConnectionModel = null;
        }

        public DataConnectionModelSerializer(IDataConnectionModel dataConnectionModel)
        {
            this.dataConnectionModel = null;
            DataConnectionModel = dataConnectionModel;
        }

        public IDataConnectionModel DataConnectionModel
        {
            get
            {
                return dataConnectionModel;
            }
            set
            {
                dataConnectionModel = value;
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string text = reader.ReadInnerXml();
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(text);
            // The id is the first child of the first Provider element. Without such an element the
            // indexer yields null and the chained FirstChild throws, and text that is not a Guid
            // makes the Guid constructor throw FormatException.
            string innerText = xmlDocument.GetElementsByTagName("Provider")[0].FirstChild.Value;
            IDataConnectionSerializationModel dataConnectionSerializationModel = IocContainerExtentions.Resolve<IDataConnectionSerializationModel>(ServiceManager.GetContainer(new Guid(innerText)));
            // The resolved instance only supplies the concrete type; the same XML text is then
            // deserialized into a new instance of that type.
            dataConnectionSerializationModel = (IDataConnectionSerializationModel)new XmlSerializer(dataConnectionSerializationModel.GetType()).Deserialize(new StringReader(text));
            DataConnectionModel = dataConnectionSerializationModel.ToDataConnectionModel();
        }

        public void WriteXml(XmlWriter writer)
        {
            // DataConnectionModel must be set before writing, because its Provider selects the
            // container.
            IDataConnectionSerializationModel dataConnectionSerializationModel = IocContainerExtentions.Resolve<IDataConnectionSerializationModel>(ServiceManager.GetContainer(DataConnectionModel.Provider), new object[2] { DataConnectionModel, true });
            new XmlSerializer(dataConnectionSerializationModel.GetType()).Serialize(writer, dataConnectionSerializationModel);
        }
    }
}
