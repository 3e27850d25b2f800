/*
 * Declares two empty internal classes with no members.
 */
namespace Devart.SytaTor.ScriptSupport
{
    class ScriptSupportPlaceholder
    {
    }

    class ScriptSupportAnchor
    {
    }
}
