// The namespace Devart.Shell.Common.Constants, which 069_Devart/Devart/Shell/ErrorReport/AdditionalInfoForm imports
// while using no type of it; no file of the tree declares it, so it is kept declared here so that
// the import resolves.
namespace Devart.Shell.Common.Constants
{
}
