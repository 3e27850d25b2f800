/*
 * Plan diagram line-width and cost choices; ManyObjectsState levels 1, 3 and 7 each contain all
 * lower bits.
 */
namespace Devart.SytaTor.SqlServer.Profiler
{
public enum LineWidthTypeState
{
    LineWidthRows,
    LineWidthDataSize
}

public enum CostTypeState
{
    CostNone,
    CostCPU,
    CostIO,
    CostOperator
}

public enum ManyObjectsState
{
    OneObject = 0,
    HasManyTables = 0x1,
    hasManySchemas = 0x3,
    HasManyDatabases = 0x7,
}
}
