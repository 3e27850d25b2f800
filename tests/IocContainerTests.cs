using System;
using Devart.IoC;
using Xunit;

namespace Tests
{
  // 065's inversion-of-control container: registered types resolve with their lifetimes, a child
  // container falls back to its parent, an unregistered type is an error.
  public class IocContainerTests
  {
    public interface IClock
    {
    }

    public class Clock : IClock
    {
    }

    public class StartingClock : IClock
    {
      static int started;

      public StartingClock()
      {
        if (started++ == 0)
          throw new InvalidOperationException("not ready");
      }
    }

    [Fact]
    public void AComponentWhoseConstructorFailedOnceResolvesOnTheNextCall()
    {
      var container = new IocContainer();
      container.Add(typeof(IClock), typeof(StartingClock), IocLifestyle.Transient);
      Assert.ThrowsAny<Exception>(() => container.Resolve<IClock>());
      Assert.IsType<StartingClock>(container.Resolve<IClock>());
    }

    [Fact]
    public void RegisteredTypesResolveWithTheirLifetimes()
    {
      var container = new IocContainer();
      container.Add(typeof(IClock), typeof(Clock), IocLifestyle.Singletone);
      Assert.IsType<Clock>(container.Resolve<IClock>());
      Assert.Same(container.Resolve<IClock>(), container.Resolve<IClock>());

      var transient = new IocContainer();
      transient.Add(typeof(IClock), typeof(Clock), IocLifestyle.Transient);
      Assert.NotSame(transient.Resolve<IClock>(), transient.Resolve<IClock>());

      var child = new IocContainer(container);
      Assert.Same(container.Resolve<IClock>(), child.Resolve<IClock>());

      Assert.False(new IocContainer().CanResolve(typeof(IClock)));
      Assert.Throws<ComponentNotFoundException>(() => new IocContainer().Resolve<IClock>());
    }
  }
}
