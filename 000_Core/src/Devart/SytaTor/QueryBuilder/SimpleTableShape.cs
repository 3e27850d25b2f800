using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    /// <summary>
    /// The box of a table on the query diagram: a panel with rounded corners (its radius from the table's theme) that
    /// holds the table's header and its columns; SimpleTableController fills and outlines it from the theme.
    /// </summary>
    internal class SimpleTableShape : RoundRectPanelShape
    {
        public SimpleTableShape(ViewService viewService, Controller controller) : base(viewService, Response.None, controller) { }
    }
}
