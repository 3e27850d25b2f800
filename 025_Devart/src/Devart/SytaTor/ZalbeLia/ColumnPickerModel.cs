/*
 * Tracks the columns picked in a completion list and rebuilds the statement text after every pick
 * or unpick. Each picked column gets an ItemInfo. A column's parent table is recorded once in
 * addedOwners when it is not already among the local owners, and that owner entry lists the
 * columns that refer to it. For select statements the owner text is generated with an alias, and a
 * reference declaration under that alias stands in for the owner. Columns are then generated from
 * the reference's matching members. The text is "columns from owners" for a select, or "owners
 * (columns) values ()" for an insert.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia {
   internal class ColumnPickerModel {


      /// <summary>
      /// Starts as the syntax context's start and end. Callers may replace it through TextSpan.
      /// </summary>
      private TextSpan span;
      private ICompletionTextGenerator textGenerator;
      private EntireContext entireContext;
      private LocalOwners localOwners;
      /// <summary>
      /// Read once from the code context. It chooses between the insert and select layouts, and it
      /// decides whether owners are generated with an alias.
      /// </summary>
      private bool isInsertStatement;

      /// <summary>
      /// Kept in pick order, which is the order of the generated column list. Nothing stops the
      /// same column from being added twice.
      /// </summary>
      private List<ItemInfo> pickedColumns = new List<ItemInfo>();
      /// <summary>
      /// Owners not found in localOwners. Each appears at most once, matched by Original, and stays
      /// only while at least one picked column refers to it.
      /// </summary>
      private List<ItemInfo> addedOwners = new List<ItemInfo>();
      
      /// <summary>
      /// Original is the declaration that was picked. Associated is the one text is generated from:
      /// the alias reference or its member when there is one, otherwise Original. Text is set only
      /// for owners, and ReferencedItems is filled only for owners.
      /// </summary>
      private class ItemInfo {
         public readonly Declaration Original;
         public readonly Declaration Associated;
         public readonly string Text;
         public List<ItemInfo> ReferencedItems = new List<ItemInfo>();

         public ItemInfo(Declaration original, Declaration associated, string text) {
            Original = original; Associated = associated; Text = text;
         }
      }

      public ColumnPickerModel(ICompletionTextGenerator textGenerator, EntireContext entireContext, LocalOwners localOwners) {
         this.textGenerator = textGenerator;
         this.entireContext = entireContext;
         this.localOwners = localOwners;
         isInsertStatement = ZalbeLiaExtensionUtils.GetFlag(entireContext.CodeContext, "IsInsertStatement");
         span = new TextSpan(entireContext.SyntaxContext.Start, entireContext.SyntaxContext.End);
      }

      public bool IsItemsPicked {
         get { return pickedColumns.Count > 0; }
      }

      public bool IsOwnersAppended {
         get { return addedOwners.Count > 0; }
      }

      public TextSpan TextSpan {
         get { return span; }
         set { span = value; }
      }

      /// <summary>
      /// Returns null when there are no local owners, so added owners reach the settings only if
      /// localOwners exists. Added owners are put into the clone at level 0.
      /// </summary>
      private LocalOwners GetAllOwners() {
         LocalOwners allOwners = null;
         if (localOwners != null) {
            // Built only when localOwners is non-null, since it is cloned here.
            allOwners = localOwners.Clone() as LocalOwners;
            for (int i = 0; i < addedOwners.Count; i++) {
               allOwners.Add(addedOwners[i].Associated, 0);
            }
         }
         return allOwners;
      }

      private GenerationSettings CreateSettings(bool generateAlias) {
         IMemberListContext memberListContext = entireContext.SyntaxContext as IMemberListContext;
         // Column and ColumnKeyword are always added to the available types. LocalOwners is
         // rebuilt on every call, so columns generated later see every owner added so far.
         // generateAlias is true only when generating owner text for a select statement.
         return new GenerationSettings() {
            ["ForceQuote"] = ZalbeLiaExtensionUtils.NeedForceQuote(memberListContext),
            ["QuotesKind"] = ZalbeLiaExtensionUtils.GetQuotesKind(memberListContext),
            ["FullName"] = true,
            ["GenerateAsClause"] = true,
            ["GenerateAlias"] = generateAlias,
            ["AvaliableTypes"] = ZalbeLiaExtensionUtils.GetAvaliableTypes(entireContext.CodeContext)
                | DeclarationType.Column | DeclarationType.ColumnKeyword,
            ["DefaultOwners"] = entireContext.Environment.GetDefaultOwners(entireContext.Position),
            ["LocalOwners"] = GetAllOwners(),
            ["SyntaxContext"] = entireContext.SyntaxContext,
            ["CodeContext"] = entireContext.CodeContext,
            ["Environment"] = entireContext.Environment
         };
      }

      /// <summary>
      /// Returns null for a null or empty alias, and the caller then falls back to the parent
      /// itself. Otherwise it builds an Alias-typed reference that carries the alias name and the
      /// original declaration's location.
      /// </summary>
      private Declaration CreateReference(string aliasName, IDeclaration declaration) {
         if (string.IsNullOrEmpty(aliasName)) return null;
         ResolvedReferenceDeclaration reference = new ResolvedReferenceDeclaration(aliasName, 
            DeclarationType.Alias, -1, declaration.Location, declaration, true);

         // Members are cloned into the reference so that AppendColumn can find a same-named column
         // under the alias.
         CompositeDeclaration composite = declaration as CompositeDeclaration;
         if (composite != null) {
            // clone members
            foreach(var pair in composite.Members) {
               foreach(IDeclaration member in pair.Value)
                  reference.Members.Add((IDeclaration)((ICloneable)member).Clone());
            }
         }
         return reference;
      }

      /// <summary>
      /// Returns null when the column has no parent or its parent is already a local owner. A
      /// parent seen before reuses its existing ItemInfo, so owner text is generated only once per
      /// table.
      /// </summary>
      private ItemInfo AppendOwner(IDeclaration column) {
         Declaration parent = (Declaration)column.Parent;
         ItemInfo parentInfo = null;
         if ((parent != null) && ((localOwners == null) || !localOwners.Contains(parent))) {
            parentInfo = addedOwners.Find(info => info.Original == parent);
            if (parentInfo == null) {
               GenerationSettings ownerSettings = CreateSettings(!isInsertStatement);
               CompletionResult result = textGenerator.Generate(parent, ownerSettings);
               AliasedResult aliasedResult = result as AliasedResult;
               string ownerAlias = aliasedResult != null ? aliasedResult.Alias : null;
               Declaration reference = CreateReference(ownerAlias, parent);
               // Without an alias, Associated is the parent itself, and AppendColumn then skips
               // the member lookup.
               parentInfo = new ItemInfo(parent, reference ?? parent, result.Text);
               addedOwners.Add(parentInfo);
            }
         }
         return parentInfo;
      }

      /// <summary>
      /// When the owner has an alias reference, this looks for a member of the same type and name
      /// and generates the column from it. If none matches, the column itself is used.
      /// </summary>
      private ItemInfo AppendColumn(Declaration column, ItemInfo parenItem) {
         Declaration assosiated = column;
         if ((parenItem != null) && (parenItem.Associated != parenItem.Original)) {
            foreach(IDeclaration member in ((ICompositeDeclaration)parenItem.Associated).Members.GetMembersOfType(column.Type)) {
               if (member.Name == column.Name) {
                  assosiated = (Declaration)member;
                  break;
               }
            }
         }

         ItemInfo info = new ItemInfo(column, assosiated, null);
         pickedColumns.Add(info);
         if (parenItem != null) 
           parenItem.ReferencedItems.Add(info);

         return info;
      }

      /// <summary>
      /// AppendColumn needs the owner's ItemInfo both to find the aliased member and to register
      /// the column with that owner.
      /// </summary>
      private void AddColumn(Declaration column) {
         ItemInfo parenItem = AppendOwner(column); // should be before AppendColumn
         AppendColumn(column, parenItem);
      }

      /// <summary>
      /// Removes the first entry whose Original is the column and returns false if there is none.
      /// When the owner's last referencing column goes, the owner is removed too, so the FROM or
      /// target list shrinks.
      /// </summary>
      private bool RemoveColumn(Declaration column) {
         bool res = false;
         int colIndex = pickedColumns.FindIndex(itemInfo => itemInfo.Original == column);
         if (colIndex >= 0) {
            ItemInfo colInfo = pickedColumns[colIndex];
            pickedColumns.RemoveAt(colIndex);
            // remove from owners
            for (int i = 0; i < addedOwners.Count; i++) {
               List<ItemInfo> refItems = addedOwners[i].ReferencedItems;
               int index = refItems.IndexOf(colInfo);
               if (index >= 0) {
                  refItems.RemoveAt(index);
                  if (refItems.Count == 0) {
                     addedOwners.RemoveAt(i);
                  }
                  // A column is registered with at most one owner, so the search can stop at the
                  // first match.
                  break;
               }
            }
            res = true;
         }
         return res;
      }

      /// <summary>
      /// A single settings object without alias generation is used for every column. Entries are
      /// separated by ", ".
      /// </summary>
      private void GenerateColumns(StringBuilder builder) {
         GenerationSettings settings = CreateSettings(false);
         for (int i = 0; i < pickedColumns.Count; i++) {
            CompletionResult result = textGenerator.Generate(pickedColumns[i].Associated, settings);
            if (i > 0) builder.Append(", ");
            builder.Append(result.Text);
         }
      }
      /// <summary>
      /// Uses the text cached when the owner was added. Owner text is not regenerated here.
      /// </summary>
      private void GenerateOwners(StringBuilder builder) {
         for (int i = 0; i < addedOwners.Count; i++) {
            if (i > 0) builder.Append(", ");
            builder.Append(addedOwners[i].Text);
         }
      }

      /// <summary>
      /// The keyword text goes through the text generator with null settings, so it comes out as
      /// the generator formats keywords.
      /// </summary>
      private string GenerateKeyword(string keywordText) {
         KeywordItem fromItem = new KeywordItem(-1, keywordText, 0);
         return textGenerator.Generate(fromItem, null).Text;
      }

      /// <summary>
      /// For example, columns a and b from T1 give "a, b" + from keyword + "T1". With no added
      /// owners only "a, b" is produced. The selection position is the end of the text.
      /// </summary>
      private CompletionResult GenerateSelectStatement() {
         StringBuilder builder = new StringBuilder();
         GenerateColumns(builder);
         if (addedOwners.Count > 0) {
            builder.Append(GenerateKeyword(" from "));
            GenerateOwners(builder);
         }
         return new CompletionResult(builder.ToString(), builder.Length);
      }

      /// <summary>
      /// For example, owner T with columns a and b gives "T (a, b) values ()". With no added owners
      /// only the column list is produced, and the caret goes at its end.
      /// </summary>
      private CompletionResult GenerateInsertStatement() {
         StringBuilder builder = new StringBuilder();
         int selectionStart = 0;

         if (addedOwners.Count > 0) {
            GenerateOwners(builder);
            builder.Append(" (");
            GenerateColumns(builder);
            builder.Append(GenerateKeyword(") values ()"));
            // One character before the end, which is before the last character of the generated
            // keyword text.
            selectionStart = builder.Length - 1;
         }
         else {
            GenerateColumns(builder);
            selectionStart = builder.Length;
         }
         return new CompletionResult(builder.ToString(), selectionStart);
      }

      /// <summary>
      /// When nothing is picked and the syntax context is a MemberListContext, the typed filter
      /// text is returned with the caret at its end.
      /// </summary>
      private CompletionResult GetStatementText() {
         if (!IsItemsPicked) {
            MemberListContext memberContext = entireContext.SyntaxContext as MemberListContext;
            if (memberContext != null) return new CompletionResult(memberContext.Filter, memberContext.Filter.Length);
         }

         // If nothing is picked outside a member-list context, a select yields an empty text with
         // position 0.
         if (!isInsertStatement) // select statement
            return GenerateSelectStatement();
         else 
            return GenerateInsertStatement();
      }

      /// <summary>
      /// Every pick regenerates the full statement text.
      /// </summary>
      public CompletionResult PickColumn(Declaration column) {
         AddColumn(column);
         return GetStatementText();
      }
      /// <summary>
      /// Returns null when the column was not picked, which tells the caller nothing changed.
      /// </summary>
      public CompletionResult UnpickColumn(Declaration column) {
         if (!RemoveColumn(column))
            return null;
         return GetStatementText();
      }

      /// <summary>
      /// Returns null for a null or empty list. Otherwise all columns are added before the text is
      /// generated once.
      /// </summary>
      public CompletionResult PickColumns(IList<Declaration> columns) {
         CompletionResult res = null;
         if ((columns != null) && (columns.Count > 0) ){
            for (int i = 0; i < columns.Count; i++) AddColumn(columns[i]);
            res = GetStatementText();
         }
         return res;
      }

      /// <summary>
      /// Regenerates the text even when none of the columns were picked. Returns null only for a
      /// null or empty list.
      /// </summary>
      public CompletionResult UnpickColumns(IList<Declaration> columns) {
         CompletionResult res = null;
         if ((columns != null) && (columns.Count > 0)) {
            for (int i = 0; i < columns.Count; i++) RemoveColumn(columns[i]);
            res = GetStatementText();
         }
         return res;
      }
   }
}
