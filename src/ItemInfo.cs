/*
 * Shows a popup card describing one item, with the item's text compared against what the player
 * has equipped. SetItem rebuilds every text field and sizes the border to fit. It then shrinks the
 * card to nearly nothing and tweens it back to full size. SetPos runs in SetItem and again in
 * every Update call, keeping the card beside the item and within set limits. For spells, the card
 * shows either a masked description or formatted effect values with mana and school. For gear,
 * each stat shows colored differences against the equipped item in the matching slot.
 */
using UnityEngine;
using Pelvato;

public class ItemInfo : Obj
{
	Text		namestr;
	Text		datastr;
	Text		price;
	Text		weight;
	Image 		icon;
	BorderImage image;
	public Item	item;

	public ItemSlot slot
	{
		get {
			// Reads the ItemSlot component on the parent transform of the shown item.
			return item.transform.parent.GetComponent<ItemSlot>();
		}
	}

	
	public override bool bHide {
		get {
			return base.bHide;
		}
		set {
			// Stops any running scale tween whenever visibility changes.
			KillTween ();
			base.bHide = value;
		}
	}
	
	public override void OnAwake ()
	{
		x = -g.w;
		y = g.hh;

		namestr = GetChild<Text> ("name");
		datastr = GetChild<Text> ("data");
		price = GetChild<Text> ("price");
		weight = GetChild<Text> ("weight");

		icon	= GetChild("icon").GetComponent<Image>();
		image	= GetChild("border").GetComponent<BorderImage>();
	}

	string GetStringWeaponType (int type)
	{
		switch(type) {
		case 0: return Res.GetString(105);
		case 1: return Res.GetString(104);
		default: return  Res.GetString(109);
		}
	}

	string GetCategory(Item item)
	{
		return Res.GetString (item.category);
	}

