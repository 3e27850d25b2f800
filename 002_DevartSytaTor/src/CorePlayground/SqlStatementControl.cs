/*
 * Shows a parsed SQL statement as a tree for inspection. Setting Statement clears the view and
 * builds the tree through AddToNodes. AddToNodes recurses through compound sub-expressions, links,
 * operators, statement clauses, join sides, value pairs and collections, and tags each node with
 * its expression. Each statement gets a background color from a palette, kept in the colors
 * dictionary, so nodes from nested statements are tinted apart. Selecting a node lists the tagged
 * object's properties through reflection. The context menu jumps to a link's destination or marks
 * suspect from-list items, join groups and nodes whose text carries a "!!!" flag.
 */
using Devart.SytaTor.LanguageService.StatementExpressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Devart.Shell;
using System.Reflection;
using System.Xml;
using System.Collections;

namespace CorePlayground
{
	internal class SqlStatementControl : UserControl, IDocumentViewControl, IDisposable
	{
		public SqlStatementControl()
		{
			InitializeComponent();

			// Menu captions are set here because the designer code leaves Text empty.
			miFind.Text = "Find link destination";
			miFindErrors.Text = "Find Errors";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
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
				// Clearing colors first restarts palette assignment for each new statement.
				colors.Clear();
				statement = value;

				tvStatement.Nodes.Clear();
				lbProperties.Items.Clear();

				if (statement != null)
				{
					// The root takes White, so colors.Count becomes 1 and the first nested
					// statement gets palette index 1 (LightGreen).
					colors.Add(statement, Color.White);

					AddToNodes(tvStatement.Nodes, statement, null);

					// A levelCount of 2 expands the root and its direct children, leaving
					// grandchildren visible but collapsed.
					if (tvStatement.Nodes.Count == 1)
						ExpandNode(tvStatement.Nodes[0], 2);
				}
			}
		}

		/// <summary>
		/// The "!!!" prefixes let failures show inside the tree instead of aborting the build, and
		/// FindAndExpand_NotExact searches for them.
		/// </summary>
		private string ExpressionToString(Expression e)
		{
			try
			{
				if (e.Reference != null && e.Statement == null)
					return "!!!NO STATEMENT!!! " + e.Reference.ToString();

				return e.GetIdentifier(IdentifierOptions.WithoutAlias | IdentifierOptions.TableNameIfExists);
			}
			catch (Exception ex)
			{
				return "!!! " + ex.Message;
			}
		}

		/// <summary>
		/// With levelCount 2, the node is expanded, then each child with 1, and recursion stops at
		/// 0.
		/// </summary>
		private void ExpandNode(TreeNode node, int levelCount)
		{
			if (levelCount <= 0)
				return;

			node.Expand();

			foreach (TreeNode subNode in node.Nodes)
				ExpandNode(subNode, levelCount - 1);
		}

		/// <summary>
		/// Indexes past the six-colour palette wrap around; for example, index 7 becomes 1
		/// (LightGreen).
		/// </summary>
		private Color GetPaletteColor(int index)
		{
			if (index >= colorPalette.Length)
				index %= colorPalette.Length;

			return colorPalette[index];
		}

		/// <summary>
		/// Adds one labelled child per clause; null clauses are dropped by AddToNodes.
		/// </summary>
		private void AddSelectNodes(TreeNodeCollection nodes, SelectStatement st)
		{
			if (!colors.ContainsKey(st))
				colors.Add(st, GetPaletteColor(colors.Count));

			AddToNodes(nodes, st.SelectList, "Select");
			AddToNodes(nodes, st.FromList, "From");
			AddToNodes(nodes, st.WhereList, "Where");
			AddToNodes(nodes, st.JoinList, "Join on");
			AddToNodes(nodes, st.OrderList, "Order by");
			AddToNodes(nodes, st.GroupList, "Group by");
			AddToNodes(nodes, st.HavingList, "Having");
		}

		/// <summary>
		/// Target table and values are common to all DML; inserts add their subquery and deletes
		/// their where list.
		/// </summary>
		private void AddDmlNodes(TreeNodeCollection nodes, DmlStatement st)
		{
			if (!colors.ContainsKey(st))
				colors.Add(st, GetPaletteColor(colors.Count));

			AddToNodes(nodes, st.TargetTable, "Target Table");
			AddToNodes(nodes, st.ValuesList, "Values List");

			InsertStatement insertStmt = st as InsertStatement;
			if (insertStmt != null)
				AddToNodes(nodes, insertStmt.SubQuery, "Subquery");

			DeleteStatement deleteStmt = st as DeleteStatement;
			if (deleteStmt != null)
			{
				AddToNodes(nodes, deleteStmt.WhereList, "Where");
			}
		}

