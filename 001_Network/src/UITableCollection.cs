/*
 * Base class for lobby views that show tables as items in a draggable list. Create registers the
 * view in the controller's TableCollections and TableDisplays lists, and DoDestroy removes it from
 * both. UpdateTableView increments RequestID and passes a list of the tables to the subclass's
 * CreateTables. GetTableItem lets subclasses find an existing item left from an earlier request.
 * SelectTable recenters the list on the item for a given table.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class UITableCollection : UINode, IUITableCollection, IUITableDisplay {
    public abstract Boolean ShowFriends { get; set; }
    
    protected virtual UILobbyController Controller { get; set; }
    
    protected UIDraggable TablesView { get; set; }
    
    protected Int64 RequestID { get; private set; }
    
    public virtual void Create(Rect _Rect, UILobbyController _Controller) {
        base.Create( _Rect );
        
        Controller = _Controller;
        Controller.TableCollections.Add( this );
        Controller.TableDisplays.Add( this );
    }

    public void UpdateTableView(TableInfo[] _Tables, Boolean _Reload) {
        // Updates that arrive after the node is destroyed are ignored.
        if( this.IsNULL() || gameObject == null)
            return;
        
        // Each update gets a new RequestID, so items tagged with an older ID can be matched by
        // GetTableItem.
        ++RequestID;
        
        // A null array becomes an empty list; the list is a new copy, so the subclass can change
        // it without altering the caller's array.
        CreateTables( new List<TableInfo>( _Tables ?? new TableInfo[0] ), _Reload );
    }

    public virtual void SelectTable(TableInfo _Table, Boolean _Immediate) {
        if(TablesView.IsNULL() || TablesView.Movable.IsNULL()) {
            Print.LogWarning("TablesView.Movable is null!");
            return;
        }

        // While the user is dragging, the requested table is ignored, and the item closest to the
        // view is reported to the controller instead.
        if(TablesView.Pressed) {
            var item = TablesView.GetClosestChild() as UITableItem;
            Controller.SelectTable(item.TableInfo, false);
            return;
        }
        
        var t_Tables = TablesView.Movable.GetChilds();
        
        foreach(var t_Node in t_Tables) {
            var t_TableItem = t_Node as UITableItem;
            
            // Hidden items are skipped; only the first active item with the same ID is recentered,
            // and nothing happens if none matches.
            if(!t_TableItem.IsActiveSelf)
                continue;
            
            if(_Table.ID != t_TableItem.TableInfo.ID)
                continue;
            
            TablesView.Recenter(t_TableItem, _Immediate);
            
            return;
        }
    }

    protected override void DoDestroy() {
        if( Controller != null ) {
            Controller.TableCollections.Remove( this );
            Controller.TableDisplays.Remove( this );
        }
        
        base.DoDestroy();
    }

    protected abstract void CreateTables(List<TableInfo> _Tables, Boolean _Reload);
    
    public abstract void RemoveTables();
    
    protected UITableItem GetTableItem(Int64 _RequestID, TableInfo _Table, Boolean _CheckID) {
        foreach(UINode t_Node in TablesView.Movable.GetChilds()) {
            if( (t_Node is UITableItem) ) {
                UITableItem t_Item = t_Node as UITableItem;
                
                // An item qualifies only if it came from a different request and has the same VIP
                // flag, pro flag and game ID; with _CheckID set, the table ID must also match. The
                // first match in child order is returned, or null if there is none.
                if( t_Item.IsNotNULL() && t_Item.RequestID != _RequestID && t_Item.TableInfo != null && t_Item.TableInfo.IsVip == _Table.IsVip && t_Item.TableInfo.IsPro == _Table.IsPro && t_Item.TableInfo.GameID == _Table.GameID ){
                    if(!_CheckID || t_Item.TableInfo.ID == _Table.ID)
                        return t_Item;
                }
            }
        }
        
        return null;
    }
}
