/*
 * Diagram built with the identifier "QueryBuilderDiagram1.0"; the parameterless constructor passes
 * a null service provider, and CreateTheme returns a wG5 over the visual style service.
 */
using Devart.SytaTor.Diagram.Theme;
using Devart.Shell;
using System;

namespace QueryBuilderSupport
{
    internal class QueryBuilderDiagram : sbq
    {
        public QueryBuilderDiagram() : this(null)
        {
        }

        public QueryBuilderDiagram(IServiceProvider serviceProvider) : base("QueryBuilderDiagram1.0", serviceProvider)
        {
        }

        protected override IDiagramTheme CreateTheme(IVisualStyleService vss)
        {
            return new wG5(vss);
        }
    }
}
