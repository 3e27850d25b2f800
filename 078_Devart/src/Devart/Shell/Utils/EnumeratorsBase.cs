using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using IVsEnumOutputs = Microsoft.VisualStudio.Shell.Interop.IVsEnumOutputs;

namespace Devart.Shell.Utils
{
    /// <summary>
    /// Base enumerator over a list, compatible with COM IEnum.
    /// </summary>
    internal class REnumeratorBase<T, TEnum> where TEnum : class
    {
        #region Fields

        private IList<T> FSource;

        private int FCurrentIndex;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="REnumeratorBase{T,TEnum}"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public REnumeratorBase(IList<T> source)
        {
            FSource = source;
        }

        #endregion

        #region Methods

        #region Protected Methods

        /// <summary>
        /// Gets the next items.
        /// </summary>
        /// <param name="elements">The elements.</param>
        protected int MoveNext(uint elements, T[] items, out uint elementsFetched)
        {
            int result = VSConstants.S_OK;
            // elementsFetched starts as the number of items left. Asking for more than remain
            // returns S_FALSE with only those items. For example, with 5 items, index 3 and a
            // request of 4, two are fetched and S_FALSE is returned.
            if (elements > (elementsFetched = (uint)FSource.Count - (uint)FCurrentIndex))
            {
                result = VSConstants.S_FALSE;
            }
            else if (elements < elementsFetched)
            {
                elementsFetched = elements;
            }

            // A null buffer only advances the position, which is how Skip reuses this method.
            if (items != null)
            {
                // The count is clipped to the buffer length. This happens after the result is
                // chosen, so a short buffer can still return S_OK while fetching fewer items than
                // requested.
                if (elementsFetched > items.Length)
                    elementsFetched = (uint)items.Length;

                for (int i = 0; i < elementsFetched; i++)
                {
                    items[i] = FSource[FCurrentIndex + i];
                }
            }
            
            // The position moves only by the number of items actually fetched or skipped.
            FCurrentIndex += (int)elementsFetched;

            return result;
        }

        #endregion

        #endregion

        #region Interface Implementation

        #region IEnumOutputs

        /// <summary>
        /// Clones this instance.
        /// </summary>
        public int Clone(out TEnum ppEnum)
        {
            // Cloning is not supported. Callers get E_NOTIMPL and a null enumerator.
            Logger.NotImplemented();

            ppEnum = null;

            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        public int GetCount(out uint pcelt)
        {
            // The count is the full source size, whatever the current position.
            pcelt = (uint)FSource.Count;

            // Returns 0, which is the value of S_OK.
            return 0;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public int Reset()
        {
            // Only the position is reset. The source list is kept as a reference, so changes made
            // to it since are seen.
            FCurrentIndex = 0;

            return 0;
        }

        /// <summary>
        /// Skips the specified celt.
        /// </summary>
        /// <param name="celt">The celt.</param>
        public int Skip(uint celt)
        {
            uint count;
            // Skipping past the end clamps the position to the end and returns S_FALSE.
            return MoveNext(celt, null, out count);
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Item enumerator that is based on a list and 
    /// compatible with COM IEnum.
    /// </summary>
    internal class RCollectionEnumeratorBase<T, TEnum> : REnumeratorBase<T, TEnum> 
        where TEnum : class
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RCollectionEnumeratorBase{T,TEnum}"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public RCollectionEnumeratorBase(IList<T> source)
            : base(source)
        {
        }

        #endregion

        #region Methods

        #region Public Methods

        #region IEnumOutputs

        /// <summary>
        /// Retrieves the specified number of items in the enumeration sequence.
        /// </summary>
        /// <param name="celt">The celt.</param>
        /// <param name="items">The items.</param>
        /// <param name="pceltFetched">The pcelt fetched.</param>
        public int Next(uint celt, T[] items, ref uint pceltFetched)
        {
            // The ref parameter matches interfaces that declare the fetched count as ref. Its
            // incoming value is always overwritten.
            return MoveNext(celt, items, out pceltFetched);
        }
        
        #endregion

        #endregion

        #endregion
    }

    /// <summary>
    /// Item enumerator that is based on a list and 
    /// compatible with COM IEnum.
    /// </summary>
    internal class SCollectionEnumeratorBase<T, TEnum> : REnumeratorBase<T, TEnum> 
        where TEnum : class
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SCollectionEnumeratorBase&lt;T, TEnum&gt;"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        public SCollectionEnumeratorBase(IList<T> source)
            : base(source)
        {
        }

        #endregion

        #region Methods

        #region Public Methods

        #region IEnumOutputs

        /// <summary>
        /// Retrieves the specified number of items in the enumeration sequence.
        /// </summary>
        /// <param name="celt">The celt.</param>
        /// <param name="items">The items.</param>
        /// <param name="pceltFetched">The pcelt fetched.</param>
        public int Next(uint celt, T[] items, out uint pceltFetched)
        {
            // Same as the ref variant, for interfaces that declare the fetched count as out.
            return MoveNext(celt, items, out pceltFetched);
        }
        
        #endregion

        #endregion

        #endregion
    }
}
