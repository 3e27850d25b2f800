/*
 * Supplies the comparison view with MySQL diagram views, each built for the given control with new
 * MySqlPlanDiagramOptions.
 */
using Devart.SytaTor.QueryProfiler;
namespace Devart.SytaTor.QueryProfiler.MySql.Internal {
internal class MySqlPlanDiagramCompareView : PlanDiagramCompareView {
public MySqlPlanDiagramCompareView ( MySqlQueryProfilerControl control ) : base ( control ) { }
protected override PlanDiagramView CreateDiagramView ( IQueryProfilerControl control ) {
return new MySqlPlanDiagramView ( control, new MySqlPlanDiagramOptions () );
}
}}
