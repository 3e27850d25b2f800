/*
 * Repository item holding the hyperlink popup editor's settings. The static constructor builds one
 * EditorClassInfo that ties the editor, this item, the view info, a painter and an accessibility
 * type together. It registers that info with the default registry the first time the type is used.
 * Instances keep LinkClicked handlers in Events under a private key, copy handlers and link colour
 * in Assign, and resolve the link colour lazily.
 */
using System;
using System.Windows.Forms;
using App.Resources;
using DevExpress.XtraEditors.Registrator;
using DevExpress.Utils.Serializing;
using DevExpress.Accessibility;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Repository;

namespace App.Editors.Repository
{
    using App.Editors.Popup;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.LookAndFeel;
    using DevExpress.Skins;
    using System.Drawing;

    internal sealed class HyperlinkPopupItem : RepositoryItemPopupContainerEdit
    {
        static HyperlinkPopupItem()
        {
            // The key must exist before any instance adds or reads handlers, and a fresh object
            // cannot collide with other Events entries.
            linkClickedKey = new object();
            Info = new EditorClassInfo(
                StringTable.GetString(7972),
                typeof(HyperlinkPopupEdit),
                typeof(HyperlinkPopupItem),
                typeof(HyperlinkPopupEditViewInfo),
                new HyperlinkPopupEditPainter(),
                true,
                EditImageIndexes.PopupContainerEdit,
                typeof(PopupEditAccessible)
            );
            EditorRegistrationInfo.Default.Editors.Add(Info);
        }

        internal HyperlinkPopupItem()
            : base()
        {
            linkColor = Color.Empty;

            AllowDropDownWhenReadOnly = DevExpress.Utils.DefaultBoolean.True;
            PopupFormMinSize = new Size(400, 200);
            AutoHeight = true;
            ShowPopupCloseButton = true;
            // Clicking outside leaves the popup open; the popup shows its own close button
            // instead.
            CloseOnOuterMouseClick = false;
        }

        private static readonly object linkClickedKey;
        internal static readonly EditorClassInfo Info;
        private Color linkColor;

        internal event EventHandler LinkClicked
        {
            add { Events.AddHandler(linkClickedKey, value); }
            remove { Events.RemoveHandler(linkClickedKey, value); }
        }

        protected override EditorClassInfo EditorClassInfo
        {
            get
            {
                return Info;
            }
        }

        public override void Assign(RepositoryItem item)
        {
            BeginUpdate();
            try
            {
                base.Assign(item);
                HyperlinkPopupItem source = item as HyperlinkPopupItem;
                if (source == null)
                {
                    // When the source is not a hyperlink item, only base settings are copied, and
                    // the finally block still calls EndUpdate.
                    return;
                }
                linkColor = source.linkColor;
                // Handlers are combined, not replaced, so assigning the same source twice
                // subscribes them twice.
                Events.AddHandler(linkClickedKey, source.Events[linkClickedKey]);
            }
            finally
            {
                EndUpdate();
            }
        }

        internal Color GetLinkColor()
        {
            // With no colour set under a skin style, the skin's hyperlink text colour is used. If
            // that is empty, Blue is used. The result is cached, so later style changes are
            // ignored.
            if (linkColor.IsEmpty)
            {
                if (LookAndFeel.ActiveStyle == ActiveLookAndFeelStyle.Skin)
                {
                    Skin skin = EditorsSkins.GetSkin(LookAndFeel);
                    linkColor = GetSkinColor(linkColor, skin, EditorsSkins.SkinHyperlinkTextColor);
                }
                if (linkColor.IsEmpty)
                {
                    linkColor = Color.Blue;
                }
            }
            return linkColor;
        }

        internal void RaiseLinkClicked()
        {
            EventHandler handler = (EventHandler)Events[linkClickedKey];
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private Color GetSkinColor(Color color, Skin skin, string colorName)
        {
            if (!color.IsEmpty)
            {
                return color;
            }
            return skin.Colors.GetColor(colorName);
        }
    }
}
