/*
 * Supplies the query builder diagram theme. It passes the key "QueryBuilderDiagram1.0" and an
 * optional service provider to the Wkhf base, and builds a ckDY theme from the visual style
 * service when asked.
 */
using System;
using Devart.SytaTor.Diagram.Theme;
using Devart.Shell;

namespace AkRO
{
    internal class QueryBuilderDiagramThemeProvider : Wkhf
    {
        public QueryBuilderDiagramThemeProvider()
          : this((IServiceProvider)null)
        {
        }

        public QueryBuilderDiagramThemeProvider(IServiceProvider provider)
          : base("QueryBuilderDiagram1.0", provider)
        {
        }

        protected override IDiagramTheme CreateTheme(IVisualStyleService styleService)
        {
            return (IDiagramTheme)new ckDY(styleService);
        }
    }
}
