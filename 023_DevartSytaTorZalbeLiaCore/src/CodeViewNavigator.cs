/*
 * Builds the ordered list of spans a caret can step through inside a block statement such as
 * BEGIN/END or IF/ELSE. GetNavigationGroups first has FindBlockNode find the syntax-tree node
 * whose start token matches a group's NodeStart item. It tries the node at the caret and, for
 * sub-node keywords, that node's ancestors. It then appends spans in order: the node's start
 * tokens, matching sub-nodes among its children, and finally the first matching NodeEnd item.
 * AddNodeNavigations performs every match-and-append step on the shared result list, so the list
 * keeps that order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core
{
    class CodeViewNavigator
    {
        /// <summary>
        /// Contains the highlight blocks.
        /// </summary>
        private readonly IHighlightBlocksContainer highlightBlocksContainer;
        /// <summary>
        /// Provider of the source txt.
        /// </summary>
        private readonly IDbEditorSource dbEditorSource;

        public CodeViewNavigator(IIocContainer container, IDbEditorSource dbEditorSource)
        {
            this.highlightBlocksContainer = container.Resolve<IHighlightBlocksContainer>();
            this.dbEditorSource = dbEditorSource;
        }

        /// <summary>
        /// Gets the navigation groups for select block statements navigation(BEGIN/END, IF/ELSE ..., etc)
        /// </summary>
        /// <param name="position">Top block caret position</param>
        /// <param name="tokenType">Type of the block keyword token</param>
        /// <returns>Returns the Selection spans collection: [start_array1_pos, end_array1_pos], [start_array2_pos, end_array2_pos], ...</returns>
        public List<HighlightSpan> GetNavigationGroups(Point position, int tokenType)
        {
            //Gets the block statement by cursor position
            int groupId;
            var topSt = FindBlockNode(position, tokenType, out groupId);

            //Block statement not exists on cursor position case
            if (topSt == null)
            {
                return null;
            }

            var resultColls = new List<HighlightSpan>();

            // The group must contain a NodeStart item, since First throws otherwise. If the top
            // node's start tokens don't match it, nothing is added and the method returns null.
            if (AddNodeNavigations(topSt, this.highlightBlocksContainer.GetHighlightBlocks(groupId).First(i => i.Location == ItemLocation.NodeStart), resultColls))
            {
                SetBlockNavigationItems(topSt.Children, groupId, resultColls);

                // Only the first NodeEnd item that matches the node's stop tokens is added; the
                // break keeps later end items from adding a second span for the same tokens.
                foreach (var block in this.highlightBlocksContainer.GetHighlightBlocks(groupId))
                    if (block.Location == ItemLocation.NodeEnd && AddNodeNavigations(topSt, block, resultColls))
                    {
                        break;
                    }
            }

            // A single span gives nowhere else to jump, so fewer than two spans returns null, the
            // same as when there is no block at the caret.
            return resultColls.Count > 1 ? resultColls : null;
        }

        private ICodeNode FindBlockNode(Point position, int tokenType, out int groupId)
        {
            // Null when there is no editor source or no node at the caret; groupId is then 0.
            ICodeNode topSt = this.dbEditorSource?.Tree.GetNode(position);
            if (topSt == null)
            {
                groupId = 0;
                return null;
            }

            // Each containing item of tokenType names a group, and the first group whose NodeStart
            // first-token type equals the candidate node's first start-token type wins, so group
            // order decides ties.
            foreach (var offsetGroup in this.highlightBlocksContainer.GetContainingItems(tokenType))
            {
                //Gets block keyword token of the block statement
                var stNodeFirstToken = this.highlightBlocksContainer.GetHighlightBlocks(offsetGroup.GroupId).First(i => i.Location == ItemLocation.NodeStart).Tokens.First();

                if (topSt.StartTokens?.FirstOrDefault()?.Type == stNodeFirstToken)
                {
                    groupId = offsetGroup.GroupId;
                    return topSt;
                }

                // A sub-node keyword's node is not the block itself, so its ancestors are tried.
                // Without Cascaded the do-while checks only the immediate parent; with Cascaded it
                // climbs to the root.
                if (offsetGroup.Location == ItemLocation.SubNodeStart)
                {//Try to find parent block

                    ICodeNode parentItem = topSt;
                    do
                    {
                        parentItem = parentItem.ParentNode;
                        if (parentItem != null && parentItem.StartTokens?.FirstOrDefault()?.Type == stNodeFirstToken)
                        {
                            groupId = offsetGroup.GroupId;
                            return parentItem;
                        }
                    } while (parentItem != null && offsetGroup.Cascaded);
                }
            }

            groupId = 0;
            return null;
        }

        /// <summary>
        /// Walks the children in order. A child that matches no SubNodeStart item is skipped
        /// together with its subtree. A match stops trying further items for that child, and only a
        /// Cascaded item descends into the child's own children.
        /// </summary>
        void SetBlockNavigationItems(IList<ICodeNode> items, int groupId, List<HighlightSpan> resultColls)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                foreach (var highlightBlock in this.highlightBlocksContainer.GetHighlightBlocks(groupId))
                {
                    if (highlightBlock.Location == ItemLocation.SubNodeStart && AddNodeNavigations(item, highlightBlock, resultColls))
                    {
                        if (!highlightBlock.Cascaded)
                        {
                            break;
                        }

                        SetBlockNavigationItems(item.Children, groupId, resultColls);
                        break;
                    }
                }
            }
        }

        private bool AddNodeNavigations(ICodeNode node, HighlightItem highlightItem, List<HighlightSpan> resultColls)
        {
            var items = GetTokens(node, highlightItem);
            // Fails when the node has no tokens on the needed side, or fewer tokens than
            // RequiredTokensCount.
            if (items == null || highlightItem.RequiredTokensCount > items.Length)
            {
                return false;
            }

            // Only the first RequiredTokensCount types are compared, and extra tokens are allowed:
            // with count 2 and item tokens [A, B], tokens [A, B, C] match but [A, C] do not.
            for (var i = 0; i < highlightItem.RequiredTokensCount; i++)
                if (items[i].Type != highlightItem.Tokens[i])
                    return false;

            // The span covers every token on that side, even ones past the required count. Start
            // items navigate to the front edge and end items to the back edge.
            resultColls.Add(new HighlightSpan(items.Select(t => t.TextSpan), HighlightIntensity.Weak, SpanPosition.WholeSpan,
                    (highlightItem.Location == ItemLocation.NodeStart || highlightItem.Location == ItemLocation.SubNodeStart)
                        ? NavigationTarget.ToFrontEdge : NavigationTarget.ToBackEdge));
            return true;
        }

        private ICodeToken[] GetTokens(ICodeNode node, HighlightItem highlightItem)
        {
            return (highlightItem.Location == ItemLocation.NodeStart || highlightItem.Location == ItemLocation.SubNodeStart)
                ? node.StartTokens
                : node.StopTokens;
        }
    }
}
