/*
 * A snippet placeholder that carries a default text, which is never empty, and clones itself
 * together with its recorded positions.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets
{
    public class SnippetLiteral : SnippetSubstitution
    {
        private readonly string defaultValue;

        public SnippetLiteral(string id, string tooltip, string defaultValue)
            : base(id, tooltip)
        {
            // A null or empty default is stored as a single space.
            this.defaultValue = string.IsNullOrEmpty(defaultValue)
                ? " "
                : defaultValue;
        }

        public string DefaultValue
        {
            get { return this.defaultValue; }
        }

        public override object Clone()
        {
            SnippetLiteral result = new SnippetLiteral(this.Id, this.Tooltip, this.DefaultValue);
            this.CopyTo(result);
            return result;
        }
    }
}
