/*
 * Shows a parsed SQL statement as a tree for inspection. Setting Statement rebuilds the tree by
 * recursing through clauses, links, operators and sub-expressions, and tints each node with a
 * colour assigned to its owning statement. Selecting a node lists its type and public property
 * values, read by reflection, in the right-hand list. The context menu either jumps from a link to
 * the node with the same leading name, or expands nodes whose labels carry the "!!!" marker and
 * colours duplicate FROM items and join groups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;

namespace Provider
{
    /// <summary>
    /// Tree on the left, property list on the right; as a document view it never reports changes
    /// and saves or loads nothing.
    /// </summary>
    internal class SqlStatementControl : UserControl, IDocumentViewControl, IDisposable
    {
        private TreeView tvStatement;
        private System.Windows.Forms.ListBox lbProperties;
        private MenuItem miFind;
        private MenuItem miFindErrors;
        private ContextMenu popupMenu;
        private StatementBase statement;
        private IContainer components;
        /// <summary>
        /// Set only by Find Errors and read by MarkErrors; it stays null until GetJoinGroups first
        /// succeeds.
        /// </summary>
        private JoinGroups joinGroups;
        private readonly IDocumentView documentView;

        /// <summary>
        /// Maps each statement met while building the tree to its background colour; the root gets
        /// White, and each later statement takes the palette slot given by the current count.
        /// </summary>
        private Dictionary<StatementBase, Color> statementColors = new Dictionary<StatementBase, Color>();
        /// <summary>
        /// Palette indexed by order of first appearance and by join group; GetColor wraps indexes
        /// past the end.
        /// </summary>
        private Color[] colors = new Color[6]
        {
        Color.White,
        Color.LightGreen,
        Color.LightCoral,
        Color.Yellow,
        Color.Blue,
        Color.Navy,
        };
        /// <summary>
        /// FROM items whose Reference is a later FROM item of the same list, collected by Find
        /// Errors and painted blue by MarkErrors.
        /// </summary>
        private List<FromListItem> duplicateFromItems = new List<FromListItem>();

        public SqlStatementControl(IDocumentView view)
        {
            documentView = view;
            InitializeComponent();
            miFind.Text = "Find link destination";
            miFindErrors.Text = "Find Errors";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        public StatementBase Statement
        {
            get
            {
                return statement;
            }
            set
            {
                // Colours are reset along with the tree, so palette slots start over for each new
                // statement.
                statementColors.Clear();
                statement = value;
                tvStatement.Nodes.Clear();
                lbProperties.Items.Clear();
                if (statement != null)
                {
                    // Registering the root first as White means the first nested statement gets
                    // slot 1, LightGreen.
                    statementColors.Add(statement, Color.White);
                    AddExpression(tvStatement.Nodes, statement, null);
                    if (tvStatement.Nodes.Count == 1)
                    {
                        // Expands the root and each of its children; grandchildren stay collapsed.
                        ExpandNodes(tvStatement.Nodes[0], 2);
                    }
                }
            }
        }

        /// <summary>
        /// Exceptions become "!!!"-prefixed text, so one bad expression cannot abort the tree
        /// build, and MarkErrors later finds it by that marker.
        /// </summary>
        private string GetExpressionIdentifier(Expression expression)
        {
            try
            {
                if (expression.Reference != null && expression.Statement == null)
                {
                    return "!!!NO STATEMENT!!! " + expression.Reference;
                }

                return expression.GetIdentifier(IdentifierOptions.Brackets | IdentifierOptions.FullQualifier);
            }
            catch (Exception ex)
            {
                return "!!! " + ex.Message;
            }
        }

        private void ExpandNodes(TreeNode node, int depth)
        {
            if (depth <= 0)
            {
                return;
            }

            node.Expand();
            foreach (TreeNode child in node.Nodes)
            {
                ExpandNodes(child, depth - 1);
            }
        }

        /// <summary>
        /// Wraps by modulo: with six colours, index 7 gives 7 % 6 = 1, LightGreen.
        /// </summary>
        private Color GetColor(int index)
        {
            if (index >= colors.Length)
            {
                index %= colors.Length;
            }

            return colors[index];
        }

        /// <summary>
        /// Registers a colour for the select if it has not been seen, then adds its clauses in a
        /// fixed order; null clauses get no node.
        /// </summary>
        private void AddSelectStatement(TreeNodeCollection nodes, SelectStatement select)
        {
            if (!statementColors.ContainsKey(select))
            {
                statementColors.Add(select, GetColor(statementColors.Count));
            }

            AddExpression(nodes, select.SelectList, "Select");
            AddExpression(nodes, select.FromList, "From");
            AddExpression(nodes, select.WhereList, "Where");
            AddExpression(nodes, select.JoinList, "Join on");
            AddExpression(nodes, select.OrderList, "Order by");
            AddExpression(nodes, select.GroupList, "Group by");
            AddExpression(nodes, select.HavingList, "Having");
        }

        private void AddDmlStatement(TreeNodeCollection nodes, DmlStatement dml)
        {
            if (!statementColors.ContainsKey(dml))
            {
                statementColors.Add(dml, GetColor(statementColors.Count));
            }

            AddExpression(nodes, dml.TargetTable, "Target Table");
            AddExpression(nodes, dml.ValuesList, "Values List");
            // Inserts also show their subquery and deletes their WHERE list; other DML statements
            // show only target table and values.
            if (dml is InsertStatement)
            {
                AddExpression(nodes, (dml as InsertStatement).SubQuery, "Subquery");
            }

            if (dml is DeleteStatement)
            {
                AddExpression(nodes, (dml as DeleteStatement).WhereList, "Where");
            }
        }

        /// <summary>
        /// Central recursive builder: adds one node for a non-null expression, tags it with the
        /// expression, colours it by owning statement, then adds children by kind. A null
        /// expression adds nothing.
        /// </summary>
        private void AddExpression(TreeNodeCollection nodes, Expression expression, string text)
        {
            if (expression == null)
            {
                return;
            }

            // Without a caption, the label is a function's name, otherwise the expression's
            // identifier (statements get none); an expression with no owning statement gets the
            // "!!!NO STATEMENT!!!" marker once.
            if (string.IsNullOrEmpty(text))
            {
                if (expression is FunctionOperation)
                {
                    text = (expression as FunctionOperation).Function;
                }

                if (string.IsNullOrEmpty(text) && !(expression is StatementBase))
                {
                    text = GetExpressionIdentifier(expression);
                }

                if (text != null && !text.Contains("!!!NO STATEMENT!!!") && expression.Statement == null)
                {
                    text += "!!!NO STATEMENT!!!";
                }
            }

            TreeNode node;
            // Appends the short runtime type name: text before any '[' is split on dots and the
            // last segment kept, so caption "Select" on type Ns.Parts.ColumnList becomes "Select
            // ( ColumnList )". With no label, the type name stands alone.
            string[] typeNameParts = expression.GetType().ToString().Split('[')[0].Split('.');
            text = string.IsNullOrEmpty(text) ? typeNameParts[typeNameParts.Length - 1] : text + "    ( " + typeNameParts[typeNameParts.Length - 1] + " )";
            node = nodes.Add(text);
            if (expression.Statement != null)
            {
                // Statements first met on nested expressions are registered here, taking the next
                // palette slot.
                if (!statementColors.ContainsKey(expression.Statement))
                {
                    statementColors.Add(expression.Statement, GetColor(statementColors.Count));
                }

                node.BackColor = statementColors[expression.Statement];
            }

            node.Tag = expression;
            // A join item shown directly under a Links node stays a leaf, without its condition,
            // links or join sides.
            if (expression is JoinItem && node.Parent.Text.IndexOf("Links") == 0)
            {
                return;
            }

            // Children come in this order: compound operand, links, operators, then the
            // kind-specific parts below.
            AddCompoundExpression(node.Nodes, expression);
            AddLinks(node.Nodes, expression);
            AddOperators(node.Nodes, expression);
            // Main expressions here are taken to be SelectStatement or DmlStatement; any other
            // type fails the cast to DmlStatement.
            if (expression.ExpressionType == ExpressionType.Main || expression is StatementBase)
            {
                if (expression is SelectStatement)
                {
                    AddSelectStatement(node.Nodes, (SelectStatement)expression);
                }
                else
                {
                    AddDmlStatement(node.Nodes, (DmlStatement)expression);
                }
            }
            else if (expression is JoinItem)
            {
                AddExpression(node.Nodes, (expression as JoinItem).LeftJoinItem, "Left join");
                AddExpression(node.Nodes, (expression as JoinItem).RightJoinItem, "Right join");
            }
            else if (expression is ValuesPairExpression)
            {
                ValuesPairExpression pair = (ValuesPairExpression)expression;
                AddExpression(node.Nodes, pair.Column, "Column");
                AddExpression(node.Nodes, pair.Expression, "Expression");
            }
            else
            {
                // Any other collection is expanded item by item without captions; non-collections
                // end here.
                if (!(expression is System.Collections.ICollection collection))
                {
                    return;
                }

                foreach (Expression item in collection)
                {
                    AddExpression(node.Nodes, item, null);
                }
            }
        }

        /// <summary>
        /// Adds the inner expression of a CompoundExpression, captioned Operand for unary
        /// operations, Condition for join items, and uncaptioned otherwise.
        /// </summary>
        private void AddCompoundExpression(TreeNodeCollection nodes, Expression expression)
        {
            string text = null;
            if (expression is UnaryOperation)
            {
                text = "Operand";
            }
            else if (expression is JoinItem)
            {
                text = "Condition";
            }

            if (expression is CompoundExpression)
            {
                AddExpression(nodes, (expression as CompoundExpression).Expression, text);
            }
        }

        /// <summary>
        /// Adds a "Links" child for the three expression kinds that carry links; AddExpression,
        /// FindNode and the Popup handler recognise link nodes by that leading word.
        /// </summary>
        private void AddLinks(TreeNodeCollection nodes, Expression expression)
        {
            if (expression is SelectListItem)
            {
                AddExpression(nodes, (expression as SelectListItem).Links, "Links");
            }
            else if (expression is FromListItem)
            {
                AddExpression(nodes, (expression as FromListItem).Links, "Links");
            }
            else
            {
                if (!(expression is TableExpression))
                {
                    return;
                }

                AddExpression(nodes, (expression as TableExpression).Links, "Links");
            }
        }

        private void AddOperators(TreeNodeCollection nodes, Expression expression)
        {
            if (!(expression is MultiOperation))
            {
                return;
            }

            // Labels the node with the fourth dotted segment of the operator collection's type
            // name, so that type's full name must have at least four segments.
            TreeNode node = nodes.Add("Operators (" + (expression as MultiOperation).Operators.GetType().ToString().Split('[')[0].Split('.')[3] + " )");
            // The indexer assumes the expression's statement already has a colour; AddExpression
            // registers it before this call, and a null Statement keeps the default colour.
            if (expression.Statement != null)
            {
                node.BackColor = statementColors[expression.Statement];
            }
            node.Tag = (expression as MultiOperation).Operators;
            // Each operator becomes a child node tagged with its own string, so selecting it lists
            // that string's properties.
            foreach (string op in (expression as MultiOperation).Operators)
            {
                node.Nodes.Add(op).Tag = op;
            }
        }

        /// <summary>
        /// The tree is anchored left, top and bottom, and the list stretches with the control. The
        /// context menu is attached to the tree, and the menu, selection and mouse-down handlers
        /// are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            tvStatement = new TreeView();
            lbProperties = new System.Windows.Forms.ListBox();
            miFind = new MenuItem();
            miFindErrors = new MenuItem();
            popupMenu = new ContextMenu();
            SuspendLayout();
            tvStatement.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
            tvStatement.Location = new Point(3, 3);
            tvStatement.Name = "tvStatement";
            tvStatement.Size = new Size(350, 494);
            tvStatement.TabIndex = 0;
            tvStatement.HideSelection = false;
            tvStatement.ContextMenu = popupMenu;
            tvStatement.AfterSelect += tvStatement_AfterSelect;
            tvStatement.MouseDown += tvStatement_MouseDown;
            lbProperties.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            lbProperties.FormattingEnabled = true;
            lbProperties.IntegralHeight = false;
            lbProperties.Location = new Point(364, 3);
            lbProperties.Name = "lbProperties";
            lbProperties.SelectionMode = SelectionMode.None;
            lbProperties.Size = new Size(136, 494);
            lbProperties.TabIndex = 1;
            lbProperties.HorizontalScrollbar = true;
            miFind.Name = "miFind";
            miFind.Click += miFind_Click;
            miFindErrors.Name = "miFindErrors";
            miFindErrors.Click += miFindErrors_Click;
            popupMenu.Name = "popupMenu";
            popupMenu.MenuItems.Add(miFind);
            popupMenu.MenuItems.Add(miFindErrors);
            popupMenu.Popup += popupMenu_Popup;
            Controls.Add(lbProperties);
            Controls.Add(tvStatement);
            Name = "SqlStatementControl";
            Size = new Size(506, 504);
            ResumeLayout(false);
        }

        private void popupMenu_Popup(object sender, EventArgs e)
        {
            // Find is enabled only for a node directly under a Links node; with no selection or a
            // root node selected, the previous Enabled state stays.
            if (tvStatement.SelectedNode != null && tvStatement.SelectedNode.Parent != null)
            {
                miFind.Enabled = tvStatement.SelectedNode.Parent.Text.IndexOf("Links") == 0;
            }
        }

        /// <summary>
        /// Right-click selects the node under the pointer, so the context menu's actions apply to
        /// the clicked node.
        /// </summary>
        private void tvStatement_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Right)
            {
                return;
            }

            TreeNode node = tvStatement.GetNodeAt(e.Location);
            if (node != null)
            {
                tvStatement.SelectedNode = node;
            }
        }

        private void miFindErrors_Click(object sender, EventArgs e)
        {
            // Works on the SELECT itself or on an INSERT's subquery; for any other statement only
            // existing markers are expanded.
            SelectStatement select = statement as SelectStatement;
            if (select == null && statement is InsertStatement)
            {
                select = (statement as InsertStatement).SubQuery;
            }

            if (select != null)
            {
                // Compares each FROM item with every later one: in [a, b, c], with a.Reference
                // equal to c, a is added while b and c are not.
                duplicateFromItems.Clear();
                for (int index = 0; index < select.FromList.Count; index++)
                {
                    FromListItem item = select.FromList[index];
                    for (int other = index + 1; other < select.FromList.Count; other++)
                    {
                        if (item.Reference == select.FromList[other])
                        {
                            duplicateFromItems.Add(item);
                        }
                    }
                }

                try
                {
                    // A failure leaves joinGroups as it was, so join colouring uses the last
                    // successful result or is skipped.
                    joinGroups = select.GetJoinGroups();
                }
                catch (Exception)
                {
                }
            }

            MarkErrors(null, tvStatement.Nodes);
        }

        private void miFind_Click(object sender, EventArgs e)
        {
            if (tvStatement.SelectedNode == null)
            {
                return;
            }

            // Selects the first node anywhere in the tree whose label starts with the same word as
            // the selection; if none matches, the selection is cleared.
            tvStatement.SelectedNode = FindNode(tvStatement.Nodes, tvStatement.SelectedNode.Text.Split(' ')[0]);
        }

        /// <summary>
        /// Depth-first search in tree order, matching on the label's first space-separated word.
        /// Nodes below Links are not searched, so a link resolves to its target rather than to
        /// another link.
        /// </summary>
        private TreeNode FindNode(TreeNodeCollection nodes, string name)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Text.Split(' ')[0] == name)
                {
                    return node;
                }

                if (node.Text.IndexOf("Links") == 0)
                {
                    continue;
                }

                TreeNode found = FindNode(node.Nodes, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns whether the subtree holds any "!!!" node, expanding those nodes and their
        /// parents on the way up. Other nodes are painted blue as duplicate FROM items or coloured
        /// by join group.
        /// </summary>
        private bool MarkErrors(TreeNode parent, TreeNodeCollection nodes)
        {
            bool found = false;
            foreach (TreeNode node in nodes)
            {
                if (node.Text.IndexOf("!!!") > -1)
                {
                    node.Expand();
                    found = true;
                }
                else
                {
                    FromListItem fromItem = node.Tag as FromListItem;
                    if (fromItem != null)
                    {
                        if (duplicateFromItems.Contains(fromItem))
                        {
                            node.BackColor = Color.Blue;
                        }
                    }
                    else if (joinGroups != null)
                    {
                        JoinItem joinItem = node.Tag as JoinItem;
                        if (joinItem != null)
                        {
                            // A join item takes the colour of its group index through GetColor, so
                            // group 0 is White and group 7 wraps to LightGreen.
                            for (int groupIndex = 0; groupIndex < joinGroups.Count; groupIndex++)
                            {
                                for (int itemIndex = 0; itemIndex < joinGroups[groupIndex].Count; itemIndex++)
                                {
                                    if (joinGroups[groupIndex][itemIndex] == joinItem)
                                    {
                                        node.BackColor = GetColor(groupIndex);
                                    }
                                }
                            }
                        }
                    }
                }

                // The recursion is the left operand, so it runs for every node even after a match;
                // once found is set, each later sibling also expands the parent.
                found = MarkErrors(node, node.Nodes) | found;
                if (found && parent != null)
                {
                    parent.Expand();
                }
            }

            return found;
        }

        private void tvStatement_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null)
            {
                return;
            }

            lbProperties.Items.Clear();
            object tag = e.Node.Tag;
            // Lists the runtime type, then every public property except ConnectionSupport. Indexed
            // or write-only properties show as empty, and a getter that throws shows "!!!" with
            // the message.
            lbProperties.Items.Add("Class Type = " + tag.GetType());
            lbProperties.Items.Add(" ");
            foreach (PropertyInfo property in tag.GetType().GetProperties())
            {
                if (property.Name == "ConnectionSupport")
                {
                    continue;
                }

                object value = null;
                try
                {
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        value = property.GetValue(tag, null);
                    }
                }
                catch (TargetInvocationException ex)
                {
                    value = "!!! " + ex.Message;
                }

                lbProperties.Items.Add(property.Name + " = " + (value != null ? value.ToString() : null));
            }

            // The hash code helps tell apart instances that print the same.
            lbProperties.Items.Add("Hash: " + tag.GetHashCode());
        }
        #region IDocumentViewControl 

        public IDocumentView DocumentView => documentView;

        /// <summary>
        /// The view holds nothing to save, in line with the empty LoadFromXml and SaveToXml below.
        /// </summary>
        public bool HasDataToSerialize => false;

        /// <summary>
        /// Always reads false; any assignment still raises ModifiedChanged.
        /// </summary>
        public bool Modified
        {
            get
            {
                return false;
            }
            set
            {
                OnModifiedChanged();
            }
        }

        public event EventHandler ModifiedChanged;

        public void LoadFromXml(XmlReader reader)
        {
        }

        public void SaveToXml(XmlWriter writer, bool e = false)
        {
        }

        #endregion

        private void OnModifiedChanged()
        {
            ModifiedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Has no members; everything it supplies is carried by the ShortcutContext attribute values.
    /// </summary>
    [ShortcutContext(Id = "Profiler", Name = "ContextProfiler", Resource = typeof(CommonServicesSR), Feature = "QueryProfilerModule")]
    internal class ProfilerShortcutContext : IShortcutContextComponent
    {
    }
}
