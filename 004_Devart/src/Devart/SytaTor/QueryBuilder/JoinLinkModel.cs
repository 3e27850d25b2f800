/*
 * Link model for a join between two table shapes in the query builder diagram. Each end is
 * attached either to the table itself or to a model two levels below it. The link stores only the
 * join type and three meta strings. The join item and its condition are looked up on demand
 * through a DiagramAdapter, which the Parent setter fetches from the QueryBuilderControl service
 * each time the link is re-parented. The lookups return null while the query builder is updating
 * or when no adapter has been set.
 */
using System.Windows.Forms;
using Devart.Diagram;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using System.Xml.Serialization;

namespace Devart.SytaTor.QueryBuilder
{
    public class JoinLinkModel : LinkModel
    {
        private JoinType joiiType;
        private DiagramAdapter dmlDiag;

        /// <summary>
        /// Both public short constructors pass null ports to the full constructor. Only the
        /// internal one sets the adapter up front.
        /// </summary>
        public JoinLinkModel() : this(null, null, null, null) { }

        public JoinLinkModel(ILinkableModel outModel, ILinkableModel inModel) : this(outModel, null, inModel, null) { }

        internal JoinLinkModel(ILinkableModel outModel, ILinkableModel inModel, DiagramAdapter diagramAdapter) : this(outModel, null, inModel, null)
        {
            dmlDiag = diagramAdapter;
        }

        public JoinLinkModel(ILinkableModel outModel, Port outPort, ILinkableModel inModel, Port inPort)
        : base(outModel, outPort, inModel, inPort) { }

        /// <summary>
        /// Derived from the current statement rather than stored, so XML serialization skips it.
        /// </summary>
        [XmlIgnore]
        public Expression Condition
        {
            get
            {
                if (dmlDiag != null && !dmlDiag.QueryBuilder.IsUpdating())
                {
                    return dmlDiag.FindConditionForLink(this);
                }
                return null;
            }
        }

        [XmlIgnore]
        public JoinItem Join
        {
            get
            {
                if (dmlDiag != null && !dmlDiag.QueryBuilder.IsUpdating())
                {
                    return dmlDiag.FindJoinForLink(this);
                }
                return null;
            }
        }

        [System.ComponentModel.ParenthesizePropertyName(true)]
        [System.ComponentModel.Browsable(true)]
        public string Name
        {
            get
            {
                // With table identifiers t1 and t2 this gives Join_t1_To_t2. Until both ends
                // resolve to a table, the name is just Join.
                if (OutTable != null && RightTable != null)
                {
                    return string.Format("Join_{0}_To_{1}", OutTable.Identifier, RightTable.Identifier);
                }
                return "Join";
            }
        }

        [System.ComponentModel.Browsable(true)]
        public string JoinConditionAndType
        {
            get
            {
                // The text starts with the generated join keyword. It gets ": " plus the generated
                // condition only when the statement reports a join condition other than None for
                // this join type and a condition is found.
                var sqlControl = ModelService.GetService(typeof(QueryBuilderControl)) as QueryBuilderControl;
                var joinType = SqlGenerator.GenerateJoinType(JoinType);
                var joinCondition = sqlControl.CurrentStatement.Analyzer.StatementSupport.GetJoinCondition(JoinType);
                if (joinCondition != JoinCondition.None && Condition != null)
                    joinType += string.Format(": {0}", sqlControl.SqlGenerator.Generate(Condition, false));
                return joinType;
            }
        }

        public string MetaCondition
        {
            get;
            set;
        }

        public string MetaRight
        {
            get;
            set;
        }

        public string MetaLeft
        {
            get;
            set;
        }

        internal SelectTableModel OutTable
        {
            get
            {
                // Accepts a link to the table itself or to a model whose parent's parent is a
                // table. Any other end gives null, and Name then falls back to Join.
                if (OutModel is SelectTableModel)
                    return OutModel as SelectTableModel;
                else if (OutModel.Parent != null && OutModel.Parent.Parent is SelectTableModel)
                    return OutModel.Parent.Parent as SelectTableModel;
                else
                    return null;
            }
        }

        public SelectTableModel RightTable
        {
            get
            {
                if (InModel is SelectTableModel)
                    return (InModel as SelectTableModel);
                else if (InModel.Parent != null && InModel.Parent.Parent is SelectTableModel)
                    return InModel.Parent.Parent as SelectTableModel;
                else
                    return null;
            }
        }

        [System.ComponentModel.DefaultValue(default(JoinType))]
        public JoinType JoinType
        {
            get => joiiType;
            set
            {
                BeginUpdate(new ModelChange("JoinType", joiiType, value));
                joiiType = value;
                EndUpdate();
            }
        }

        public override bool AllowIndepenedent => false;

        public override IModel Parent
        {
            set
            {
                base.Parent = value;
                // Reads the diagram adapter again from the QueryBuilderControl service on every
                // re-parent, which replaces any adapter passed to the constructor.
                dmlDiag = (ModelService.GetService(typeof(QueryBuilderControl)) as QueryBuilderControl).View;
            }
        }
    }
}
