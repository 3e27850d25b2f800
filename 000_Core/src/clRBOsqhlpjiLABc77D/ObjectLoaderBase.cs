namespace clRBOsqhlpjiLABc77D
{
  /// <summary>
  /// 027's object loaders of one object under its schema (the namespace is the one their files import): the loader
  /// base with the object's and schema's names that its query takes.
  /// </summary>
  internal abstract class ObjectLoaderBase : inrNc9y4MVf3h4Hjd8y.ObjectLoaderBase
  {
    private readonly string objectName;

    private readonly string schemaName;

    protected ObjectLoaderBase(string name, string objectName, string schemaName)
      : base(name)
    {
      this.objectName = objectName;
      this.schemaName = schemaName;
    }

    protected string GetObjectName()
    {
      return objectName;
    }

    protected string GetSchemaName()
    {
      return schemaName;
    }
  }
}
