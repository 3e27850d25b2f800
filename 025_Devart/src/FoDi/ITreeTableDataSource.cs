using System.Collections;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
namespace FoDi
{
    /// <summary>
    /// Supplies the data for a tree-table view; elements are plain objects, and nodes, rows and
    /// cells are looked up from them.
    /// </summary>
    internal interface ITreeTableDataSource
    {
        /// <summary>
        /// Refresh
        /// </summary>
        TreeTable Refresh();

        /// <summary>
        /// Generates and returns list of children for the given parent element.
        /// </summary>
        /// <param name="parent">the parent element</param>
        /// <returns>generated list of children</returns>
        TreeTable GetChildren(object parent);

        /// <summary>
        /// Exposes a list of nodes associated with the specified object.
        /// </summary>
        /// <param name="value">an object based on which the list should be formed</param>
        /// <returns>a list of nodes</returns>
        IList GetNodes(object value);

        /// <summary>
        /// Gets column count.
        /// </summary>
        /// <returns>column count</returns>
        int GetColumnCount();

        /// <summary>
        /// Gets focused row handle
        /// </summary>
        /// <returns>Focused row handle</returns>
        int GetFocusedRowHandle();

        /// <summary>
        /// Gets the node values corresponding to the given element and treetable column.
        /// </summary>
        /// <param name="value">an element associated to the TreeTableNode object</param>
        /// <param name="column">a TreeTableColumn of the TreeTableNode object to return node values</param>
        /// <returns>the node values</returns>
        foMn GetNodeValues(object value, TreeTableColumn column);

        /// <summary>
        /// Returns a row handle for the specified element.
        /// </summary>
        /// <param name="value">an object associated to the row of interest</param>
        /// <param name="column">a specific column</param>
        /// <returns>a row handle</returns>
        int GetRowHandle(object value, TreeTableColumn column);

        /// <summary>
        /// Checks whether the specified row has expandable controls.
        /// </summary>
        /// <param name="value">an object associated to the target row</param>
        /// <returns>
        ///   <c>true</c> if the specified row has expandable controls; otherwise, <c>false</c>.
        /// </returns>
        bool HasChildren(object value);

        /// <summary>
        /// Checks whether the specified row has been expanded.
        /// </summary>
        /// <param name="value">an object associated to the target row</param>
        /// <returns>
        ///   <c>true</c> if the specified row is expanded; otherwise, <c>false</c>.
        /// </returns>
        bool IsExpanded(object value);

        /// <summary>
        /// Determines whether the cell value displays an image. If it does, returns the corresponding image index.
        /// </summary>
        /// <param name="value">the hierarchy node that references the object.</param>
        /// <param name="column">value column for which the cell is being painted</param>
        /// <returns>the displayed image index; otherwise <value>-1</value></returns>
        TResult GetCellImageIndex<TResult>(object value, TreeTableColumn column);
    }
}
