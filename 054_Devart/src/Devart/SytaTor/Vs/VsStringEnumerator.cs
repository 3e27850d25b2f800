/*
 * An IVsEnumBSTR over an ArrayList of strings with a single cursor, _nCount. Clone shares the same
 * list but starts its copy at the beginning. Next and Skip move the cursor forward, and Reset puts
 * it back to 0.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.SytaTor.Vs
{
    public class VsStringEnumerator : IVsEnumBSTR
    {
        public VsStringEnumerator(ArrayList list)
        {
            _list = list;
        }

        #region IVsEnumBSTR Members

        public int Clone(out IVsEnumBSTR ppEnum)
        {
            // The clone starts at position 0 and not at this enumerator's current position.
            ppEnum = new VsStringEnumerator(_list);
            return VSConstants.S_OK;
        }

        public int GetCount(out uint pceltCount)
        {
            pceltCount = (uint)_list.Count;
            return VSConstants.S_OK;
        }

        public int Next(uint celt, string[] rgelt, out uint pceltFetched)
        {
            pceltFetched = 0;

            // Returns S_FALSE with nothing fetched once the list is exhausted.
            if (_nCount >= _list.Count)
                return VSConstants.S_FALSE;

            int i = 0;
            // Copies up to celt items. For example, with 5 items and celt 3, the first call
            // fetches 3 and returns S_OK, the second fetches 2 and returns S_FALSE, and a third
            // returns S_FALSE with none fetched.
            while (i < celt && _nCount < _list.Count)
            {
                rgelt[i] = (string)_list[_nCount];
                pceltFetched++;
                i++;
                _nCount++;
            }

            if (pceltFetched != celt)
                return VSConstants.S_FALSE;

            return VSConstants.S_OK;
        }

        public int Reset()
        {
            _nCount = 0;
            return VSConstants.S_OK;
        }

        public int Skip(uint celt)
        {
            // For example, with 5 items and the cursor at 3, Skip(4) moves it to 7 and returns
            // S_FALSE, and any further Skip returns E_FAIL.
            if (_nCount >= _list.Count)
                return VSConstants.E_FAIL;

            // Can move past the end; later Skip calls then return E_FAIL until Reset.
            _nCount += (int)celt;
            if (_nCount >= _list.Count)
                return VSConstants.S_FALSE;

            return VSConstants.S_OK;
        }

        #endregion

        #region Fields

        private ArrayList _list;
        /// <summary>
        /// The index of the next item Next will return; items before it have already been given
        /// out.
        /// </summary>
        private int _nCount = 0;
        #endregion
    }
}
