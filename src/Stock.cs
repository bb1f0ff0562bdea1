/*
 * Runs the warehouse panel: a shared instance found in the scene or loaded from
 * Prefabs/UI/Warehouse, a list of item ids, and a weight total capped at MAX_WEIGHT. Enter fills
 * the panel from a list, sorting it and laying out slots in a 6-wide grid. Put adds an item and
 * Pop takes one out, and both keep the list, the total and the label in step. IsInBox tells
 * callers whether a point lies inside the box's inner margin.
 */
using UnityEngine;
using Pelvato;
using System.Collections.Generic;

public class Stock : Control {
    const int MAX_WEIGHT = 200;
	static Stock _instance = null;
	List<int> list;
	Obj box;
	Text weight;
	int currentWeight;
	public static bool bShow{
		get{
			return _instance != null;
		}
	}
	public static Stock a{
		get{
			if(_instance == null){
				_instance = FindObjectOfType<Stock>();
			}
			if(_instance == null){
				_instance = Load<Stock>("Prefabs/UI/Warehouse");
			}
			return _instance;
		}
	}
	public void Close ()
	{
		Destroy(gameObject);
		_instance = null;
		bHide = true;
	}
    /// <summary>
    /// Rejects an item that would take the total above 200: 190 + 15 fails, while 190 + 10 fits. px
    /// and py are clamped 10 units inside the box only when px is positive; otherwise they are used
    /// as given.
    /// </summary>
    public bool Put(Item item,float px=-1,float py=-1){
		if (currentWeight + item.weight>MAX_WEIGHT) {
			return false;
		}
		currentWeight+=item.weight;
		weight.text=currentWeight+"/"+MAX_WEIGHT;
		StockSlot s = StockSlot.Make ();
		if(px>0){
			if(px<box.left+10){
				px=box.left+10;
			}else if(px>box.right-10){
				px=box.right-10;
			}
			if(py<box.bottom+10){
				py=a.box.bottom+10;
			}else if(py>a.box.top-10){
				py=box.top-10;
			}
		
		}
		s.x=px;
		s.y=py;
		s.z=box.z-1;
		s.item=item;
		AddChild(s);
        // list is the very list passed to Enter, so Put and Pop change the caller's list too, such
        // as StockBlock.list.
        list.Add(item.id);
		Sound.Play ("put",false);
		return true;
    }
    public void Pop(Item item){
		list.Remove (item.id);
		currentWeight-=item.weight;
		Sound.Play ("put",false);
		weight.text=currentWeight+"/"+MAX_WEIGHT;
    }
	public void Enter(List<int> _list){
		foreach(StockSlot old in GetComponentsInChildren<StockSlot>())
			Destroy(old.gameObject);
		currentWeight = 0;
		list = _list;
        list.Sort(delegate(int x, int y){
            // Orders ids mainly by their low 4 bits, then by the remaining bits.
            return ((x & 0xF) - (y & 0xF)<<24)+((x & 0x7FFFFFF0) - (y & 0x7FFFFFF0)>>4);
        });
		StockSlot s;
        int num = -1;
        int prev = -1;
		foreach(int a in _instance.list){
			s = StockSlot.Make();
			s.item = Item.Make(a);
			currentWeight+=s.item.weight;
            // Equal ids next to each other share one grid cell. After 24 distinct cells, all
            // further ids go to the last cell.
            if(num<23 &&prev!=a){
                prev=	a;
                num++;
            }
			// Cell n sits at column n % 6 and row n / 6, with columns 16 units apart and rows 17
			// apart; cell 8 is column 2, row 1.
			s.SetPos(box.left + (num % 6) * 16 + 10, box.top -10 - (num / 6) * 17, box.z - 1);
			AddChild(s);
		}
		weight.text=currentWeight+"/"+MAX_WEIGHT;
		Inventory.a.bShowInventory=true;
	}
    public static bool IsInBox(float px, float py) {
		if (_instance != null) {
			// Uses the same 10-unit margin that Put clamps to.
			if (px < _instance.box.left + 10 || px >_instance.box.right - 10 || py <_instance.box.bottom+10 || py > _instance.box.top - 10) {
				return false;
			}
			return true;					
		}
		return false;
	}
	public override void OnAwake ()
	{
		box = (Obj)GetChild("box");
		// The box is the child named "box", and the weight label is the first Text child.
		weight = GetChild<Text>();
	}
}
