// The namespace Devart.Shell.ApplicationObjects, which 018's security manager files import while
// using no type of it; no file of the tree declares it, so it is kept declared here so that the
// imports resolve.
namespace Devart.Shell.ApplicationObjects
{
}
