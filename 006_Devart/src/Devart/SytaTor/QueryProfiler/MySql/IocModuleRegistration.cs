/*
 * Maps the MySQL query profiler, its control and its history serializer to their service types,
 * tagged with the QueryProfilerModule feature.
 */
using Devart.Shell;
using Devart.SytaTor.QueryProfiler.MySql.Internal;
using JBrU; // MySqlQueryProfilerControl
namespace Devart.SytaTor.QueryProfiler.MySql {
[IocRegistration ( Feature = "QueryProfilerModule" )]
internal class IocModuleRegistration : IIocModuleRegistration {
public void Register ( IIocContainerBuilder builder ) {
builder.Register<MySqlQueryProfiler, IQueryProfiler>();
builder.Register<MySqlQueryProfilerControl, IQueryProfilerControl>();
builder.Register<MySqlProfilerHistorySerializer, SqlProfilerHistorySerializer>();
}
}
}
