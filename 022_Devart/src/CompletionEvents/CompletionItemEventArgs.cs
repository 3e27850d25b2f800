/*
 * Packages one completion insertion as event arguments: the SQL text goes to the base class, and
 * the constructor stores the completion item, two points and an insert mode. The getter methods
 * read them back, and nothing in this class changes them afterwards.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
namespace CompletionEvents
{
    #region Using directives.
    
    using System.Drawing;
    
    #endregion

    internal class CompletionItemEventArgs : ZalbeLiaEventArgs
    {
        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompletionItemEventArgs(string sql, ICompletionItem completionItem, Point location, Point actualLocation, InsertItemMode mode) : base(sql)
        {
            this.completionItem = completionItem;
            this.startPoint = location;
            // The location argument becomes the start point and actualLocation the end point, so
            // callers must pass them in that order.
            this.endPoint = actualLocation;
            this.insertMode = mode;
        }

        #endregion

        #region Properties

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICompletionItem GetCompletionItem()
        {
           return completionItem;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point GetStartPoint()
        {
           return startPoint;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point GetEndPoint()
        {
           return endPoint;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InsertItemMode GetInsertMode()
        {
           return insertMode;
        }
        private ICompletionItem completionItem;
        private Point startPoint;
        private Point endPoint;
        private InsertItemMode insertMode;
        #endregion
    }
}
