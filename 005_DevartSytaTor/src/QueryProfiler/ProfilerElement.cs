using System;
using System.Collections.Generic;
using Devart.SytaTor;

namespace Devart.SytaTor.QueryProfiler
{
	/// <summary>
	///   It is the subject of the Composite pattern.
	/// </summary>
	public class ProfilerElement : IQueryProfilerElement
	{
        private object data;
        private readonly IList<IQueryProfilerElement> elements;
        private ProfilerElementType elementType;
        private bool hasWarning;
        private string name;
        private IQueryProfilerElement parent;

        /// <summary>
        /// Maps an element type to the caption shown in the tree; types not listed get a null name.
        /// </summary>
        private static string GetElementName(ProfilerElementType elementType)
		{
			switch(elementType)
			{
                case ProfilerElementType.Diagram:
                    return "Diagram";
                case ProfilerElementType.Properties:
                    return "Properties";
                case ProfilerElementType.PlanTree:
                    return "Plan Tree";
                case ProfilerElementType.ProfilerRoot:
                    // Only the root caption comes from resources; the other captions are fixed
                    // strings.
                    return ProviderSR.ProfilerRootNodeName;
                case ProfilerElementType.TableIO:
                    return "TableIO";
                case ProfilerElementType.TopOperation:
                    return "Top Operations";
                case ProfilerElementType.PlanXml:
                    return "Plan XML";
            }
			return null;
		}
		
        /// <summary> 
        /// Initializes a new instance of the <see cref="ProfilerElement"/> class. 
        /// </summary>
        /// <param name="elementType"> 
        /// Type of the element. 
        /// </param>
        /// <param name="data">
        /// The data. 
        /// </param>
        public ProfilerElement(ProfilerElementType elementType, Object data = null)
        {
            // Data and ElementType have private setters, so they are fixed after construction;
            // only Name, HasWarning and Parent can change later.
            Data = data;
            ElementType = elementType;
            Name = GetElementName(elementType);
        }

        /// <summary> 
        /// Initializes a new instance of the <see cref="ProfilerElement"/> class. 
        /// </summary> 
        /// <param name="elementType"> 
        /// Type of the element. 
        /// </param> 
        /// <param name="data"> 
        /// The data. 
        /// </param>
        /// <param name="elements">Results collection.</param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="elements"/> is null. 
        /// </exception>
        public ProfilerElement(ProfilerElementType elementType, Object data, IEnumerable<IQueryProfilerElement> elements)
            : this(elementType, data)
        {
            // Only this constructor sets the children list, so elements built with the
            // single-argument constructor have null Elements and FindElement will throw on them.
            if (elements == null) 
            {
                throw new ArgumentNullException("elements");
            }
            // The sequence is copied into a new list, so later changes to the caller's sequence do
            // not affect this element.
            this.elements = new List<IQueryProfilerElement>(elements);
            foreach (var element in Elements)
            {
                // Each child gets this element as its parent, replacing any parent it had; a child
                // passed twice is stored twice.
                element.Parent = this;
            }
        }
        
        #region IQueryResultElement members

        /// <summary>
        ///   Get or sets the data.
        /// </summary>
        public Object Data
        {
            get
            {
                return data;
            }
            private set
            {
                data = value;
            }
        }

        /// <summary>
        ///   Gets child elements
        /// </summary>
        public IList<IQueryProfilerElement> Elements
        {
            get
            {
                return elements;
            }
        }

        /// <summary>
        /// Get the value of element type
        /// </summary>
        public ProfilerElementType ElementType
        {
            get
            {
                return elementType;
            }
            private set
            {
                elementType = value;
            }
        }                

        /// <summary>
        ///   Get or sets whether element has warning.
        /// </summary>
        public bool HasWarning
        {
            get
            {
                return hasWarning;
            }
            set
            {
                hasWarning = value;
            }
        }

        /// <summary>
        ///   Gets the the value of element. 
        /// </summary>
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        ///   Get the value of parent element.
        /// </summary>
        public IQueryProfilerElement Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        #endregion

        /// <summary>
        /// Find item by type
        /// </summary>
        /// <param name="elementType">Type of the element to find.</param>
        /// <returns>The found element or null.</returns>
        public IQueryProfilerElement FindElement(ProfilerElementType elementType)
        {
            // The loop variable casts each child to ProfilerElement, so a child of any other
            // IQueryProfilerElement type throws InvalidCastException. Only direct children are
            // searched, not grandchildren.
            foreach (ProfilerElement element in Elements)
            {
                if (element.ElementType == elementType)
                {
                    // The first child of the type is returned; later duplicates are never reached.
                    return element;
                }
            }
            return null;
        }
    }
}
