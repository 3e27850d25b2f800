/*
 * Declares a hook that produces an object for one container registration.
 */
namespace Devart.IoC
{
    public interface IIocResolver
    {
        object Resolve(IocContainer container, IocRegistration registration);
    }
}
