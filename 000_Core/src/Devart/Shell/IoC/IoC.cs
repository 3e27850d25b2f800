// The namespace Devart.Shell.IoC, which 018's security manager files import while using no type of
// it (the container, IIocContainer, stands in Devart.Shell); no file of the tree declares it, so it
// is kept declared here so that the imports resolve.
namespace Devart.Shell.IoC
{
}
