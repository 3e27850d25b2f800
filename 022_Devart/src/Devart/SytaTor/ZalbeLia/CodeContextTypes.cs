/*
 * Holds one layer of a context's filters: four optional BitSet sets, an optional keyword
 * predicate, and whether the layer adds or removes. CodeContext folds its layers in order through
 * Apply. The setters are private, so a layer does not change after construction.
 */
using Devart.Shell.Common;
using System;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia {
  public class CodeContextTypes {
    private bool fExtend;
    private BitSet fTypesFilter;
    private BitSet fOwnerTypesFilter;
    private BitSet fLocalOwnersFilter;
    private BitSet fLocalOwnersMask;
    private Predicate<KeywordItem> fKeywordsFilter;


    public CodeContextTypes(BitSet types, BitSet ownerTypes, BitSet localOwnersFilter, BitSet localOwnersMask, Predicate<KeywordItem> keywordsFilter,
      bool extend = true) {

      TypesFilter = types;
      OwnerTypesFilter = ownerTypes;
      LocalOwnersFilter = localOwnersFilter;
      LocalOwnersMask = localOwnersMask;
      KeywordsFilter = keywordsFilter;
      Extend = extend;
    }

    /// <summary>
    /// A null set leaves source unchanged. Adding ORs the bits and removing clears them: with
    /// source 0110 and types 0011, Extend gives 0111 and otherwise 0100.
    /// </summary>
    public BitSet Apply(BitSet source, BitSet types) {
      if (types == null)
        return source;

      if (Extend)
        return source | types;
      else
        return source & ~types;
    }



    public bool Extend {
      get { return fExtend; }
      private set { fExtend = value; }
    }

    public BitSet TypesFilter {
      get { return fTypesFilter; }
      private set { fTypesFilter = value; }
    }

    public BitSet OwnerTypesFilter {
      get { return fOwnerTypesFilter; }
      private set { fOwnerTypesFilter = value; }
    }

    public BitSet LocalOwnersFilter {
      get { return fLocalOwnersFilter; }
      private set { fLocalOwnersFilter = value; }
    }

    public BitSet LocalOwnersMask {
      get { return fLocalOwnersMask; }
      private set { fLocalOwnersMask = value; }
    }

    public Predicate<KeywordItem> KeywordsFilter {
      get { return fKeywordsFilter; }
      private set { fKeywordsFilter = value; }
    }

  }
}
