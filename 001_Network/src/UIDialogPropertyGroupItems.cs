/*
 * Shows a modal listing the property items of a shop class for a player. Instantiate sizes the
 * modal to the viewport and frames the content built by Create. Create shows a loader, requests
 * the player's properties from the server, and on reply replaces the loader with a title and a
 * scrollable, clipped list. The list has an optional platinum block above an item grid. Every
 * close goes through one callback with a flag: true also calls the caller's _Close, while false
 * removes only this modal.
 */
using System;
using UnityEngine;

public class UIDialogPropertyGroupItems
{
    private static string ID {
        get {
            return "UIDialogPropertyGroupItems_{0}";
        }
    }

    public static void Instantiate(ShopClass _ShopClass, PlayerInfo _Player, Action<ShopItem> _BoughtAction, Action _Close)
    {
        UIDialogModal dialog = null;
        Action close = delegate()
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove(false);
            }
        };

        // Width is the viewport minus 40, capped at 890; for example, a 1000-wide viewport gives
        // min(960, 890) = 890 and an 800-wide one gives 760.
        dialog = UIDialogModal.Instantiate(string.Format(ID, _Player.ID), new UISize(Mathf.Min(UICamera.viewPort.width - 40f, 890f), 597f),
            delegate(Rect _DialogRect)
            {
                return UIWindowFrame.Create(null, "window", _DialogRect,
                    delegate(UINode _Frame, Rect _FrameRect)
                    {
                        return UIDialogPropertyGroupItems.Create(_Frame, _FrameRect, _ShopClass, _Player, 
                            _BoughtAction, 
                            delegate(bool _ClosePrev)
                            {
                                close();

                                if (_ClosePrev && _Close != null)
                                {
                                    _Close();
                                }
                            }
                        );
                    },
                    close
                );
            }
        );
    }

    private static Rect Create(UINode _Group, Rect _GroupRect, ShopClass _ShopClass, PlayerInfo _Player, Action<ShopItem> _BoughtAction, Action<bool> _Close)
    {
        // The loader covers the whole group area until the server replies.
        UILoader loader = UILoader.Create(_Group, "loader", _GroupRect, string.Empty, null, null);

        // Create returns _GroupRect at once; the title and list are added later, when the reply
        // callback runs.
        GameClient.instance.Send(new Network.Packets.GetProperty(_Player.ID,
            delegate(string _TopProperty, Property[] _Propertis)
            {
                // The group may have been removed while the request was pending, and in that case
                // nothing is built.
                if (_Group.IsNULL())
                    return;

                if (loader.IsNotNULL())
                {
                    loader.Remove(-1f);
                }

                UIText.Create(_Group, "title", new Rect(_GroupRect.x, _GroupRect.y, _GroupRect.width, 48f), _ShopClass.Name.ToUpperInvariant(), UIRender.GetStyle("property_dialog_title"), false);

                // Trims 62 from the top and bottom, leaving room below the 48-high title band.
                Rect areaRect = new RectOffset(0, 0, 62, 62).Remove(_GroupRect);


                UIUtils.CreateInnerFrame(_Group, areaRect,
                    delegate(Rect _Area)
                    {
                        UIDraggable draggable = UIDraggable.Create(_Group, "property_scroll", new RectOffset(4, 4, 0, 0).Remove(_Area), new Vector2(0f, 1f), false);
                        draggable.EnableAttribute(UIAttributeClipping.ID, true);

                        // On purchase, closes only this modal (false) and then reports the bought
                        // item.
                        Action<ShopItem> action = delegate(ShopItem _Item)
                        {
                            if (_Close != null)
                            {
                                _Close(false);
                            }

                            if (_BoughtAction != null)
                            {
                                _BoughtAction(_Item);
                            }
                        };

                        // Closes with true, which also runs the caller's _Close, only when opening
                        // the store is requested; otherwise the modal stays open.
                        Action<bool> openStore = delegate(bool _OpenStore)
                        {
                            if (_OpenStore && _Close != null)
                            {
                                _Close(true);
                            }
                        };

                        if (_ShopClass.PlatinumItem != null)
                        {
                            // The platinum block is 244 high, and its separator sits at y 222
                            // inside it.
                            UIPlatinumProperty.Create(draggable.Movable, "platinum_property", new Rect(0f, 0f, draggable.RectInLCS.width, 244f), _Player, _ShopClass, _Propertis, action, openStore);
                            UIImage.Create(draggable.Movable, "separator", new Rect(16f, 222f, draggable.RectInLCS.width - 32f, 2f), UIRender.GetStyle("property_splitter"));
                        }
                        // The grid starts at y 244 below the platinum block, or at 0 when the shop
                        // class has no platinum item.
                        UIPropertyItemGrid.Create(
                            draggable.Movable, 
                            "property_grid", 
                            new Rect(draggable.RectInLCS.x + 10f, _ShopClass.PlatinumItem != null ? 244 : 0, draggable.RectInLCS.width - 20f, draggable.RectInLCS.height),
                            _Player, _ShopClass, _Propertis,
                            new Vector2(100f, 100f), new Vector2(10f, 20f),
                            action, openStore
                        );

                        // Grows the movable node to enclose its children so that dragging can
                        // reach all the content.
                        draggable.Movable.ApplyBoundChildRectToSelf();
                    },
                    false
                );
            },

            // Failed
            delegate(string _Message)
            {
                // On failure the loader is removed and only this modal is closed, without calling
                // the caller's _Close.
                if (loader.IsNotNULL())
                {
                    loader.Remove(-1f);
                }

                if (_Close != null)
                {
                    _Close(false);
                }
            }
        ));

        return _GroupRect;
    }
}
