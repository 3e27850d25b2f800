using System;
using System.Collections.Generic;
using System.Xml;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// The list of databases linked to source control as 020's SourceControlService keeps it (sclinks.xml): one Link
  /// element a link with its id, connection, provider, database and workflow, and its repository as the version
  /// control's RepositoryInfoSerializer writes it.
  /// </summary>
  internal static class LinkListSerializationModel
  {
    public static void Serialize(IEnumerable<IDatabaseToVersionControlLink> links, string path)
    {
      var repositories = new RepositoryInfoSerializer();
      using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
      {
        writer.WriteStartElement("Links");
        foreach (IDatabaseToVersionControlLink link in links)
        {
          writer.WriteStartElement("Link");
          writer.WriteAttributeString("Id", link.Id.ToString());
          writer.WriteAttributeString("ConnectionName", link.ConnectionName ?? string.Empty);
          writer.WriteAttributeString("ConnectionString", link.ConnectionString ?? string.Empty);
          writer.WriteAttributeString("Provider", link.Provider.ToString());
          writer.WriteAttributeString("Database", link.Database ?? string.Empty);
          writer.WriteAttributeString("WorkflowType", link.WorkflowType.ToString());
          repositories.Serialize(writer, link.RepositoryInfo);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
    }

    public static List<IDatabaseToVersionControlLink> DeserializeDatabaseLinks(string path)
    {
      var links = new List<IDatabaseToVersionControlLink>();
      var repositories = new RepositoryInfoSerializer();
      using (XmlReader reader = XmlReader.Create(path))
      {
        while (reader.ReadToFollowing("Link"))
        {
          var link = new DatabaseToVersionControlLink();
          link.Id = new Guid(reader.GetAttribute("Id"));
          link.Database = reader.GetAttribute("Database");
          link.WorkflowType = (DatabaseDevelopmentModelType)Enum.Parse(typeof(DatabaseDevelopmentModelType), reader.GetAttribute("WorkflowType"));
          link.UpdateConnection(reader.GetAttribute("ConnectionString"), reader.GetAttribute("ConnectionName"), new Guid(reader.GetAttribute("Provider")));
          reader.ReadToDescendant("VCSettings");
          link.RepositoryInfo = repositories.Deserialize(reader.ReadSubtree());
          links.Add(link);
        }
      }
      return links;
    }
  }
}
