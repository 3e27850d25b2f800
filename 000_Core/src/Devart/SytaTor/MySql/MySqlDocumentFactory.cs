using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Devart.Shell;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's SQL document factory (its module's editor factory, registered in Studio/registry under
  /// the factory's id with the module): 002's SQL document on the MySQL container, as a connection's New SQL and
  /// DocumentUtils.OpenNewSqlDocument ask for it by the provider factory's EditorFactoryId. A .sql file (its registry
  /// extension, before the SQL Server factory's) is MySQL's where its design file names the MySQL provider, as a saved
  /// MySQL document's does; any other it leaves to the next factory (NotSupportedException, as the document service reads it).
  /// </summary>
  [DocumentFactory("79D1C50A-B0D7-4BA0-8657-7D09B1B54781")]
  [Guid("79D1C50A-B0D7-4BA0-8657-7D09B1B54781")]
  internal class MySqlDocumentFactory : DocumentFactory
  {
    public MySqlDocumentFactory()
      : base(Constants.MySqlProviderId)
    {
    }

    public override Type GetDocumentType(string fileName)
    {
      return typeof(SqlDocument);
    }

    public override bool IsDocumentViewSupported(string fileName, string view)
    {
      return view == "Text" || view == "Code" || view == "Data";
    }

    protected override IDocument InternalCreateDocument(string fileName, ref string view, bool isNew, Encoding encoding, IHierarchy hierarchy, INode node)
    {
      if (!isNew && !IsMySqlDesign(fileName))
        throw new NotSupportedException();
      if (string.IsNullOrEmpty(view))
        view = "Code";
      SqlDocument document = new SqlDocument(ServiceManager.GetContainer(Constants.MySqlProviderId), fileName, view, encoding, hierarchy, node);
      try
      {
        if (!isNew)
          document.Load(fileName);
      }
      catch
      {
        document.Dispose();
        throw;
      }
      return document;
    }

    /// <summary>Whether the file's design file (file.design) names the MySQL provider.</summary>
    private static bool IsMySqlDesign(string fileName)
    {
      if (!File.Exists(fileName + ".design"))
        return false;
      try
      {
        using (XmlReader reader = XmlReader.Create(fileName + ".design"))
          while (reader.Read())
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "DatabaseProvider")
              return new Guid(reader.ReadElementContentAsString()) == Constants.MySqlProviderId;
      }
      catch (XmlException)
      {
      }
      catch (FormatException)
      {
      }
      return false;
    }
  }
}
