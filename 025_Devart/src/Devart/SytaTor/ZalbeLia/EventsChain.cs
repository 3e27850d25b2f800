/*
 * Records nested events as a tree and walks it in depth-first pre-order with a single cursor.
 * AddEvent makes the first event the root and hangs each later one under the node the cursor is
 * on. A caller must therefore call MoveNextEvent to enter the root before adding beneath it. Nodes
 * can carry named properties that code positioned at a child reads back from its parent. Reset
 * drops the whole tree and bumps Version, so a holder of an older version can tell that the chain
 * was rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Devart.SytaTor.ZalbeLia
{
    public class EventsChain
    {
        #region Events chain

        /// <summary>
        /// Each node links to its parent and to its next sibling, so traversal can move sideways
        /// and upward without indexing into the parent's list.
        /// </summary>
        private class EventNode
        {
            private IEnumerable<IZalbeLiaController> controllers;
            private ZalbeLiaEventArgs eventArgs;
            private List<EventNode> children;
            /// <summary>
            /// Created on the first SetProperty with room for two entries; reads before that return
            /// the caller's default.
            /// </summary>
            private Dictionary<string, object> properties;

            public EventNode(IEnumerable<IZalbeLiaController> controllers, ZalbeLiaEventArgs eventArgs)
            {
                this.controllers = controllers;
                this.eventArgs = eventArgs;
            }

            public ZalbeLiaEventArgs EventArgs
            {
                get
                {
                    return eventArgs;
                }
            }

            public IEnumerable<IZalbeLiaController> Controllers
            {
                get 
                { 
                    return controllers; 
                }
            }

            public EventNode ParentNode
            {
                get;
                private set;
            }

            public EventNode NextNode
            {
                get;
                private set;
            }

            public int ChildrenCount
            {
                get
                {
                    // Returns -1 when no child was ever added. AddChild creates the list and fills
                    // it in the same call, so 0 does not occur.
                    if (children == null)
                        return -1;
                    return children.Count;
                }
            }

            [SuppressMessage("Microsoft.Design", "CA1062", Justification = "RC")]
            public EventNode this[int index]
            {
                get
                {
                    var childrenCount = ChildrenCount;
                    // A negative index passes this check; List then throws its own
                    // ArgumentOutOfRangeException for it.
                    if (childrenCount < 0 || childrenCount <= index)
                        throw new ArgumentOutOfRangeException(string.Format(CultureInfo.CurrentCulture, "Index = {0}, Count = {1}", index, childrenCount));

                    return children[index];
                }
            }

            public void AddChild(EventNode child)
            {
                if (children == null)
                    children = new List<EventNode>();

                // The previous last child's NextNode is pointed at the new child before it is
                // appended, which keeps the sibling chain in insertion order.
                if (children.Count > 0)
                    children[children.Count - 1].NextNode = child;

                children.Add(child);
                child.ParentNode = this;
            }

            [SuppressMessage("Microsoft.Design", "CA1062", Justification = "RC")]
            public object GetProperty(string propertyName, object defaultValue)
            {
                object value;
                if (properties == null || !properties.TryGetValue(propertyName, out value))
                    return defaultValue;
                return value;
            }

            public void SetProperty(string propertyName, object value)
            {
                if (properties == null)
                    properties = new Dictionary<string, object>(2);
                properties[propertyName] = value;
            }
        }

        #endregion Events chain

        private EventNode rootEventNode;
        private EventNode currentEventNode;

        /// <summary>
        /// Starts at 0 and changes only in Reset.
        /// </summary>
        private uint version;

        public ZalbeLiaEventArgs CurrentEvent
        {
            get
            {
                if (currentEventNode == null)
                    return null;
                return currentEventNode.EventArgs;
            }
        }

        public IEnumerable<IZalbeLiaController> CurrentControllers
        {
            get
            {
                if (currentEventNode == null)
                    return null;
                return currentEventNode.Controllers;
            }
        }

        public bool CurrentIsRoot
        {
            get
            {
                return rootEventNode == currentEventNode;
            }
        }

        public uint Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// Takes one pre-order step. From no cursor it enters the root; otherwise it goes to the
        /// first child, or else climbs parents until one has a next sibling. With root R, children
        /// A and B, and A1 under A, successive calls visit R, A, A1, B and then return false. On
        /// false the cursor stays where it was, so further calls keep returning false.
        /// </summary>
        public bool MoveNextEvent()
        {
            var result = true;

            if (currentEventNode == null)
            {
                if (rootEventNode != null)
                    currentEventNode = rootEventNode;
                else
                    result = false;
            }
            else if (currentEventNode.ChildrenCount > 0)
            {
                currentEventNode = currentEventNode[0];
            }
            else
            {
                var temp = currentEventNode;
                for (; temp != null; temp = temp.ParentNode)
                {
                    if (temp.NextNode != null)
                    {
                        // The cursor is moved to the sibling before break, so the loop's parent
                        // step is skipped for that iteration.
                        temp = temp.NextNode;
                        break;
                    }
                }

                if (temp != null)
                {
                    currentEventNode = temp;
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null while on the root or before the first move.
        /// </summary>
        public ZalbeLiaEventArgs GetParentEvent()
        {
            if (currentEventNode == null || currentEventNode.ParentNode == null)
                return null;
            return currentEventNode.ParentNode.EventArgs;
        }

        /// <summary>
        /// Reads from the parent node, not the current one. A value stored with
        /// SetCurrentEventProperty is therefore seen by that node's children once the cursor moves
        /// down into them.
        /// </summary>
        public object GetParentEventProperty(string properyName, object defaultValue)
        {
            if (currentEventNode == null || currentEventNode.ParentNode == null)
                return defaultValue;

            return currentEventNode.ParentNode.GetProperty(properyName, defaultValue);
        }

        public void SetCurrentEventProperty(string properyName, object value)
        {
            // Ignored when no node is current.
            if (currentEventNode != null)
                currentEventNode.SetProperty(properyName, value);
        }

        /// <summary>
        /// Where the new node lands depends on the last MoveNextEvent, because it is attached as
        /// the last child of the cursor node.
        /// </summary>
        public void AddEvent(IEnumerable<IZalbeLiaController> controllers, [SuppressMessage("Microsoft.Design", "CA1062", Justification = "RC")] ZalbeLiaEventArgs sqlEvent)
        {
            EventNode newNode = new EventNode(controllers, sqlEvent);

            if (rootEventNode == null)
            {
                rootEventNode = newNode;
            }
            else if (currentEventNode != null)
            {
                currentEventNode.AddChild(newNode);
            }
            else
            {                               
                // Reached only when a root exists but the cursor has not yet entered it, as after
                // a second AddEvent with no MoveNextEvent between.
                throw new System.InvalidOperationException(sqlEvent == null ? "Event is NULL" : string.Format(CultureInfo.CurrentCulture, "Event '{0}' couldn't be added", sqlEvent.EventId));
            }
        }

        public void Reset()
        {
            rootEventNode = null;
            currentEventNode = null;
            // Wraps from uint.MaxValue to 1 rather than 0, so 0 is seen only before the first
            // Reset.
            version = (version == uint.MaxValue) ? (1u) : (version + 1u);
        }
    }
}
