/*
 * An internal class whose only member is an empty parameterless constructor.
 */
namespace SqlServerScriptSupport
{
    internal class ScriptSupportModule
    {
        public ScriptSupportModule()
        {
        }
    }
}
