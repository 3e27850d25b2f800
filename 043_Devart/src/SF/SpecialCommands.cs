/*
 * Two small helpers: an event-argument wrapper that pairs an event name with its original
 * arguments, and an asynchronous UI operation that passes a node and a flag to a hierarchy-error
 * delegate.
 */
using System;
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.UndoRedo;
using Devart.Shell.Common.AsyncOperation;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraBars.Customization;



namespace SF
{
    internal class IPropertyGridProxyEventArgs
    {
        readonly string m_eventName;
        readonly EventArgs m_e;

        public IPropertyGridProxyEventArgs(string eventName, EventArgs e)
        {
            m_eventName = eventName;
            m_e = e;
        }

        public string Name { get { return m_eventName; } }

        public EventArgs ArgOriginal() { return m_e; }

    }


    class ImfHierarchyErrorCommand : Devart.Shell.Common.AsyncOperation.AsyncUIOperation
    {
        private readonly HierarchyErrorMethod m_method;
        private Devart.Shell.INode m_node;
        private bool m_keys;

        public ImfHierarchyErrorCommand(HierarchyErrorMethod method)
        {
            m_method = method;
        }

        public Devart.Shell.INode Node() {return m_node;}
        /// <summary>
        /// Node and keys must be set before the operation does its work; if they are never set,
        /// they stay null and false.
        /// </summary>
        public void SetNode( Devart.Shell.INode node ) { m_node = node;}

        public bool Keys() {return m_keys;}
        public void SetKeys( bool keys ) { m_keys = keys;}

        protected override void DoWork()
        {
            // The delegate receives the action starting at Ignore and may change it through the
            // ref parameter.
            Devart.Shell.HierarchyErrorAction errorAction = HierarchyErrorAction.Ignore;
            m_method(this, Node(), Keys(), true, ref errorAction);
        }
    }
}
