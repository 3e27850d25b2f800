using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Devart.Diagram;
using Devart.SytaTor.SqlServer.Profiler.Models;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// A node of the plan diagram: one plan element (an operator, a statement, a function) with its image and the comments shown around it (its name, its objects, its cost and the rows on the link to its parent). Written from 037/038's plan diagram callers.
    /// </summary>
    internal class OperationModel : LinkableModelBase
    {
        private const int CommentLineHeight = 13;
        private Dictionary<CommentType, CommentModel> comments;
        private readonly List<CommentModel> allComments = new List<CommentModel>();

        public OperationModel(BaseInfoViewModel baseModel, bool root, bool hasLiveStatistics, bool liveCanceled)
        {
            BaseModel = baseModel ?? throw new ArgumentNullException(nameof(baseModel));
            IsRoot = root;
            HasLiveStatistics = hasLiveStatistics;
            LiveCanceled = liveCanceled;
        }

        public BaseInfoViewModel BaseModel { get; }
        public bool IsRoot { get; }
        public bool HasLiveStatistics { get; }
        public bool LiveCanceled { get; }
        public Image Image { get; set; }

        private RelOperationViewModel Operation => BaseModel as RelOperationViewModel;

        /// <summary>How long the operator was active (live plans), null when the plan says nothing.</summary>
        public TimeSpan? ActiveTime => Operation?.Operation.ActiveTime;

        public double? ExecutionProgress => Operation?.Operation.ExecutionProgress;

        /// <summary>The node's comments, made once: its name, its objects, its cost and, below a parent, the rows on its link.</summary>
        public IEnumerable<CommentModel> GetComments()
        {
            if (comments != null)
                return allComments;
            comments = new Dictionary<CommentType, CommentModel>();
            int offset = 2;
            Add(CommentType.OperationName, new OperationTextCommentModel(this, ShapeAlignStyle.BottomCenter, offset) { Text = Convert.ToString(BaseModel.StatementValue, CultureInfo.CurrentCulture) });
            offset += CommentLineHeight;
            var objects = GetObjects();
            if (objects != null && objects.Length > 0)
            {
                var objectComments = ObjectTypeCommentModel.Build(this, objects[0], offset, CommentLineHeight);
                Add(CommentType.ObjectTypeText, objectComments[0]);
                if (objectComments.Length > 1)
                    Add(CommentType.IndexText, objectComments[1]);
                offset += CommentLineHeight * objectComments.Length;
            }
            if (Operation != null)
                Add(CommentType.Cost, new OperationTextCommentModel(this, ShapeAlignStyle.BottomCenter, offset));
            if (!IsRoot)
                Add(CommentType.Link, new OperationLinkCommentModel(this));
            return allComments;
        }

        public bool TryGetComment(CommentType type, out CommentModel comment)
        {
            GetComments();
            return comments.TryGetValue(type, out comment);
        }

        private void Add(CommentType type, CommentModel comment)
        {
            comments[type] = comment;
            allComments.Add(comment);
        }

        private Models.ObjectType[] GetObjects()
        {
            var item = Operation?.Operation.Item;
            var property = item?.GetType().GetProperty("Object");
            if (property == null)
                return null;
            var value = property.GetValue(item, null);
            return value as Models.ObjectType[] ?? (value == null ? null : new[] { (Models.ObjectType)value });
        }
    }
}
