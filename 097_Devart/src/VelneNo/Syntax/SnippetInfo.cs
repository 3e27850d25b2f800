/*
 * Holds a snippet's language, kind, scope and version strings. The language starts at
 * SnippetConstants.DefaultLanguage and the others start empty. CopyFrom copies all four from
 * another ISnippetInfo, and Snippet uses it to fill its own info object in place rather than
 * replacing it.
 */
namespace VelneNo.Syntax
{
    internal class SnippetInfo : ISnippetInfo
    {
        private string language = SnippetConstants.DefaultLanguage;
        private string kind = string.Empty;
        private string scope = string.Empty;
        private string version = string.Empty;


        public void CopyFrom(ISnippetInfo source)
        {
            SetLanguage(source.GetLanguage());
            SetKind(source.GetKind());
            SetScope(source.GetScope());
            SetVersion(source.GetVersion());
        }

        public string GetLanguage()
        {
            return this.language;
        }

        public void SetLanguage(string value)
        {
            this.language = value;
        }

        public string GetKind()
        {
            return this.kind;
        }

        public void SetKind(string value)
        {
            this.kind = value;
        }

        public string GetScope()
        {
            return this.scope;
        }

        public void SetScope(string value)
        {
            this.scope = value;
        }


        /// <summary>
        /// The snippet lists return this version string as each snippet's item key.
        /// </summary>
        public string GetVersion()
        {
            return this.version;
        }

        public void SetVersion(string value)
        {
            this.version = value;
        }
    }
}
