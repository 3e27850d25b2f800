// The namespace Devart.Shell.Text, which 065_Devart/Shell/Compare/ColorProvider and 054_Devart/VsEditors/DesignerEnvironment
// import; ColorProvider uses no type of it and no file of the tree declares it, so it is kept
// declared here so that the import resolves.
namespace Devart.Shell.Text
{
}
