/*
 * Holds a split object name, its alias and a computed-expression flag.
 */
namespace Devart.SytaTor.ScriptSupport
{
    public class OwnerItem
    {
        public string[] FullName;
        public string Alias;
        public bool IsComputed;
    }
}
