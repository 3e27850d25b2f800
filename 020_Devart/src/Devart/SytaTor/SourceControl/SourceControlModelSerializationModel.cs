using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Repository;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.SourceControl
{
	/// <summary>
	/// Serialisation model for source control model.
	/// </summary>
	[Serializable]
    [XmlRoot("SourceControlModel")]
    public class SourceControlModelSerializationModel
    {
        private List<ComparisonObjectSerializationModel> locallyChangedObjects;
        private List<ComparisonObjectSerializationModel> remotelyChangedObjects;
        private List<ComparisonObjectSerializationModel> conflictedObjects;

		/// <summary>
		/// Initializes new instance of <see cref="SourceControlModelSerializationModel"/> class.
		/// </summary>
		public SourceControlModelSerializationModel() { }

		/// <summary>
		/// Initializes new instance of <see cref="SourceControlModelSerializationModel"/> class.
		/// </summary>
		/// <param name="scModel">An instance of <see cref="SourceControlModel"/>.</param>
        public SourceControlModelSerializationModel(object scModel)
        {
            Guard.ArgumentNotNull(scModel, "scModel");
            // The parameter is typed object but must be a SourceControlModel; any other type makes
            // this cast throw InvalidCastException.
            var sourceControlModel = (SourceControlModel)scModel;

            // Each of the three lists is filled in the model's own enumeration order, so the XML
            // keeps that order. An empty model still writes the three elements, just with no
            // items.
            LocallyChangedObjects = new List<ComparisonObjectSerializationModel>();
            foreach (var comparisonObject in sourceControlModel.LocallyChangedObjects)
            {
                LocallyChangedObjects.Add(new ComparisonObjectSerializationModel(comparisonObject));
            }

            RemotelyChangedObjects = new List<ComparisonObjectSerializationModel>();
            foreach (var comparisonObject in sourceControlModel.RemotelyChangedObjects)
            {
                RemotelyChangedObjects.Add(new ComparisonObjectSerializationModel(comparisonObject));
            }

            ConflictedObjects = new List<ComparisonObjectSerializationModel>();
            foreach (var comparisonObject in sourceControlModel.ConflictedObjects)
            {
                ConflictedObjects.Add(new ComparisonObjectSerializationModel(comparisonObject));
            }
        }

		/// <summary>
		/// List of <see cref="ComparisonObjectSerializationModel"/>.
		/// </summary>
        [XmlArrayItem("ComparisonObject")]
        public List<ComparisonObjectSerializationModel> LocallyChangedObjects
        {
            get { return this.locallyChangedObjects; }
            set { this.locallyChangedObjects = value; }
        }

		/// <summary>
		/// List of <see cref="ComparisonObjectSerializationModel"/>.
		/// </summary>
        [XmlArrayItem("ComparisonObject")]
        public List<ComparisonObjectSerializationModel> RemotelyChangedObjects
        {
            get { return this.remotelyChangedObjects; }
            set { this.remotelyChangedObjects = value; }
        }

		/// <summary>
		/// List of <see cref="ComparisonObjectSerializationModel"/>.
		/// </summary>
        [XmlArrayItem("ComparisonObject")]
        public List<ComparisonObjectSerializationModel> ConflictedObjects
        {
            get { return this.conflictedObjects; }
            set { this.conflictedObjects = value; }
        }

		/// <summary>
		/// Serializes source control model to specified file.
		/// </summary>
		/// <param name="scModel">A source control model to be serialized.</param>
		/// <param name="filePath">A file to serialize to.</param>
        public static void Serialize(object scModel, string filePath)
        {
            // Indent only affects readability of the file; the XmlSerializer output is the same
            // either way.
            var xmlWriterSetting = new XmlWriterSettings();
            xmlWriterSetting.Indent = true;
            XmlWriter writer = XmlWriter.Create(filePath, xmlWriterSetting);
            try
            {
                Serialize(scModel, writer);
            }
            finally
            {
                // Closing in finally flushes and releases the file even if serialization throws,
                // though a partly written file may remain.
                writer.Close();
            }
        }

		/// <summary>
		/// Serializes source control model to specified <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="scModel">A source control model to be seralized.</param>
		/// <param name="writer">An instance of <see cref="XmlWriter"/>.</param>
        public static void Serialize(object scModel, XmlWriter writer)
        {
            // A snapshot copy is built first, so later changes to the live model do not affect
            // what gets written.
            var modelToSerialize=new SourceControlModelSerializationModel(scModel);
            // XmlSerializer needs the public parameterless constructor and public read/write
            // properties of both model classes to load the XML again.
            var serializer=new XmlSerializer(modelToSerialize.GetType());
            serializer.Serialize(writer,modelToSerialize);
        }   


    }

	/// <summary>
	/// Serialization model for object from source control model.
	/// </summary>
	[Serializable]
	public class ComparisonObjectSerializationModel
	{
		private string fullName;
		private ComparisonState state;
		private string objectType;

		/// <summary>
		/// Initializes new instance of <see cref="ComparisonObjectSerializationModel"/> class.
		/// </summary>
		public ComparisonObjectSerializationModel() { }

		internal ComparisonObjectSerializationModel(ComparisonObject comparisonObject)
		{
			Guard.ArgumentNotNull(comparisonObject, "comparisonObject");

			// Source is null for an object that exists only on the Target side, so the name comes
			// from Target then. If both sides are null, this throws NullReferenceException.
			FullName = comparisonObject.Source == null ? comparisonObject.Target.FullName : comparisonObject.Source.FullName;
			// Uses the same side as FullName, so the name and the type always describe one object.
			ObjectType = comparisonObject.Source == null ?
					  comparisonObject.Target.ObjectType :
					  comparisonObject.Source.ObjectType;
			State = comparisonObject.State;
		}

		///<summary>
		///Full name of object.
		///</summary>
		public string FullName
		{
			get { return this.fullName; }
			set { this.fullName = value; }
		}

		///<summary>
		///State of comparison.
		///</summary>
		public ComparisonState State
		{
			get { return this.state; }
			set { this.state = value; }
		}

		///<summary>
		///DbObject type.
		///</summary>
		public string ObjectType
		{
			get { return this.objectType; }
			set { this.objectType = value; }
		}   
    }
}
