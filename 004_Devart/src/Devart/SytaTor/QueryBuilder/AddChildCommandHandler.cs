/*
 * Pastes diagram content into the query builder and limits which children the query diagram
 * accepts. For a SELECT statement, InternalExecute runs as one undo task. It inserts each pasted
 * table into the FROM list and records any identifier that changed. It then points the pasted join
 * links at those identifiers, adds missing joins and their conditions, and syncs the diagram
 * tables with the statement. Other statement types just paste table names taken from the clipboard
 * data. After the undo task closes, the pasted models are shifted by grid steps if the first one
 * would sit exactly on an existing table of the same size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Devart.Diagram;
using Devart.Shell;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Command = Devart.Diagram.Command;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Accepts add-child commands only for table, join link, comment and container models; every
	/// other command goes to the base handler.
	/// </summary>
	public class QBAddChildCommandHandler : AddChildCommandHandler
	{
		public QBAddChildCommandHandler(Controller controller, ControllerService controllerService) : base(controller, controllerService)
		{
		}


		public override bool IsCommandSupported(Command command)
		{
			var addChildCommand = command as AddChildCommand;
			if (addChildCommand != null)
			{
				var child = addChildCommand.Child;
				return child is SimpleTableModel || child is JoinLinkModel || child is Devart.Diagram.CommentModel || child is Devart.Diagram.ContainerModel;
			}
			else
				return base.IsCommandSupported(command);
		}
	}

	public class PasteTransmitter : Transmitter
	{
		public PasteTransmitter(Controller controller, ControllerService controllerService)
			: base(controller, controllerService)
		{
		}

		public override Type[] SupportedCommands()
		{
			return new[] { typeof(ClipboardPasteCommand) };
		}

		public override bool IsRequired
		{
			get { return true; }
		}

		protected override bool InternalExecute(Command command)
		{
			ClipboardPasteCommand pasteCommand = command as ClipboardPasteCommand;

			if (pasteCommand == null)
				return false;

			// BeginUndoTask and BeginUpdate pair with the finally block below, so a canceled
			// insert still closes both before the exception leaves the method.
			QueryBuilder.BeginUndoTask();
			QueryBuilder.View.BeginUpdate();
			bool res = true;

			SizeD offset;

			try
			{
				if (QueryBuilder.CurrentStatementType == DesignStatementType.SelectStatement)
				{
					// Maps a pasted table's identifier to the identifier its FROM item reports
					// after insertion, kept only when the two differ.
					Dictionary<string, string> aliasDict = new Dictionary<string, string>();
					List<SimpleTableModel> tableModels = new List<SimpleTableModel>();
					List<SelectTableModel> selectTables = new List<SelectTableModel>();
					List<JoinLinkModel> joinLinks = new List<JoinLinkModel>();
					
					ISelectStatementUndoUnit action = null;

					// Only table and join link models are collected here; other pasted models are
					// not added to the statement but are still moved by the offset step.
					foreach (IModel model in pasteCommand.Models)
					{
						SelectTableModel selectTableModel = model as SelectTableModel;
						if (selectTableModel != null)
							selectTables.Add(selectTableModel);
						else
						{
							JoinLinkModel joinLinkModel = model as JoinLinkModel;
							if (joinLinkModel != null)
								joinLinks.Add(joinLinkModel);
						}
					}

					// With no table models, the clipboard custom data is treated as a list, and
					// each item is pasted as a table by its string form.
					if (selectTables.Count == 0)
					{
						foreach (var item in (IList)pasteCommand.CustomData)
						{
							QueryBuilder.View.PasteTable(item.ToString());
						}
					}
					else
					{
						foreach (SelectTableModel table in selectTables)
						{
							FromListItem newItem =
								(FromListItem)
								((LanguageServiceBase)QueryBuilder.LanguageService).CreateObject("FromListItem");
							newItem.Alias = table.Alias;
							newItem.Text = table.Source;
							// A derived table's text is its source followed by its alias, passed
							// through the statement's name converter.
							if (table.TableType == TableSourceType.Derived)
								newItem.Text += QueryBuilder.CurrentStatement.NameConverter.Validate(table.Alias, ValidateOptions.Default);

							action = new Action<FromListItem>(ActionType.Insert, null, newItem, QueryBuilder);
							res &= Execute(action);
							// A failed insert aborts the whole paste through the exception; the
							// finally block still ends the update and the undo task.
							if (!res)
								throw new OperationCanceledException();
							FromListItem oldFromItem = null;

							// Derived tables are looked up again by meta alias, all others by id.
							if (table.TableType == TableSourceType.Derived)
								oldFromItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(newItem.GetIdentifier(IdentifierOptions.Meta));
							else
								oldFromItem = QueryBuilder.CurrentSelectStatement.FromList.GetByIdentifier(newItem.GetIdentifier(IdentifierOptions.Id));

							string id = oldFromItem.GetIdentifier(IdentifierOptions.Meta);
							// Example: if the pasted model's identifier is "A" and the FROM item
							// found reports "B", the entry A→B is stored, and join links naming A
							// are later redirected to B.
							if (table.Identifier != id)
								aliasDict.Add(table.Identifier, id);

							// The model takes the inserted item's alias, so
							// UpdateStatementByTables works with the name the statement holds.
							table.Alias = newItem.Alias;

							tableModels.Add(table);
						}
					}

					foreach (JoinLinkModel joinLink in joinLinks)
					{
						// Link ends are rewritten first, so the join lookup and any new JoinItem
						// use the pasted tables' current identifiers.
						if (aliasDict.ContainsKey(joinLink.MetaLeft))
							joinLink.MetaLeft = aliasDict[joinLink.MetaLeft];
						if (aliasDict.ContainsKey(joinLink.MetaRight))
							joinLink.MetaRight = aliasDict[joinLink.MetaRight];

						JoinItem existingJoin = QueryBuilder.CurrentSelectStatement.JoinList.FindJoinByAliases(joinLink.MetaLeft,
																											 joinLink.MetaRight);
						// A join is created only if none exists between these aliases. If either
						// side is missing from the FROM list, the link is skipped, along with its
						// condition, and the paste is marked as partly failed.
						if (existingJoin == null)
						{
							existingJoin = new JoinItem();
							existingJoin.LeftJoinItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(joinLink.MetaLeft);
							existingJoin.RightJoinItem = QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(joinLink.MetaRight);

							existingJoin.JoinType = joinLink.JoinType;

							if (existingJoin.RightJoinItem == null || existingJoin.LeftJoinItem == null)
							{
								res = false;
								continue;
							}

							res &= Execute(new Action<JoinItem>(ActionType.InsertJoin, null, existingJoin, QueryBuilder));
						}

						// Cross joins and APPLY forms take no ON condition, so only the other join
						// types get one.
						if (
							!joinLink.JoinType.IsOneOf(JoinType.CrossJoin, JoinType.CrossApply,
													   JoinType.OuterApply))
						{
							var outModel = joinLink.OutModel as SelectFieldModel;
							var inModel = joinLink.InModel as SelectFieldModel;

							action = null;
							Expression conditionClause;
							// Stored condition text wins over a field-based condition and is
							// cleared once used. With neither, action stays null, which Execute
							// counts as success.
							if (!string.IsNullOrEmpty(joinLink.MetaCondition))
							{
								conditionClause = new Expression();
								conditionClause.Text = joinLink.MetaCondition;
								joinLink.MetaCondition = null;
								action = new Action<Expression>(ActionType.InsertJoinCondition, existingJoin, conditionClause, QueryBuilder);
							}
							else if (inModel != null || outModel != null)
							{
								conditionClause = QueryBuilder.View.CreateConditionByFields(outModel, inModel);
								action = new Action<Expression>(ActionType.InsertJoinCondition, existingJoin, conditionClause, QueryBuilder);
							}

							res &= Execute(action);
						}
					}

					// res only decides whether the status-bar message is shown; this branch still
					// ends with the method returning true.
					res &= QueryBuilder.View.UpdateStatementByTables(tableModels);
					if (!res)
						ServiceManager.StatusBar.SetText(QueryBuilderSR.CouldNotPaste, true);
				}
				else
				{
					// Outside SELECT statements the custom data must be an enumerable of table
					// names; otherwise nothing is pasted and false is returned.
					IEnumerable tableNames = pasteCommand.CustomData as IEnumerable;
					if (tableNames == null)
						return false;
					foreach (string item in tableNames)
					{
						QueryBuilder.View.PasteTable(item);
					}
					return true;
				}
			}
			finally
			{
				QueryBuilder.View.EndUpdate();
				QueryBuilder.EndUndoTask();
			}

			// Runs only after the undo task is closed. A paste with no models has nothing to
			// move.
			if (!pasteCommand.Models.Any())
				return true;
			// The offset is computed from the first model only, and the same shift is applied to
			// every pasted model, so their relative layout is kept.
			offset = FindNextLocation(pasteCommand.Models[0], pasteCommand.Models[0].Location,
												   pasteCommand.Models[0].Size);
			if (!offset.IsEmpty)
			{
				foreach (IModel model in pasteCommand.Models)
				{
					model.Location = model.Location + offset;
				}
			}

			return true;
		}

		public override bool IsCommandSupported(Command command)
		{
			ClipboardPasteCommand pasteCommand = command as ClipboardPasteCommand;
			if (pasteCommand == null)
				return false;

			// Adds the current FROM items to the pasted table models, so the query builder can
			// refuse a paste that would exceed its table limit.
			int newTablesCount = QueryBuilder.CurrentSelectStatement.FromList.Count + pasteCommand.Models.Count(model => model is SimpleTableModel);
			if (!QueryBuilder.CanAddTablesToQuery(newTablesCount))
				return false;

			var currentStatement = QueryBuilder.CurrentStatement;
			// An INSERT statement that already has a target table can't take another table, so the
			// paste is refused with a warning.
			if (currentStatement.StatementType == DesignStatementType.InsertStatement && ((InsertStatement)currentStatement).TargetTable != null)
			{
				ServiceManager.Messages.ShowWarning(QueryBuilder, QueryBuilderSR.CannotAddSecondTableToInsert);
				return false;
			}

			return true;
		}

		/// <summary>
		/// No single statement action is built here; InternalExecute creates and runs its own
		/// actions.
		/// </summary>
		protected override ISelectStatementUndoUnit CreateStatementAction(Command command)
		{
			return null;
		}

		/// <summary>
		/// Treats a null action, a zero result from Do, or an empty undo unit as success.
		/// </summary>
		private bool Execute(ISelectStatementUndoUnit action)
		{
			return action == null || action.Do(QueryBuilder.UndoManager) == 0 || action.IsEmpty;
		}

		/// <summary>
		/// Returns one grid step on both axes, using 8 pixels when the snap grid size is empty.
		/// </summary>
		private SizeD GetPasteOffset()
		{
			var gridSize = SnapService.GetGridSize(Controller);
			gridSize = gridSize.IsEmpty ? new Dimension(8, MeasurementUnits.PixelUnit) : gridSize;
			return new SizeD(gridSize, gridSize);
		}

		/// <summary>
		/// Returns how far the model must move to stop coinciding with a sibling table of the same
		/// location and size, adding one grid step per occupied slot. Example with an 8-pixel grid:
		/// a model at (10,10) with same-size siblings at (10,10) and (18,18) gives 8 + 8 + empty =
		/// (16,16). A model without a parent gets an empty offset.
		/// </summary>
		private SizeD FindNextLocation(IModel model, PointD location, SizeD size)
		{
			PointD newLocation = location;
			var parent = model.Parent;
			if (parent == null)
				return SizeD.Empty;

			foreach (IModel sibling in parent.Children)
			{
				if (sibling != model && sibling is SimpleTableModel && sibling.Location == newLocation && sibling.Size == size)
				{
					return GetPasteOffset() + FindNextLocation(model, location + GetPasteOffset(), size);
				}
			}

			return SizeD.Empty;
		}
	}
}
