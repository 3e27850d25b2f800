/*
 * Wraps a CodeRefactorItem for preview. PerformRenaming and Address pass straight through to the
 * wrapped item, so toggling renaming in a preview changes the real item. TextMarker, OriginalText,
 * MatchTextLine and RenameWithText live only on the wrapper.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
	internal class PreviewRefactorItem : IRefactorItem
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PreviewRefactorItem(CodeRefactorItem realItem)
        {
            // RealItem has a private setter and is assigned only here, so a wrapper stays bound to
            // the one item it was built with.
            RealItem = realItem;
        }

	    public CodeRefactorItem RealItem
	    {
	        get; private set;
	    }

	    public ITextMarker TextMarker
	    {
	        get;
	        set;
	    }

	    public string OriginalText
	    {
	        get;
	        set;
	    }

	    public bool PerformRenaming
	    {
	        get
	        {
	            return RealItem.PerformRenaming ;
	        }
	        set
	        {
	            RealItem.PerformRenaming = value;
	        }
	    }

	    public string MatchTextLine
	    {
	        get;
	        set;
	    }

	    public string RenameWithText
	    {
	        get;
	        set;
	    }

	    public ITextAddress Address
	    {
	        get
	        {
	            return RealItem.Address;
	        }
	    }
	}
}
