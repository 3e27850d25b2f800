namespace Devart.Data
{
        internal class JsonTokenArrayCursor : CursorBase
        {
            internal JsonTokenArrayCursor(Newtonsoft.Json.Linq.n[] tokens, CursorContext context, int level = 0)
                : base(context, level)
            {
                epq = new Newtonsoft.Json.Linq.o((object[])tokens);
                eps = tokens.Length;
                // -1 places the cursor before the first element.
                ept = -1;
                epu = false;
            }
    
            /// <summary>
            /// An empty token array reports no elements.
            /// </summary>
            protected override bool HasElements()
            {
                return (eps > 0);
            }
        }
}
