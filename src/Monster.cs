/*
 * Monsters are built from one row of the "monster-data" table by Set, which instantiates the
 * prefab, attaches AI and EventController, and reads stats from fixed columns. OnAttack either
 * fires a projectile chosen by attackType or hits directly; a direct hit may roll an on-hit effect
 * from effectList through SetEffect. AttackedBy sometimes keeps incoming arrows in eatArrow. Die
 * drops those arrows along with experience, kill counters, achievements, loot and gold, then
 * destroys the object. A monster starts fully transparent, and SetShow and OnUpdate share fColor
 * to reveal it and then dim it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Monster : Character {

	/// <summary>
	/// Reveal timer shared by SetShow and OnUpdate. It is set to 1.3 and keeps the monster lit
	/// while above 1.0. From 1.0 down to 0 it doubles as the grey level passed to SetColor.
	/// </summary>
	float fColor = 0.0f;

	public AI ai;

	/// <summary>
	/// Becomes true once fColor first drops to 1.0 or below and is never reset here, so OnUpdate
	/// keeps setting the colour every frame after the first reveal.
	/// </summary>
	bool bChangeColor = false;

	public int exp;
	public int racetype;
	public int index;
	/// <summary>
	/// Special-drop code read from the table. Die switches on it, and a value of 6 also sets hp to
	/// 0 on every monster whose code is 5.
	/// </summary>
	int special;

	/// <summary>
	/// Spawn position stored before the random jitter; Die uses it to index the stage tileset.
	/// </summary>
	Vector3 baseTile;

	/// <summary>
	/// Text from the attack column. "melee" and any unlisted value fall through to a direct hit in
	/// OnAttack.
	/// </summary>
	string attackType;

	/// <summary>
	/// Up to two on-hit effects, each stored as {name, percent-chance text}; null when the table
	/// gives none.
	/// </summary>
	List<string[]> effectList;

	/// <summary>
	/// Item indices of arrows kept by AttackedBy. The list is created on first use and emptied into
	/// drops in Die.
	/// </summary>
	List<int> eatArrow;

	public string name {
		get {
			// The "res-monster" row matches index directly, with the column picked by the current
			// language.
			return CSVReader.GetRowData("res-monster", index)[Res.lang];
		}
	}

	/// <summary>
	/// Builds one weight per effect plus a final no-effect weight of 100 minus their sum, then uses
	/// the chosen index. For effects at 20 and 30 the weights are {20, 30, 50}; index 2 equals
	/// effectList.Count, so nothing happens.
	/// </summary>
	public void SetEffect( Unit target ) {
		if (effectList != null) {
			float[] rates = new float[effectList.Count+1];
			rates[effectList.Count] = 100.0f;
			for (int i=0; i<effectList.Count; ++i) {
				rates[i] = float.Parse(effectList[i][1]);
				rates[effectList.Count] -= rates[i];
			}
			int rate = Util.RateList(rates);
			if (rate < effectList.Count) {
				switch (effectList[rate][0]) {
					// Pushes the target along this monster's facing with a fixed force. Any
					// unrecognised name is handed to StatusEffect.On instead.
					case "Nuckback":
						target.GetComponent<Rigidbody>().AddForce(transform.forward * 550.0f);
						break;
					case "Teleport":
						// A DefMagic component on the target cancels the teleport entirely.
						if (!target.GetComponent<DefMagic>()) {
							target.transform.position = Stage.a.RandomPos();
							if (target == Player.a) {
								Player.a.StartEffect("bling", 1.3f);
							}
						}
						break;
					default:
						StatusEffect.On(effectList[rate][0], target as Character);
						break;
				}
			}
		}
	}

	public override void OnAttack () {
		if (target != null) {
			// Attacking reveals the monster first, which also makes it targetable.
			SetShow();
			switch (attackType) {
			case "magic":
				PrjMagic.Make("fireball", this, target, new float[2]{mindam, maxdam});
				break;
			case "arrow":
				PrjArrow.Make("arrow", this, target, new float[2]{mindam, maxdam});
				break;
			case "poisonarrow":
				PrjArrow.PoisonArrow("arrow", this, target, new float[2]{mindam, maxdam});
				break;
			case "icebreath":
				PrjBreath.IceBreath(this, target, new float[2]{mindam, maxdam});
				break;
			case "acidbreath":
				PrjBreath.PoisonBreath(this, target, new float[2]{mindam, maxdam});
				break;
			default:
				if (target.AttackedBy(this)) {
					SetEffect(target);
				}
				break;
			}
		}
	}

	/// <summary>
	/// A monster with no target takes whoever hit it as its target. For arrows, Util.Rate is given
	/// 0.25 when the base call returns true and 0.75 otherwise; on success the arrow's item index
	/// is stored for dropping on death.
	/// </summary>
	public override bool AttackedBy (Character attacker, Projectile projectile = null) {
		if (target == null) {
			target = attacker;
		}
		bool ret = base.AttackedBy (attacker, projectile);
			if (projectile as PrjArrow) {
				if (Util.Rate((ret) ? 0.25f : 0.75f)) {
					if (eatArrow == null) {
						eatArrow = new List<int>();
					}
					eatArrow.Add(((PrjArrow)projectile).itemIndex);
				}
			}
		return ret;
	}

	public static Monster Set(Vector3 _pos, int id = -1) {
		if (id < 0) {
        	// Random.Range with int bounds excludes the maximum, so a random id runs from 0 to
        	// length minus 2. The row read is always id+1.
        	id = UnityEngine.Random.Range(0, CSVReader.GetLength("monster-data")-1);  
		}
        string[] s = CSVReader.GetRowData("monster-data", id+1);

        GameObject m = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/"+s[2]));
		Monster monster = m.AddComponent<Monster>();
		monster.baseTile = _pos;
		monster.ai = m.AddComponent<AI>();
		m.transform.GetChild(0).gameObject.AddComponent<EventController>();
		monster.ai.body = monster;
        // The jitter of up to 0.4 on x and z is applied after baseTile is stored, so baseTile
        // keeps the unjittered position.
        _pos.x += UnityEngine.Random.Range(-0.4f, 0.4f);
		_pos.z += UnityEngine.Random.Range(-0.4f, 0.4f);
        m.transform.position = _pos;
		// Column 5 is scaled by 0.4: a value of 2.5 gives a uniform scale of 1.0.
		float scaleSize = (float.Parse(s[5]) * 0.4f);
		monster.Scale(scaleSize, scaleSize, scaleSize);
		m.transform.parent = Stage.a.transform;
		monster.pathfind.pathfindtype = Pathfind.PathfindType.ASTAR;

		if (s[3] != string.Empty) {
			monster.SetTexture(s[3]);
		}
		monster.racetype = int.Parse(s[4]);
		monster.index = id;

		// a starts at 0 to 2 and is advanced before each test, so all four directions are tried
		// cyclically. With a = 2 the order is back, forward, left, right. The first neighbouring
		// tile that is non-zero sets the facing; if none is, the prefab's rotation stays.
		int a = UnityEngine.Random.Range(0, 3);
		for (int i=0; i<4; ++i) {
			a = (a + 1) % 4;
			if (a == 0) {
				if (Stage.a.GetTile(monster.transform.position + Vector3.forward) != 0) {
			        monster.transform.rotation = Quaternion.LookRotation(Vector3.forward);
					break;
				}
			} else if (a == 1) {
				if (Stage.a.GetTile(monster.transform.position + Vector3.left) != 0) {
					monster.transform.rotation = Quaternion.LookRotation(Vector3.left);
					break;
				}
			} else if (a == 2) {
				if (Stage.a.GetTile(monster.transform.position + Vector3.right) != 0) {
					monster.transform.rotation = Quaternion.LookRotation(Vector3.right);
					break;
				}
			} else if (a == 3) {
				if (Stage.a.GetTile(monster.transform.position + Vector3.back) != 0) {
					monster.transform.rotation = Quaternion.LookRotation(Vector3.back);
					break;
				}
			}
		}

		// readCSV
		int c = 6;
		// Columns from 6 on are read in order through c: max hp, fov, move speed, attack type,
		// attack speed, min and max damage, one skipped column, weapon name, accuracy, parry,
		// block, exp, gold and special. Two name/rate effect pairs follow and end at column 24.
		// size is taken from the x scale after Scale above.
		monster.size = m.transform.localScale.x / 4.0f;
		monster.maxhp = float.Parse(s[c++]);
		monster.fov = float.Parse(s[c++]);
		monster.moveSpeed = float.Parse(s[c++]);
		// attack
		monster.attackType = s[c++];
		// Every non-melee type, including unrecognised ones, gets a range of 2.6; melee keeps the
		// inherited range.
		if (!monster.attackType.Equals("melee")) {
			monster.attackRange = 2.6f;
		}
		monster.attackSpeed = float.Parse(s[c++]);
		monster.mindam = float.Parse(s[c++]);
		monster.maxdam = float.Parse(s[c++]);
		c++;
		string wname = s[c++];
		if (wname != string.Empty) {
			monster.EquipWeapon(wname, false);
		}
		monster.attackAccurate = int.Parse(s[c++]);
		monster.parryRate = int.Parse(s[c++]);
		monster.blockRate = int.Parse(s[c++]);

		monster.exp = int.Parse(s[c++]);
		monster.gold = int.Parse(s[c++]);
		monster.special = int.Parse(s[c++]);
		for(int i=0; i<2; ++i) {
			// An empty name skips that pair, but c still advances by two so the next pair stays
			// aligned.
			if (s[c] != string.Empty) {
				if (monster.effectList == null) {
					monster.effectList = new List<string[]>();
				}
				monster.effectList.Add(new string[]{s[c], s[c+1]});
			}
			c+=2;
		}

		monster.hp = monster.maxhp;
		// The monster stays fully transparent until SetShow reveals it.
		monster.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));

		return monster;
	}

	protected override void Die()
	{
		Effect.Load("Effect/dust", transform.position);
		// Drops one item per stored arrow, with the id built from that arrow's item index.
		if (eatArrow != null) {
			foreach (int i in eatArrow) {
				Stage.a.AddItem(Stage.a.GetUIPosition(position), 0, 0.0f, 12 + (i << 5));
			}
		}
		// Clears the player's target so it no longer points at this destroyed monster.
		if (Player.a.target == this) {
			Player.a.target = null;
		}
		Player.a.xp += exp;
		Player.a.slainMonsterNum++;

		// achievement
		Player.SetGameSetup("race"+racetype, Player.GetGameSetup("race"+racetype).AsInt + 1);
		// Racetypes 1 to 4 each feed one slayer achievement. Any other racetype only counts for
		// the two specific indices below.
		if (racetype == 1) {
			GameCenter.a.AddAchievementProgress("goblinslayer", 1.0f);
			if (index == 3) {
				GameCenter.a.AddAchievementProgress("goblinking", 100.0f);
			}
		} else if (racetype == 2) {
			GameCenter.a.AddAchievementProgress("undeadslayer", 1.0f);
		} else if (racetype == 3) {
			GameCenter.a.AddAchievementProgress("orcslayer", 1.0f);
		} else if (racetype == 4) {
			GameCenter.a.AddAchievementProgress("animalslayer", 1.0f);
		} else {
			if (index == 8) {
				GameCenter.a.AddAchievementProgress("5floor", 100.0f);
			} else if (index == 24) {
				GameCenter.a.AddAchievementProgress("orcking", 100.0f);
			}
		}

		int goldDrop = 0;

		// A non-zero special replaces the normal loot roll and gives no gold. A boss without a
		// special drops two items and gold.
		if (special != 0) {
			switch(special) {
			case 1:
				Stage.a.AddItem(Stage.a.GetUIPosition(position), 2, 0.0f, Item.MakeID(0, 9));
				GameCenter.a.AddAchievementProgress("goblincake", 100.0f);
				break;
			case 2:
				Stage.a.AddItem(Stage.a.GetUIPosition(position), 2, 0.0f, Item.MakeID(8, 6));
				GameCenter.a.AddAchievementProgress("ghostbride", 100.0f);
				break;
			case 4:
				Stage.a.AddItem(Stage.a.GetUIPosition(position), 2, 0.0f, Item.MakeID(6, 6));
				break;
			case 3:
				Stage.a.AddItem(Stage.a.GetUIPosition(position), 2, 0.0f, Item.MakeID(14, 25));
				break;
			case 6:
				bool ok = true;
				// Case 6 zeroes the hp of every monster with special 5 under the stage. It grants
				// its item only when no such monster was found.
				foreach (Monster m in Stage.a.GetComponentsInChildren<Monster>()) {
					if (m.special == 5) {
						ok = false;
						m.hp = 0;
					}
				}
				if (ok) {
					Stage.a.AddItem(Stage.a.GetUIPosition(position), 2, 0.0f, Item.MakeID(1, 30));
				}
				break;
			}
		} else if (ai.bBoss) {
			Stage.a.AddItem(Stage.a.GetUIPosition(position), 2, 0.65f, -1);
			Stage.a.AddItem(Stage.a.GetUIPosition(position), 13, 1.0f, -1);
			// Integer halving means gold 7 gives a lower bound of 3, so the drop is drawn between
			// 3 and 7 before rounding.
			goldDrop = Mathf.RoundToInt(Util.Rand(gold * 1/2, gold));
		} else {
			// The weights sum to 123. Index 2 (32 of 123) pays gold, and index 4 (34 of 123) drops
			// nothing.
			int rand = Util.RateList(new int[]{20, 25, 32, 12, 34});
			switch (rand) {
			case 0:
				Stage.a.AddItem(Stage.a.GetUIPosition(position), 0, 0.0f, 0);
				break;
			case 1:
				Stage.a.AddItem(Stage.a.GetUIPosition(position), 0, 0.0f, -1);
				break;
			case 2:
				goldDrop = Mathf.RoundToInt(Util.Rand(gold * 1/2, gold));
				break;
			case 3:
				Stage.a.AddItem(Stage.a.GetUIPosition(position), 13, 0.0f, -1);
				break;
			default:
				break;
			}
		}

		// Gold is added straight to the player rather than dropped, and only when positive.
		if (goldDrop > 0) {
			Player.a.gold += goldDrop;
			Player.a.getGoldNum += goldDrop;
			Player.a.Speak(string.Format(Res.GetString(29), goldDrop));
			Sound.Play("coin");

			// achievement
			GameCenter.a.AddAchievementProgress("gold", goldDrop);
		}

		// Masks the tileset entry at baseTile, so the cell changed is the spawn tile rather than
		// the monster's current position.
		Stage.a.tileset[(int)baseTile.x, (int)baseTile.z] &= 0x3FFFFF0F;

		// Destroy takes effect after the current frame, so the remaining lines still run on this
		// object.
		Destroy(gameObject);

		Player.SaveGameData();
		Sound.Play("pop");
		if (ai.bBoss) {
			Stage.a.bossIndex = 0;
		}
	}

	/// <summary>
	/// Setting fColor to 1.3 gives 0.3 seconds of full light before the fade begins. When time
	/// compression is above 1.1 and the player has no target, revealing a monster that was not yet
	/// showing stops the player's walk.
	/// </summary>
	public override void SetShow () {
		SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
		fColor = 1.3f;
		if (Stage.a.TimeCompress > 1.1f) {
			if (Player.a.target == null) {
				if (!bShowing) {
					Player.a.StopWalk();
				}
			}
		}
		bShowing = true;
	}

	public override bool bTargetable {
		get {
			return bShowing;
		}
	}

	/// <summary>
	/// While fColor is above 1.0, wall tiles at -x, -z and the diagonal are made transparent, and
	/// fColor falls by 1 per second. Below 1.0 it falls four times faster, so dimming from 1.0 to 0
	/// takes 0.25 seconds.
	/// </summary>
	protected override void OnUpdate () {
		ai.Control ();

		if (fColor > 1.0f) {
			if (Stage.a.GetTile(Mathf.RoundToInt(x-1), Mathf.RoundToInt(z)) == 0) {
				Block.GetBlock(Vector.Set(Mathf.RoundToInt(x-1), 0, Mathf.RoundToInt(z))).SetTransparent();
			}
			if (Stage.a.GetTile(Mathf.RoundToInt(x-1), Mathf.RoundToInt(z-1)) == 0) {
				Block.GetBlock(Vector.Set(Mathf.RoundToInt(x-1), 0, Mathf.RoundToInt(z-1))).SetTransparent();
			}
			if (Stage.a.GetTile(Mathf.RoundToInt(x), Mathf.RoundToInt(z-1)) == 0) {
				Block.GetBlock(Vector.Set(Mathf.RoundToInt(x), 0, Mathf.RoundToInt(z-1))).SetTransparent();
			}
			bShowing = true;
			fColor -= Time.deltaTime;
		} else if (fColor > 0.0f) {
			fColor -= Time.deltaTime * 4.0f;
			bChangeColor = true;
		}

		if (bChangeColor) {
			if (fColor < 1.0f) {
				SetColor(new Color(fColor, fColor, fColor, 1.0f));
			} else {
				SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));
			}
		}
	}
}
