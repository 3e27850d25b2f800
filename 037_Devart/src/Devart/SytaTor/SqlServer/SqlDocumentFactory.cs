/*
 * Maps SQL script, query and plan files to document types and views, and creates SQL Server SQL
 * documents for them. Each method branches on the lowercased extension, which is empty for
 * anything that is not a file document, and unknown extensions go to the base factory. Plan files
 * are accepted only while the query profiler feature is available.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
    // These attributes register the extensions, open-dialog filters and new-file items this
    // factory serves; the three new-file items all produce ".sql" files and differ in category and
    // initial view.
    [DocumentFactoryExtension(Extension = "sql", Order = 101)]
    [NewFileDialogCategory("SqlServer", Name = "MsSqlItems", Description = "MsSqlItemsDescription", Resource = typeof(MsSqlSR), Order = 8)]
    [DocumentFactoryFilter(Name = "SqlPlanFilter", Resource = typeof(DbStringsRes), Order = 129, Usage = SqlDocumentFactory.FileFilterUsage)]
    [DocumentFactory("2991ACCE-39DD-4AD4-825A-30FFE1445E16")]
    [DocumentFactoryExtension(Extension = ".", Order = 100)]
    [NewFileDialogItem(Name = "QueryItem", Description = "QueryItemDescription", Resource = typeof(SR), Order = 1, IconLarge = "FileTypesLarge.Query_32", IconSmall = "FileTypes._14_query", InitialView = "Design", NamePattern = "Query", NamePatternResource = typeof(SR), Category = "SqlServer", ExtensionPattern = ".sql")]
    [DocumentFactoryExtension(Extension = "sqlplan", Order = 102)]
    [NewFileDialogCategory("DataAnalysis", Name = "DataAnalysisItem", Description = "DataAnalysisItemDescription", Resource = typeof(DataReportSR), Order = 16)]
    [NewFileDialogItem(Name = "SqlItem", Description = "SqlItemDescription", Resource = typeof(SR), Order = 0, IconLarge = "FileTypesLarge.Sql_32", IconSmall = "FileTypes._8_sql", NamePattern = "SQL", Category = "SqlServer", ExtensionPattern = ".sql")]
    [Guid("2991ACCE-39DD-4AD4-825A-30FFE1445E16")]
    [DocumentFactoryFilter(Name = "SqlFileFilter", Resource = typeof(DbStringsRes), Order = 128, Usage = SqlDocumentFactory.FileFilterUsage)]
    [NewFileDialogItem(Name = "PivotGridItem", Description = "PivotGridItemDescription", Resource = typeof(PivotGridSR), Order = 2, IconLarge = "FileTypesLarge.Pivot_32", IconSmall = "FileTypes._15_pivot", InitialView = "PivotGrid", NamePattern = "PivotGridMoniker", NamePatternResource = typeof(PivotGridSR), Category = "DataAnalysis", Feature = "PivotGrid", ExtensionPattern = ".sql")]
    internal class SqlDocumentFactory : DocumentFactory
    {
        // The file filters are offered only when opening files.
        internal const FilterUsages FileFilterUsage = FilterUsages.Open;

        public SqlDocumentFactory()
            : base(Constants.SqlProviderId)
        {
        }

        public override Type GetDocumentType(string fileName)
        {
            string extension = GetExtension(fileName);
            // Plan files get null here, even though InternalCreateDocument builds a document for
            // them.
            if (extension == ".sql" || extension == ".qry")
                return typeof(SqlDocument);
            return null;
        }

        public override bool IsDocumentViewSupported(string fileName, string view)
        {
            switch (GetExtension(fileName))
            {
                case ".sql":
                case ".qry":
                    // Script and query files allow these four views; a plan file allows only
                    // "Profiler", and only when the profiler feature is available.
                    return view == "Text" || view == "Design" || view == "Code" || view == "Data";
                case ".sqlplan":
                    if (!ServiceManager.Features.IsAvailable("QueryProfilerModule"))
                        return false;
                    return "Profiler" == view;
                default:
                    return base.IsDocumentViewSupported(fileName, view);
            }
        }

        protected override IDocument InternalCreateDocument(string fileName, ref string view, bool isNew, Encoding encoding, IHierarchy hierarchy, INode node)
        {
            IDocument document = null;
            try
            {
                switch (GetExtension(fileName))
                {
                    case ".sql":
                        // A missing view is filled in and passed back through ref: Code for
                        // scripts, Design for queries and Profiler for plans.
                        if (string.IsNullOrEmpty(view))
                            view = "Code";
                        break;
                    case ".qry":
                        if (string.IsNullOrEmpty(view))
                            view = "Design";
                        break;
                    case ".sqlplan":
                        if (!ServiceManager.Features.IsAvailable("QueryProfilerModule"))
                            return null;
                        if (string.IsNullOrEmpty(view))
                            view = "Profiler";
                        break;
                    default:
                        return base.InternalCreateDocument(fileName, ref view, isNew, encoding, hierarchy, node);
                }

                // All three extensions get the same document class, and the view decides how it is
                // shown. When isNew is false, the content is read from the file.
                document = new SqlServerSqlDocument(ServiceManager.GetContainer(Constants.SqlProviderId), fileName, view, encoding, hierarchy, node);
                if (!isNew)
                    document.Load(fileName);
            }
            catch
            {
                // If construction or loading throws, the partly built document is disposed before
                // the exception propagates, so the caller never receives it.
                if (document != null)
                    ObjectExtensions.TryDispose(document);
                throw;
            }
            return document;
        }

        private string GetExtension(string fileName)
        {
            // Names that are not file documents map to an empty extension and so to the base
            // behaviour; ".SQL" is lowered to ".sql".
            if (!ServiceManager.Documents.IsFileDocument(fileName))
                return string.Empty;
            return Path.GetExtension(fileName).ToLowerInvariant();
        }
    }
}
