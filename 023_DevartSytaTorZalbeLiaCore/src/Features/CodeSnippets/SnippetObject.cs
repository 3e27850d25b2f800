/*
 * A literal placeholder that also carries a type string. Cloning rebuilds it with the same id,
 * tooltip, default and type, and then copies its positions.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets
{
    public class SnippetObject : SnippetLiteral
    {
        private readonly string type;

        public SnippetObject(string id, string tooltip, string defaultValue, string type)
            : base(id, tooltip, defaultValue)
        {
            this.type = type;
        }

        public string Type
        {
            get { return this.type; }
        }

        public override object Clone()
        {
            // The stored default is already non-empty, so passing it back through the base
            // constructor leaves it unchanged.
            SnippetObject result = new SnippetObject(this.Id, this.Tooltip, this.DefaultValue, this.Type);
            this.CopyTo(result);
            return result;
        }
    }
}
