/*
 * Holds the state of one named item: a fixed name, a kind, an index plus start and end indices
 * held as Qtp1 values, a layout rectangle with an order value, and selection, visibility and
 * enabled flags. Everything except the name is read and replaced through paired getter and setter
 * methods that store the given value without checks, so no call order is required.
 */
using System;

namespace ItYa
{
    class NamedItem
    {
        Qtp1 index;
        /// <summary>
        /// Readonly with no setter, so the name given to the constructor stays for the item's
        /// lifetime.
        /// </summary>
        private readonly string name;
        wtpS kind;
        /// <summary>
        /// These start at 0, and selection at false, until a setter changes them.
        /// </summary>
        int left, top, width, height, order;
        bool isSelected;
        /// <summary>
        /// Start and end indices begin as Qtp1 built from -1, the same value the two-argument
        /// constructor uses for the main index.
        /// </summary>
        Qtp1 startIndex = new Qtp1(-1);
        Qtp1 endIndex = new Qtp1(-1);
        /// <summary>
        /// New items start visible and enabled.
        /// </summary>
        bool isVisible = true;
        private bool isEnabled = true;
        public NamedItem(string name, wtpS kind, int index)
        {
            this.name = name;
            // The kind goes through SetKind rather than a direct field write, so construction and
            // later changes use the same setter.
            SetKind(kind);
            this.index = new Qtp1(index);
        }
        /// <summary>
        /// Delegates with index -1, so an item built this way starts with index, start and end all
        /// made from -1.
        /// </summary>
        public NamedItem(string name, wtpS kind) : this(name, kind, -1)
        {
        }
        public String Name
        {
            get
            {
                return name;
            }
        }
        public wtpS GetKind()
        {
            return kind;
        }
        public void SetKind(wtpS value)
        {
            kind = value;
        }
        public Qtp1 GetIndex()
        {
            return index;
        }
        public void SetIndex(Qtp1 value)
        {
            index = value;
        }
        public Qtp1 GetStartIndex()
        {
            return startIndex;
        }
        public void SetStartIndex(Qtp1 value)
        {
            startIndex = value;
        }
        public Qtp1 GetEndIndex()
        {
            return endIndex;
        }
        public void SetEndIndex(Qtp1 value)
        {
            endIndex = value;
        }
        public bool IsVisible()
        {
            return isVisible;
        }
        public void SetVisible(bool value)
        {
            isVisible = value;
        }
        public bool IsEnabled()
        {
            return isEnabled;
        }
        public void SetEnabled(bool value)
        {
            isEnabled = value;
        }
        public int GetLeft()
        {
            return left;
        }
        public void SetLeft(int value)
        {
            left = value;
        }
        public int GetTop()
        {
            return top;
        }
        public void SetTop(int value)
        {
            top = value;
        }
        public int GetWidth()
        {
            return width;
        }
        public void SetWidth(int value)
        {
            width = value;
        }
        public int GetHeight()
        {
            return height;
        }
        public void SetHeight(int value)
        {
            height = value;
        }
        public int GetOrder()
        {
            return order;
        }
        public void SetOrder(int value)
        {
            order = value;
        }
        public bool IsSelected()
        {
            return isSelected;
        }
        public void SetSelected(bool value)
        {
            isSelected = value;
        }
    }
}
