// The namespaces Devart.Shell.UI.Tree and Devart.Shell.UI.Tree.Events, which 018's
// DbObjectEditorControl and ExportModule import while using no type of them; no file of the tree
// declares them, so they are kept declared here so that the imports resolve.
namespace Devart.Shell.UI.Tree
{
}

namespace Devart.Shell.UI.Tree.Events
{
}
