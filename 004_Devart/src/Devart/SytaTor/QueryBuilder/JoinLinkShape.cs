/*
 * A join link shape fills its hint text lazily and caches it. The first read of the hint raises
 * HintRequested and keeps whatever text the handler set. The setter accepts only null, which
 * clears the cache so the next read asks again.
 */
using System;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
    internal class JoinLinkShapeEventArgs : EventArgs
    {
        string hint;

        public string Hint
        {
            get { return hint; }
            set { hint = value; }
        }
    }

    internal class JoinLinkShape : LinkShape, IShape
    {
        public JoinLinkShape(ViewService viewService, Controller controller) : base(viewService, controller) { }

        string hintText;

        string IShape.HintText
        {
            get
            {
                // If the handler leaves Hint null, the cache stays null and the event is raised
                // again on every read.
                if (hintText == null)
                {   
                    JoinLinkShapeEventArgs e = new JoinLinkShapeEventArgs();
                    // With no subscriber no hint is returned.
                    this.HintRequested?.Invoke(this, e);
                    hintText = e.Hint;
                }
                return hintText;
            }
            set
            {
                // Only null is allowed here, so the setter can only reset the cached hint.
                if(value != null)
                    throw new ArgumentException();
                hintText = value;
            }
        }

        public event EventHandler<JoinLinkShapeEventArgs> HintRequested;
    }
}
