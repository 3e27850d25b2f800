/*
 * A flat member list view that colors table-source member declarations with a known SQL type as
 * the name, a space and the type in the built-in type color. System columns use the low-priority
 * identifier color for the name. Every other item is colored by FlatView.
 */
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Controls;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.MemberList.Views
{
	class FlatViewWithTypes : MemberList.Views.FlatView
	{
		public FlatViewWithTypes(IIocContainer container, Font textFont)
			: base(container, textFont)
		{

		}

		protected override TextColor[] GetItemTextColor(ICompletionItem item)
		{
			var declaration = item as DeclarationCompletionItem;
			if (declaration != null && (declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None)
			{
				string type = GetSqlType(item);
				// A null or empty type falls back to the base coloring.
				if (!string.IsNullOrEmpty(type))
				{
					return new[] {
					new TextColor(declaration.Text, declaration.IsSystemColumn? lowPriorityIdentifierColor: identifierColor),	// Column
					new TextColor(" ", identifierColor),
					new TextColor(type, builtinTypeColor)
					};
				}
			}

			return base.GetItemTextColor(item);
		}
	}
}
