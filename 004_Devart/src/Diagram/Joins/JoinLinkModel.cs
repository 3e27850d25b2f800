/*
 * Describes a join between two tables on the query diagram as a link model. It holds the join type
 * plus free-text condition, comment and description strings. It asks the owning select model for
 * the matching parsed expression and join item. The select model comes either from the
 * three-argument constructor or, when the link is attached, from the query builder control found
 * through the model service. Its endpoints are resolved to their tables, either directly or two
 * tree levels up.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

using Devart.Diagram;
using Devart.SytaTor.QueryBuilder;

using SytaTorLanguageService = Devart.SytaTor.LanguageService;
using SytaTorLsStatementExpressions = Devart.SytaTor.LanguageService.StatementExpressions;

using RDY852PmEI4VTRhucZa;

namespace Diagram.Joins
{
    /// <summary>
    /// A link whose two ends are linkable models belonging to select tables; the parsed SQL behind
    /// it is looked up on demand and never stored here.
    /// </summary>
    internal class JoinLinkModel : LinkModel
    {
        private SytaTorLsStatementExpressions.JoinType joinType;
        /// <summary>
        /// Stays null until set by the three-argument constructor or the Parent setter; while null,
        /// Expression and Join return null.
        /// </summary>
        private SelectModel selectModel;

        #region Fields

        private string condition;
        private string comment;
        private string description;
        #endregion

        /// <summary>
        /// Creates a link with neither end attached.
        /// </summary>
        public JoinLinkModel()
            : this(null, null)
        {
        }

        public JoinLinkModel(ILinkableModel inModel, ILinkableModel outModel)
            : this(inModel, null, outModel, null ) 
        {
        }
        
        /// <summary>
        /// Supplies the select model at construction, so Expression and Join can answer before the
        /// link is given a parent.
        /// </summary>
        internal JoinLinkModel(ILinkableModel inModel, ILinkableModel outModel, SelectModel sm)
            : this(inModel, null, outModel, null) 
        { 
            selectModel = sm; 
        }
        
        public JoinLinkModel(ILinkableModel inModel, Port inPort, ILinkableModel outModel, Port outPort)
            : base(inModel, inPort, outModel, outPort)
        {
        }

        [XmlIgnore]
        public SytaTorLsStatementExpressions.Expression Expression
        {
            // Returns null, without querying, when no select model is known or its query builder
            // is being destroyed; otherwise the select model finds the join condition that belongs
            // to this link.
            get
            {
                if (this.selectModel != null && !this.selectModel.QueryBuilder.IsDestroying)
                {
                    return this.selectModel.GetJoinCondition(this);
                }

                return null;
            }
        }

        [XmlIgnore]
        public SytaTorLsStatementExpressions.JoinItem Join
        {
            // Follows the same null rules as Expression, but asks the select model for the whole
            // join item instead of only its condition.
            get
            {
                if (this.selectModel != null && !this.selectModel.QueryBuilder.IsDestroying)
                {
                    return this.selectModel.GetJoinItem(this);
                }

                return null;
            }
        }
        
        [
            Browsable(true),
            ParenthesizePropertyName(true)
        ]
        public string Name
        {
            // The outgoing table is named first: an out table with Identifier "a" and an in table
            // "b" give "Join_a_To_b"; if either table cannot be resolved the name is just "Join".
            get
            {
                if (this.GetOutTable() == null || this.GetInTable() == null)
                {
                    return "Join";
                }

                return string.Format("Join_{0}_To_{1}", this.GetOutTable().Identifier, this.GetInTable().Identifier);
            }
        }

        [Browsable(true)]
        public string JoinTypeWithExpression
        {
            // Starts from the generator's text for JoinType, then appends ": " and the SQL of
            // Expression, unless the current statement accepts an identifier list or boolean
            // expression for this join type, or there is no expression. For type text T and
            // expression text E the result is "T: E".
            get
            {
                QueryBuilderControl queryBuilderControl = this.ModelService.GetService(typeof(QueryBuilderControl)) as QueryBuilderControl;

                string joinType = SytaTorLanguageService.SqlGenerator.GenerateJoinType(this.JoinType);

                bool isKeyFromCondition =
                    queryBuilderControl.CurrentStatement.Analyzer.StatementSupport.GetJoinCondition(this.JoinType) ==
                    SytaTorLsStatementExpressions.JoinCondition.IdentifierListOrBoolExpression;

                if (!isKeyFromCondition && this.Expression != null)
                {
                    joinType += string.Format(": {0}", queryBuilderControl.SqlGenerator.Generate(this.Expression, false));
                }

                return joinType;
            }
        }


        #region Properties (1) 
        [DefaultValue(SytaTorLsStatementExpressions.JoinType.Inner)]
        public SytaTorLsStatementExpressions.JoinType JoinType
        {
            get { return this.joinType; }
            set
            {
                // The change record is built before the field is assigned, so it carries the
                // previous type as the old value alongside the new one.
                this.BeginUpdate(new ModelChange("JoinType", this.joinType, value));
                this.joinType = value;
                this.EndUpdate();
            }
        }
        #endregion 

        #region Properties (2) 
        public override bool AllowIndepenedent
        {
            get { return false; }
        }

        #region Public Properties

        /// <summary>
        /// Plain stored string; setting it does not alter Expression or the generated SQL.
        /// </summary>
        public string Condition
        {
            get
            {
                return this.condition;
            }

            set
            {
                this.condition = value;
            }
        }

        public string Comment
        {
            get
            {
                return this.comment;
            }

            set
            {
                this.comment = value;
            }
        }


        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                this.description = value;
            }
        }

        internal SelectTableModel GetOutTable()
        {
            // An endpoint that is itself a select table is returned as is.
            if (this.OutModel is SelectTableModel)
            {
                return this.OutModel as SelectTableModel;
            }

            // Otherwise the endpoint is treated as a tree item nested two levels below its table,
            // and the grandparent is returned, or null if that grandparent is not a select table.
            return ((ITreeItem<IModel>)((ITreeItem<IModel>)this.OutModel).Parent).Parent as SelectTableModel;
        }

        public SelectTableModel GetInTable()
        {
            if (this.InModel is SelectTableModel)
            {
                return this.InModel as SelectTableModel;
            }

            return ((ITreeItem<IModel>)((ITreeItem<IModel>)this.InModel).Parent).Parent as SelectTableModel;
        }

        #endregion
        
        public override IModel Parent
        {
            // Only the setter is overridden. After the base class stores the parent, the select
            // model is looked up again from the query builder control, replacing any model passed
            // to the constructor.
            set
            {
                base.Parent = value;
                this.selectModel = (this.ModelService.GetService(typeof(QueryBuilderControl)) as QueryBuilderControl).GetSelectModel();
            }
        }
        #endregion 
    }
}
