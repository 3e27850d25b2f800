using System;

namespace Devart.Shell
{
  /// <summary>
  /// A service resolved from its container when its value is first asked for.
  /// </summary>
  public sealed class IocDependency<T> : IIocDependency<T>
    where T : class
  {
    private readonly IIocContainer container;
    private T value;

    public IocDependency(IIocContainer container)
    {
      if (container == null)
        throw new ArgumentNullException("container");
      this.container = container;
    }

    public T Value
    {
      get
      {
        if (this.value == null)
          this.value = this.container.Resolve<T>();
        return this.value;
      }
    }
  }
}
