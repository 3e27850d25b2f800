/*
 * Exports an outlining tagger provider for "ExceptionInfo" buffers and keeps one OutliningTagger
 * per buffer in the buffer's property bag.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;
using App.Resources;

namespace App.Outlining
{
    [TagType(typeof(IOutliningRegionTag))]
    [ContentType("ExceptionInfo")]
    [Export(typeof(ITaggerProvider))]
    internal class OutliningTaggerProvider: ITaggerProvider
    {

        public ITagger<T> CreateTagger<T>(ITextBuffer buffer) where T : ITag
        {
            OutliningTagSource<T> source = new OutliningTagSource<T>();
            source.buffer = buffer;
            // Any tag type other than IOutliningRegionTag is rejected with an ArgumentException
            // before a tagger is made.
            if (typeof(T) != typeof(IOutliningRegionTag))
            {
                throw new ArgumentException(string.Format(StringTable.GetString(9312), typeof(T).FullName));
            }
            Func<ITagger<T>> factory = source.CreateOutliningTagger;
            // The first call for a buffer runs the factory, and later calls return the stored
            // tagger, so every consumer shares it.
            return buffer.Properties.GetOrCreateSingletonProperty<ITagger<T>>(factory);
        }

        private sealed class OutliningTagSource<T> where T : ITag
        {
            public ITextBuffer buffer;
            internal ITagger<T> CreateOutliningTagger() => new OutliningTagger(buffer) as ITagger<T>;
        }
    }
}