	public void SetItem(Item _item, bool bQuick, int _price)
	{
		SetScale (1f);
		item = _item;
		
		//Find Equip Item
		Item equipItem = null;
		// Only gear is compared against an equipped item. A potion is compared with itself, so it
		// shows no differences, and a scroll has nothing to compare against.
		if (!((item as Potion) || (item as Scroll))) {
			if(Equipment.a.GetEquipSlot(item) != null)
				equipItem = Equipment.a.GetEquipSlot (item).item;
		}
		else if (item as Potion) { equipItem = item; }

		bHide = false;
		icon.sprite = item.component.sprite;
		namestr.text = item.name;
		datastr.text = string.Empty;
		if (item as Spell) {
			Spell spell = (Spell)item;
			// An unknown scroll hides its name and shows half the mana cost rounded up, so 15 mana
			// shows as 8.
			if(item is Scroll && Player.a.IsKnowSkill(spell) == false) {
				namestr.text = "???";
				datastr.text = Res.GetString(64) + "\n\n" +
					Res.GetString("mana")+":"+Mathf.CeilToInt(spell.mana * 0.5f);
				datastr.text += "\n" + Res.GetString("school")+":?";
			} else {
				object[] aparam = new object[spell.data.Count];
				int i=0;
				// For schools other than 99, the first data value goes through AddWil and the rest
				// through AddInt. The results fill the placeholders in the spell text.
				if(spell.spellSchool != 99) {
					foreach(StatData d in item.data) {
						if(i==0) aparam[i++] = spell.AddWil(d.value);
						else aparam[i++] = spell.AddInt(d.value);
					}
				} else {
					foreach(StatData d in item.data) aparam[i++] = d.value;
				}
				datastr.text = string.Format(spell.text,aparam);
				datastr.SplitString(80);
				if(spell.spellSchool != 99) {
					datastr.text += "\n\n" + Res.GetString("mana")+":";
					if(item is Scroll)
						datastr.text += Mathf.CeilToInt(spell.mana * 0.5f);
					else
						datastr.text += spell.mana;
					datastr.text += "\n" + Res.GetString("school")+":";
					// The school name is yellow when the player can use that school and red
					// otherwise.
					if(Player.a.IsAvailSchool(spell))
						datastr.text += "<color=yellow>" + Spell.GetSchoolName(spell.spellSchool) + "</color>";
					else
						datastr.text += "<color=red>" + Spell.GetSchoolName(spell.spellSchool) + "</color>";
				}
			}
		} else {
			if (item as Weapon) {
				Weapon w = (Weapon)item;
				
				if(w.bUsable) datastr.text = GetCategory(item)+"\n"+Res.GetString(106);
				else datastr.text = "<color=red>"+GetCategory(item)+"</color>\n"+Res.GetString(106);

				if(equipItem != null && equipItem != item) {
					// Green when strength equals agility, when the attack types match or when
					// either type is 2. Otherwise the text is red when the equipped weapon's type
					// (0 or 1) matches the player's stronger stat, and blue when it does not.
					if(Player.a.strength == Player.a.agility || ((Weapon)equipItem).attackType == w.attackType || ((Weapon)equipItem).attackType == 2 || w.attackType == 2) 
						datastr.text += "<color=green>";
					else {
						if(Player.a.strength > Player.a.agility) {
							if(((Weapon)equipItem).attackType == 0)
								datastr.text += "<color=red>";
							else datastr.text += "<color=blue>";
						} else {
							if(((Weapon)equipItem).attackType == 1)
								datastr.text += "<color=red>";
							else datastr.text += "<color=blue>";
						}
					}
					datastr.text += GetStringWeaponType(((Weapon)equipItem).attackType) + "=>" + GetStringWeaponType(w.attackType) + "</color>";
				} else datastr.text += GetStringWeaponType(w.attackType);

				datastr.text += "\n" + Res.GetString(108);
				if(equipItem != null && equipItem != item) {
					float eqdmg1 = ((Weapon)equipItem).damage[0];
					float eqdmg2 = ((Weapon)equipItem).damage[1];
					// Damage is compared by the sum of minimum and maximum: replacing 3-5 (8) with
					// 4-6 (10) shows blue, and a lower sum shows red.
					if(eqdmg1 + eqdmg2 == w.damage[0] + w.damage[1])
						datastr.text += "<color=green>";
					else if(eqdmg1 + eqdmg2 < w.damage[0] + w.damage[1]) 
						datastr.text += "<color=blue>";
					else datastr.text += "<color=red>";
					datastr.text += eqdmg1+"-"+eqdmg2+"=>"+w.damage[0]+"-"+w.damage[1]+"</color>";
				} else {
					datastr.text += w.damage[0] + "-" + w.damage[1];
				}

				datastr.text += "\n" + Res.GetString(107);
				if(equipItem != null && equipItem != item) {
					float apt = ((Weapon)equipItem).attackPerTurn;
					// A higher attacks-per-turn value shows blue, and a lower one shows red.
					if(apt == w.attackPerTurn)
						datastr.text += "<color=green>";
					else if(apt < w.attackPerTurn) {
						datastr.text += "<color=blue>";
					} else datastr.text += "<color=red>";
					datastr.text += Weapon.GetAttackSpeed(apt) + "=>" + Weapon.GetAttackSpeed(w.attackPerTurn) + "  </color>"; 
				} else datastr.text += Weapon.GetAttackSpeed(w.attackPerTurn);

				if(item.type == 11)
				{
					if(((Weapon)item).category.Equals("bow"))
						datastr.text += "\n" + Res.GetString("needArrow");
					else datastr.text += "\n" + Res.GetString(42);
				}

				datastr.text += "\n";
			} else if(item as Arrow) {
				Arrow arrow = (Arrow)item;
				datastr.text += Res.GetString(108) + ":" + arrow.damage[0] + "-" + arrow.damage[1] + "\n";
			} else if(item as Armor || item as Shield){
				if(item.bUsable) datastr.text = GetCategory(item) + "\n";
				else datastr.text = "<color=red>" + GetCategory(item) + "</color>\n";
			}

			if (item is Arrow) {
				if(item.getStatID("Poison")>=0)
					datastr.text += Res.GetString (192);
			} else {
				// Most stats show their value followed by a difference. With nothing equipped, the
				// full value shows as a gain. When the equipped item has the same stat, the text
				// shows the gap, so 5 against 8 gives a red (-3). The item currently equipped
				// shows no difference at all.
				foreach (StatData d in item.data) {
					string statstr;
					if (d.statid == "HPrate") {
						statstr = Res.GetString ("HP") + " : " + d.value + "%";
					} else if (d.statid == "Text") {
						statstr = Res.GetString ((int)d.value);
					} else if (d.statid == "bruise") {
						statstr = Res.GetString ("bruise");
					} else {
						statstr = Res.GetString (d.statid) + " : " + d.value;
						if (equipItem == null) {
							statstr += "<color=blue>(+" + d.value + ")</color>";
						} else if (equipItem != item) {
							int s = equipItem.getStatID (d.statid);
							if (s >= 0) {
								if (d.value < equipItem.data [s].value) {
									statstr += "<color=red>(" + (d.value - equipItem.data [s].value) + ")</color>";
								} else {
									statstr += "<color=blue>(+" + (d.value - equipItem.data [s].value) + ")</color>";
								}
							} else {
								statstr += "<color=blue>(+" + d.value + ")</color>"; //new Item
							}
						}
					}
			
					statstr += "\n";
					datastr.text += statstr;
				}
		
				// Stats that only the equipped item has are listed in red, since equipping this
				// item would lose them.
				if (equipItem != null && equipItem != item) {
					foreach (StatData d in equipItem.data) {
						int s = item.getStatID(d.statid);
						if (s == -1) {
							string statstr = "<color=red>(" + Res.GetString (d.statid) + ":" + d.value + ")</color>\n";
							datastr.text += statstr;
						}
					}
				}
			}
		}
		// A price of zero falls back to the item's own price.
		if (_price == 0)
			price.text = item.price.ToString ();
		else
			price.text = _price.ToString ();

		weight.text= item.weight.ToString();
		// The border grows to the larger of the name and data text sizes plus padding, with a
		// minimum height of 50.
		image.SetMeshScale (Mathf.Max (namestr.width + 10, datastr.width + 27), Mathf.Max (datastr.height + 18, 50));
		image.x = datastr.x - 22;
		image.y = datastr.y + 14;

		SetScale (0.001f);
		// The card grows from 0.001 to full scale over 0.1 seconds, after a delay of 0.3 seconds
		// when bQuick is set and 0.01 seconds otherwise.
		if (bQuick) {
			AddTween (new TweenDelay (0.3f).Next (new TweenScale (1f, 1f, 1f, 0.1f)));
		} else {
			AddTween (new TweenDelay (0.01f).Next (new TweenScale (1f, 1f, 1f, 0.1f)));
		}
		SetPos ();
	}

	void SetPos ()
	{
		// The card is placed 12 units left of the item when that clears -g.hw by the card's width,
		// and otherwise to the right of the item. Its y position follows the item but is capped at
		// g.hh minus the card's height.
		if (item.x - 12 > -g.hw + width) {
			x = item.x - 12;
		} else {
			x = item.x + width + 12;
		}
	

		if (item.y - 8 < g.hh - height) {
			y = item.y - 8;
		} else {
			y = g.hh - height;
		}
	}

	void Update()
	{
		SetPos ();
	}


}
