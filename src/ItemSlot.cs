/*
 * A draggable inventory slot that holds at most one Item as a child object and moves it where the
 * player releases it. OnPress records the start position and opens the info panel, OnDrag makes
 * the slot follow the pointer, and OnRelease closes the panel and chooses a destination.
 * Destinations are the shop, the stock box, the inventory box, or a craft, equip or quick slot
 * under the pointer. Every change made through the item setter notifies ItemManager.
 */
using UnityEngine;

public class ItemSlot : CtrlButton
{
    protected Vector3 basePosition;
    /// <summary>
    /// Creates a bare slot on a new GameObject and tags it "item", the tag that sets these slots
    /// apart from the "craft", "equipt" and "quick" tagged slots searched in OnRelease.
    /// </summary>
    public static ItemSlot Make(){
        ItemSlot itemslot = new GameObject("ItemSlot").AddComponent<ItemSlot>();
        itemslot.tag = "item";
        return itemslot;
    }
    protected bool _bPressed = false;
    public virtual Item item{
        get{
            // Returns the first child that has an Item component. During a swap the slot can
            // briefly hold two items, and then this returns the earlier child.
            for(int i=0; i<transform.childCount; i++){
                if(transform.GetChild(i).gameObject!=null && transform.GetChild(i).gameObject.GetComponent<Item>())
                    return transform.GetChild(i).gameObject.GetComponent<Item>();
            }
            return null;
        }
        set{
            // Assigning an item moves it under this slot, so it leaves its old parent. Assigning
            // null destroys the current item instead.
            if(value){
                value.transform.parent = transform;
                value.transform.position = transform.position;
            }else{
                if(item)
                    GameObject.Destroy(item.gameObject);
            }
            ItemManager.a.ChangeItemState();
        }
    }

    public override bool IsBound(float _x, float _y){
        // While the slot is being dragged it claims every point, so the release is still delivered
        // to it.
        if(_bPressed)return true;
        // A hidden or locked slot is never hit. Otherwise the hit area is a 16-unit square centred
        // on the slot, with open edges.
        return  !bHide && !bLock && 

                (gameObject.transform.position.x - 8 < _x) && 
                (gameObject.transform.position.x + 8 > _x) && 

                (gameObject.transform.position.y - 8 < _y) && 
                (gameObject.transform.position.y + 8 > _y);
    }

    public void SetItem(int type, int index, int prefix){
        // Replaces any held item with a new one built from its type, index and prefix.
        if(item)
            GameObject.Destroy(item.gameObject);

        Item newItem = Item.Make(type, index, prefix);
        newItem.transform.position = transform.position;
        AddChild(newItem);
    }

    public override void OnPress(){
        
        // Ignores repeated presses so that basePosition keeps the position from before the drag.
        if(_bPressed)
            return;
        
        // Saved so that a release over no valid target can snap the slot back here.
        basePosition = transform.position;
        z = 30;
        EnableTrans = false;
        _bPressed = true;
        ItemManager.a.ShowInfo(item);
    }

    public virtual bool SwapItem(ItemSlot dest){
        // A move into an equip slot only succeeds when Equipment maps this item to that exact
        // slot. Any other slot returns false without changing anything.
        if(dest as EquiptSlot){
            EquiptSlot slot = (EquiptSlot)dest;
            if(Equipment.a.GetEquipSlot(item)==slot){
                if(slot.item==null){
                    slot.item = item;
                    Inventory.a.RemoveSlot(this);
                }else{
                    // temp must be read before the assignment, because the getter would return the
                    // wrong item while the slot briefly holds both.
                    Item temp = slot.item;
                    slot.item = item;
                    item = temp;
                }
                // After the swap, this slot holds the old equipped item, which is unequipped, and
                // the equip slot's new item is equipped.
                if(slot.type>0){
                    if(item) item.Unequip();
                    if(slot.item) dest.item.Equip();
                    Player.a.SetEquip();
                }
                return true;
            }else{
                return false;
            }
        }else{
            if(dest.item==null){
                dest.item = item;
                // Moving into an empty shop slot also removes this slot from the inventory.
                if(dest as ShopSlot)
                    Inventory.a.RemoveSlot(this);
            }else{
                Item temp = dest.item;
                dest.item = item;
                item = temp;
            }
            return true;
        }
    }
    
    public override void OnRelease(){
        _bPressed = false;
        ItemManager.a.HideInfo();
        
        // Drop targets are tried in order: shop box, stock box, inventory box, then the individual
        // slots under the pointer.
        if(Shop.IsInBox(inputevent.x, inputevent.y)){
            Shop.a.SellItem(item, inputevent.x, inputevent.y);
            Inventory.a.RemoveSlot(this);
            Player.a.SetInfo();
        }else if(Stock.IsInBox(inputevent.x, inputevent.y)){
            if(Stock.a.Put(item, inputevent.x, inputevent.y)){
                Inventory.a.RemoveSlot(this);
                Player.a.SetInfo();
            }else{
                // Stock refused the item, so the slot returns to where the drag started.
                transform.position = basePosition;
            }
        }else if(Inventory.a.IsInInvenbox(inputevent.x, inputevent.y)){
            Inventory.a.DropSlotInven(this);
        }else{
            transform.position = basePosition;
            // 아이템 놓을위치 판정

            if(item){

                if(CraftBox.bShow){
                    GameObject[] objs = GameObject.FindGameObjectsWithTag("craft");
                    for(int i=0; i<objs.Length; i++){
                        // Craft slots receive a copy built from the item's fields. The original
                        // item stays in this slot.
                        CraftSlot dest = (CraftSlot)(Obj)objs[i];
                        if(dest.IsBound(inputevent.x, inputevent.y) && dest!=this){
                            dest.SetItem(item.type, item.index, item.prefix, item.special);
                            return;
                        }
                    }
                }

                GameObject[] equiptslot = GameObject.FindGameObjectsWithTag("equipt");
                for(int i=0; i<equiptslot.Length; i++){
                    ItemSlot slot = (ItemSlot)(Obj)equiptslot[i];
                    if(slot.IsBound(inputevent.x, inputevent.y) && slot!=this){
                        if(item.bUsable){
                            SwapItem(slot);
                            // If the equip slot was empty, this slot is now empty too and is
                            // removed from the inventory.
                            if(!item)
                                Inventory.a.RemoveSlot(this);
                        }else{
                            SimplePopup.Make(Res.GetString(71), ButtonType.OK);
                        }

                        return;
                    }
                }

                // Only weapons, arrows, potions and scrolls can be put in quick slots, and like
                // craft slots they get a copy.
                if(item as Weapon || item as Arrow || item as Potion || item as Scroll){
                    GameObject[] quickobj = GameObject.FindGameObjectsWithTag("quick");
                    for(int i=0; i<quickobj.Length; i++){
                        QuickSlot quickslot = (QuickSlot)(Obj)quickobj[i];
                        if(quickslot.IsBound(inputevent.x, inputevent.y) && quickslot!=this){
                            if(item.bUsable){
                                quickslot.SetItem(item.type, item.index, item.prefix, item.special);
                            }else{
                                SimplePopup.Make(Res.GetString(71), ButtonType.OK);
                            }
                            return;
                        }       
                    }
                }
            }
            
        }
    }
    public override void OnDrag(){
        // The slot follows the pointer only while it is pressed and the input event is not flagged
        // as clickable.
        if(_bPressed && !inputevent.bClickable){
            x = inputevent.x;
            y = inputevent.y;
        }
    }
}