		/// <summary>
		/// Chooses the label in this order: the explicit s, then the function name for a function
		/// operation, then identifier text for a non-statement. An expression without an owning
		/// Statement is flagged. The short type name is then added in parentheses.
		/// </summary>
		private void AddToNodes(TreeNodeCollection nodes, Expression expression, string s)
		{
			if (expression == null)
				return;

			if (string.IsNullOrEmpty(s))
			{
				if (expression is FunctionOperation)
					s = (expression as FunctionOperation).Function;

				if (string.IsNullOrEmpty(s) && !(expression is StatementBase))
					s = ExpressionToString(expression);

				if (s != null && !s.Contains("!!!NO STATEMENT!!!") && expression.Statement == null)
					s += "!!!NO STATEMENT!!!";
			}

			TreeNode node;

			// Generic arguments after '[' and the namespace are dropped; for example,
			// "Ns.Sub.Foo`1[Ns.Bar]" gives "Foo`1".
			string[] typeName = expression.GetType().ToString().Split('[')[0].Split('.');
			if (string.IsNullOrEmpty(s))
				s = typeName[typeName.Length - 1];
			else
				s = s + "    ( " + typeName[typeName.Length - 1] + " )";

			node = nodes.Add(s);

			// The first time a statement is seen, it takes the next palette color, chosen by the
			// dictionary's current count.
			if (expression.Statement != null)
			{
				if (!colors.ContainsKey(expression.Statement))
					colors.Add(expression.Statement, GetPaletteColor(colors.Count));

				node.BackColor = colors[expression.Statement];
			}
			// The tag feeds the property list, Find Errors matching and the Links test.
			node.Tag = expression;

			// Join items listed directly under a "Links" node stay leaves, with no condition,
			// links, operators or sides added.
			if (expression is JoinItem && node.Parent.Text.IndexOf("Links") == 0)
				return;

			AddNodeSubExpressions(node.Nodes, expression);
			ProcessLinks(node.Nodes, expression);
			ProccessOperators(node.Nodes, expression);

			// Statements stop after their clause nodes, so the join, value pair and collection
			// branches below never apply to them.
			if (expression.ExpressionType == Devart.SytaTor.ExpressionType.Statement || expression is StatementBase)
			{
				if (expression is SelectStatement)
					AddSelectNodes(node.Nodes, (SelectStatement)expression);
				else
					AddDmlNodes(node.Nodes, (DmlStatement)expression);

				return;
			}

			if (expression is JoinItem)
			{
				AddToNodes(node.Nodes, (expression as JoinItem).LeftJoinItem, "Left join");
				AddToNodes(node.Nodes, (expression as JoinItem).RightJoinItem, "Right join");
				return;
			}

			if (expression is ValuesPairExpression)
			{
				ValuesPairExpression vpe = (ValuesPairExpression)expression;
				AddToNodes(node.Nodes, vpe.Column, "Column");
				AddToNodes(node.Nodes, ((CompoundExpression)vpe).Expression, "Expression");
				return;
			}

			// Any other collection contributes one child per element, each labelled by the default
			// rules above.
			ICollection collection = expression as ICollection;
			if (collection != null)
			{
				foreach (Expression expr in collection)
					AddToNodes(node.Nodes, expr, null);
			}
		}

		/// <summary>
		/// Compound expressions add their inner expression, labelled "Operand" for unary operations
		/// and "Condition" for join items; other compound expressions use the default label.
		/// </summary>
		private void AddNodeSubExpressions(TreeNodeCollection nodes, Expression expression)
		{
			string s = null;

			if (expression is UnaryOperation)
				s = "Operand";
			else if (expression is JoinItem)
				s = "Condition";

			if (expression is CompoundExpression)
				AddToNodes(nodes, (expression as CompoundExpression).Expression, s);
		}

		/// <summary>
		/// The "Links" label is the marker tested by FindLinkedNode, PopupMenu_Popup and the
		/// JoinItem check in AddToNodes.
		/// </summary>
		private void ProcessLinks(TreeNodeCollection nodes, Expression expression)
		{
			if (expression is SelectListItem)
				AddToNodes(nodes, (expression as SelectListItem).Links, "Links");
			else if (expression is FromListItem)
				AddToNodes(nodes, (expression as FromListItem).Links, "Links");
			else if (expression is TableExpression)
				AddToNodes(nodes, (expression as TableExpression).Links, "Links");
		}

		/// <summary>
		/// colors already holds this expression's statement, because AddToNodes registers it before
		/// calling here.
		/// </summary>
		private void ProccessOperators(TreeNodeCollection nodes, Expression expression)
		{
			if (expression is MultiOperation)
			{
				TreeNode node = nodes.Add("Operators (" + (expression as MultiOperation).Operators.GetType().ToString().Split('[')[0].Split('.')[3] + " )");
				if (expression.Statement != null)
					node.BackColor = colors[expression.Statement];
				node.Tag = (expression as MultiOperation).Operators;

				foreach (string op in (expression as MultiOperation).Operators)
					node.Nodes.Add(op).Tag = op;
			}
		}

