// The namespace VelneNo.Controls, which 077 TextEditorBase imports; no type of the build is held
// in it yet.
namespace VelneNo.Controls
{
}
