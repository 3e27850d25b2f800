/*
 * Adjusts how the shared search tree builder turns a typed multi-part name into search nodes for
 * SQL Server. Synonyms count as typed objects. After a server or database name part is verified,
 * the builder adds a nameless search node for the next owner level. When no name has been typed,
 * schema-owned results are searched through a nameless schema node instead of the default owner
 * name.
 */
using System;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlSearchTreeBuilder : SearchTreeBuilder
  {
    public SqlSearchTreeBuilder(Devart.Shell.IIocContainer container) : base(container)
    {
    }

    protected IServerTypesTree GetTypesTree()
    {
      // Every builder shares one types tree instance: the base takes it from the container, where
      // the SQL Server tree is registered as a single shared instance.
      return TypesTree;
    }

    protected override bool IsTypedObject(DbObjectType type)
    {
      // Synonyms count in addition to whatever the base already treats as typed.
      return base.IsTypedObject(type) || type == DbObjectType.Synonym;
    }

    protected override bool VerifyInputName(BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode typesNode, int nameIndex)
    {
      bool isNameVerified = base.VerifyInputName(context, parentSearchNode, typesNode, nameIndex);
      // Runs only when the base accepted the part, the last typed name part is not empty, the
      // parent filter includes Server and databases are allowed as owners; the branch below
      // repeats this shape for database to schema.
      if (isNameVerified && typesNode.Type == DbObjectType.Server
        && !String.IsNullOrEmpty(context.InputName[context.InputName.Count - 1].Text)
        && (parentSearchNode.TypeFilter & DbObjectType.Server) == DbObjectType.Server
        && (context.AllowedOwnersTypes & DbObjectType.Database) == DbObjectType.Database)
      {
        TypesTreeNode databaseTypeNode = typesNode.FirstOrDefault(candidate => candidate.Type == DbObjectType.Database);
        // The node's filter is the database's possible children narrowed to the allowed results:
        // if the children mask is A|B and only B is allowed, the filter is B. An empty
        // intersection adds no node.
        DbObjectType childrenTypes = databaseTypeNode.ChildrenMask & context.AllowedResultTypes;
        if (childrenTypes != DbObjectType.Unknown)
        {
          SearchTreeNode databaseSearch = new SearchTreeNode(null, databaseTypeNode.Type, false, false, false, false, childrenTypes, true);
          parentSearchNode.Add(databaseSearch);
        }
      }
      else if (isNameVerified && typesNode.Type == DbObjectType.Database
        && !String.IsNullOrEmpty(context.InputName[context.InputName.Count - 1].Text)
        && (parentSearchNode.TypeFilter & DbObjectType.Database) == DbObjectType.Database
        && (context.AllowedOwnersTypes & DbObjectType.Schema) == DbObjectType.Schema)
      {
        TypesTreeNode schemaTypeNode = typesNode.FirstOrDefault(candidate => candidate.Type == DbObjectType.Schema);
        DbObjectType childrenTypes = schemaTypeNode.ChildrenMask & context.AllowedResultTypes;
        if (childrenTypes != DbObjectType.Unknown)
        {
          SearchTreeNode schemaSearch = new SearchTreeNode(null, schemaTypeNode.Type, false, false, true, false, childrenTypes, true);
          parentSearchNode.Add(schemaSearch);
        }
      }
      // The added nodes never change the result: the base's verdict is returned as is.
      return isNameVerified;
    }

    protected override bool BuildDefaultOwnerSearchSubTree(string defaultOwnerName, BuilderContext context, SearchTreeNode parentSearchNode, TypesTreeNode childTypeNode, int nameIndex)
    {
      // With nothing typed yet and schema-level results wanted, defaultOwnerName is ignored and a
      // nameless schema node is built. That node is marked mandatory only when the schema can own
      // at least one allowed result type.
      if (context.InputName.Count == 0 && childTypeNode.Type == DbObjectType.Schema &&
        (context.AllowedResultTypes & DbObjectType.SchemaLevelObjects) != DbObjectType.Unknown
        )
      {
        DbObjectType childrenTypes = childTypeNode.ChildrenMask & context.AllowedResultTypes;
        bool isMandatory = childrenTypes != DbObjectType.Unknown;
        SearchTreeNode hasSchemaChildrenSearchNode = new SearchTreeNode(null, childTypeNode.Type, false, false, isMandatory, false, childrenTypes, true);
        return BuildSearchSubTree(context, parentSearchNode, hasSchemaChildrenSearchNode, childTypeNode, nameIndex);
      }
      return base.BuildDefaultOwnerSearchSubTree(defaultOwnerName, context, parentSearchNode, childTypeNode, nameIndex);
    }
  }
}
