/*
 * Lays out one icon for each shop group that is shown and is a property group, as a grid filled
 * row by row. The column count fits the node's width, and horizontal spacing is stretched so the
 * outer columns reach both edges. Afterwards the node's rect grows to its children plus 16 px at
 * the bottom.
 */
using UnityEngine;

public class UIShopClassGrid : UINode
{
    private PlayerInfo m_Player;
    private Property[] m_Property;
    private System.Action<ShopClass> m_Action;

    public static UIShopClassGrid Create(UINode _Parent, string _ID, Rect _Rect, PlayerInfo _Player, Property[] _Property, Vector2 _Size, Vector2 _Spacing, System.Action<ShopClass> _Action)
    {
        var _Node = UITools.CreateObject<UIShopClassGrid>(_Parent, _ID);
        _Node.Create(_Rect, _Player, _Property, _Size, _Spacing, _Action);
        return _Node;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, Property[] _Property, Vector2 _Size, Vector2 _Spacing, System.Action<ShopClass> _Action)
    {
        base.Create(_Rect);

        m_Player = _Player;
        m_Property = _Property;
        m_Action = _Action;

        CreateGrid(_Size, _Spacing);
    }

    private void CreateGrid(Vector2 _Size, Vector2 _Spacing)
    {
        // Width 500, size 128 and spacing 20 give 3 columns; a result of 0 means not even one icon
        // fits.
        var _Width = (int)(RectInLCS.width / (_Size.x + _Spacing.x));
        if (_Width == 0)
        {
            return;
        }

        if (_Width > 1)
        {
            // With those numbers spacing becomes (500-384)/2 = 58; a single column keeps the given
            // spacing.
            _Spacing.x = (RectInLCS.width - _Width * _Size.x) / (_Width - 1);
        }

        var _Index = 0;
        var _Groups = ShopManager.instance.Groups;
        foreach (var _Group in _Groups)
        {
            if (_Group.IsHidden || !_Group.IsProperty)
            {
                continue;
            }

            // Column is index mod columns and row is index divided by columns.
            var _Icon = UIPropertyGroupIcon.Create(this, "group", new Rect(_Index % _Width * (_Size.x + _Spacing.x), _Index / _Width * (_Size.y + _Spacing.y), _Size.x, _Size.y), _Group, m_Property, m_Player, new Vector2(128, 128), m_Action);
            ++_Index;
        }
        ApplyBoundChildRectToSelf();
        // Adds 16 px below the bounds taken from the children.
        RectInLCS = new RectOffset(0, 0, 0, 16).Add(RectInLCS);
    }
}
