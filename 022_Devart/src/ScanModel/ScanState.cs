/*
 * A scan state that adds a public Count and an IsComplete flag to ScanStateBase; the constructor
 * sets nothing, so they start as zero and false.
 */
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using wgJs3oMWYUn6h5pJPTI;
using System.Runtime.CompilerServices;

namespace ScanModel{
    internal class ScanState : ScanStateBase{
        public int Count;
        public bool IsComplete;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScanState()
        {
        }
    }
}
