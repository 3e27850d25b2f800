/*
 * Lets an editor expose, through one read-only property, the DevExpress filter column clause class
 * that it works with.
 */
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace Devart.SytaTor.UI.Editors
{
    public interface IFilterClauseTypeProvider
    {
        FilterColumnClauseClass ClauseType { get; }
    }
}
