/// <summary>
/// Holds two diagram name keys as string constants, each one equal to its identifier.
/// </summary>
internal static class DiagramNames
{
    public const string DatabaseDiagram = "DatabaseDiagram";

    public const string SqlDatabaseDiagram = "SqlDatabaseDiagram";
}