		#region Non-user code
		private void InitializeComponent()
		{
			this.tvStatement = new TreeView();
			this.lbProperties = new ListBox();
			this.miFind = new MenuItem();
			this.miFindErrors = new MenuItem();
			this.popupMenu = new ContextMenu();
			this.SuspendLayout();
			// 
			// tvStatement
			// 
			this.tvStatement.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
				| AnchorStyles.Left;
			this.tvStatement.Location = new Point(3, 3);
			this.tvStatement.Name = "tvStatement";
			this.tvStatement.Size = new Size(350, 494);
			this.tvStatement.TabIndex = 0;
			this.tvStatement.HideSelection = false;
			this.tvStatement.ContextMenu = this.popupMenu;
			this.tvStatement.AfterSelect += new TreeViewEventHandler(this.tvStatement_AfterSelect);
			this.tvStatement.MouseDown += new MouseEventHandler(this.tvStatement_MouseDown);
			// 
			// lbProperties
			// 
			this.lbProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
				| AnchorStyles.Left
				| AnchorStyles.Right;
			this.lbProperties.FormattingEnabled = true;
			this.lbProperties.IntegralHeight = false;
			this.lbProperties.Location = new Point(364, 3);
			this.lbProperties.Name = "lbProperties";
			this.lbProperties.SelectionMode = SelectionMode.None;
			this.lbProperties.Size = new Size(136, 494);
			this.lbProperties.TabIndex = 1;
			this.lbProperties.HorizontalScrollbar = true;
			// 
			// miFind
			// 
			this.miFind.Name = "miFind";
			this.miFind.Click += new EventHandler(this.miFind_Click);
			// 
			// miFindErrors
			// 
			this.miFindErrors.Name = "miFindErrors";
			this.miFindErrors.Click += new EventHandler(this.miFindErrors_Click);
			// 
			// popupMenu
			// 
			this.popupMenu.Name = "popupMenu";
			this.popupMenu.MenuItems.Add(this.miFind);
			this.popupMenu.MenuItems.Add(this.miFindErrors);
			this.popupMenu.Popup += new EventHandler(this.PopupMenu_Popup);
			// 
			// SqlStatementControl
			// 
			this.Controls.Add(this.lbProperties);
			this.Controls.Add(this.tvStatement);
			this.Name = "SqlStatementControl";
			this.Size = new Size(506, 504);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Find is enabled only for a child of a "Links" node; a selected root node leaves Enabled
		/// as it was.
		/// </summary>
		private void PopupMenu_Popup(object sender, EventArgs e)
		{
			if (tvStatement.SelectedNode != null && tvStatement.SelectedNode.Parent != null)
				miFind.Enabled = tvStatement.SelectedNode.Parent.Text.IndexOf("Links") == 0;
			else if (tvStatement.SelectedNode == null)
				miFind.Enabled = false;
		}

		/// <summary>
		/// Right-click moves the selection so the context menu acts on the clicked node, and
		/// AfterSelect refreshes the property list.
		/// </summary>
		private void tvStatement_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				TreeNode node = tvStatement.GetNodeAt(e.Location);
				if (node != null)
					tvStatement.SelectedNode = node;
			}
		}

		/// <summary>
		/// Works on a select statement or an insert's subquery. With neither, the earlier problems
		/// and joinGroups stay in use for the marking pass.
		/// </summary>
		private void miFindErrors_Click(object sender, EventArgs e)
		{
			SelectStatement sel = statement as SelectStatement;
			if (sel == null && statement is InsertStatement)
				sel = ((InsertStatement)statement).SubQuery;

			if (sel != null)
			{
				problems.Clear();

				for (int i = 0; i < sel.FromList.Count; i++)
				{
					FromListItem f1 = sel.FromList[i];

					// A from-list item is a problem when its Reference is a later item in the same
					// list; for example, with items A, B and C, A is added if A.Reference is B or
					// C.
					for (int j = i + 1; j < sel.FromList.Count; j++)
						if (f1.Reference == sel.FromList[j])
							problems.Add(f1);
				}

				try
				{
					// If this throws, joinGroups keeps its previous value, which may be null.
					joinGroups = sel.GetJoinGroups();
				}
				catch (Exception)
				{
				}
			}
			FindAndExpand_NotExact(null, tvStatement.Nodes);
		}

		private void miFind_Click(object sender, EventArgs e)
		{
			// Matches on the first space-separated word of the label, which comes before the type
			// suffix. When no node matches, the result is null and the selection is cleared.
			tvStatement.SelectedNode = FindLinkedNode(tvStatement.Nodes, tvStatement.SelectedNode.Text.Split(' ')[0]);
		}

		/// <summary>
		/// Depth-first search that does not descend into "Links" nodes, so link entries themselves
		/// are never matched; the Links node itself is still compared.
		/// </summary>
		private TreeNode FindLinkedNode(TreeNodeCollection nodes, string s)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Text.Split(' ')[0] == s)
					return node;

				if (node.Text.IndexOf("Links") != 0)
				{
					TreeNode res = FindLinkedNode(node.Nodes, s);

					if (res != null)
						return res;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns true when this subtree holds a "!!!" node, so each ancestor expands and flagged
		/// nodes become visible.
		/// </summary>
		private bool FindAndExpand_NotExact(TreeNode topNode, TreeNodeCollection nodes)
		{
			bool foundExact = false;

			// text found?
			foreach (TreeNode node in nodes)
			{
				if (node.Text.IndexOf("!!!") > -1)
				{
					node.Expand();
					foundExact = true;
				}
				else
				{
					FromListItem fli = node.Tag as FromListItem;
					if (fli != null)
					{
						if (problems.Contains(fli))
							node.BackColor = Color.Blue;
					}
					else if (joinGroups != null)
					{
						JoinItem ji = node.Tag as JoinItem;

						if (ji != null)
						{
							for (int i = 0; i < joinGroups.Count; i++)
							{
								for (int j = 0; j < joinGroups[i].Count; j++)
								{
									if (joinGroups[i][j] == ji)
										node.BackColor = GetPaletteColor(i);
								}
							}
						}
					}
				}

				// The recursion is written before || so every subtree is visited, even after a
				// match.
				foundExact = FindAndExpand_NotExact(node, node.Nodes) || foundExact;

				// Once foundExact is set, it stays true for later siblings, and topNode is
				// expanded again on each of them.
				if (foundExact && topNode != null)
					topNode.Expand();
			}

			return foundExact;
		}

		private void tvStatement_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (e.Node == null)
				return;

			lbProperties.Items.Clear();
			object tag = e.Node.Tag;
			// Tag is set on every node, so it is the object behind the selection.
			lbProperties.Items.Add("Class Type = " + tag.GetType().ToString());
			lbProperties.Items.Add(" ");

			foreach (PropertyInfo info in tag.GetType().GetProperties())
			{
				// Item and Chars are the usual indexer names, and GetValue cannot read indexers
				// without index arguments.
				if (info.Name != "ConnectionSupport" && info.Name != "Item" && info.Name != "Chars")
				{
					object obj = null;
					try
					{
						obj = info.GetValue(tag, null);
					}
					catch (TargetInvocationException ex)
					{
						obj = "!!! " + ex.Message;
					}
					lbProperties.Items.Add(info.Name + " = " + (obj != null ? obj.ToString() : null));
				}
			}

			lbProperties.Items.Add("Hash: " + tag.GetHashCode());
		}

		private TreeView tvStatement;
		private ListBox lbProperties;
		private MenuItem miFind;
		private MenuItem miFindErrors;
		private ContextMenu popupMenu;
		private StatementBase statement;
		/// <summary>
		/// Maps each statement met during the build to its color, and the entry count picks the
		/// next palette index.
		/// </summary>
		private Dictionary<StatementBase, Color> colors = new Dictionary<StatementBase, Color>();
		private Color[] colorPalette = new Color[] { Color.White, Color.LightGreen, Color.LightCoral, Color.Yellow, Color.Blue, Color.Navy };
		private IDocument document;
		private IContainer components;
		/// <summary>
		/// Set by Find Errors and read by FindAndExpand_NotExact; the Statement setter does not
		/// reset them.
		/// </summary>
		private JoinGroups joinGroups;
		private List<FromListItem> problems = new List<FromListItem>();

		public IDocument Document
		{
			get { return document; }
			set { document = value; }
		}

		public bool HasDataToSerialize
		{
			get { return false; }
		}

		public bool Modified
		{
			get { return false; }
			// Modified always reads false, and setting it only raises Changed.
			set { OnChanged(); }
		}

		public event EventHandler Changed;

		/// <summary>
		/// Nothing is persisted, in line with HasDataToSerialize returning false.
		/// </summary>
		public void LoadFromXml(XmlReader reader)
		{
		}

		public void SaveToXml(XmlWriter writer, bool saveAll = false)
		{
		}

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
		#endregion
	}

	/// <summary>
	/// An empty component whose shortcut context comes entirely from its attribute.
	/// </summary>
	[ShortcutContextAttribute(Id = "Profiler", Name = "ContextProfiler", Resource = typeof(Devart.SytaTor.CommonServicesSR), Feature = "QueryProfilerModule")]
	internal class ProfilerShortcutContext : IShortcutContextComponent
	{
	}
}
