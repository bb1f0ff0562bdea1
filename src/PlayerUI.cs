/*
 * A heads-up display that reads Player.a and Stage.a every frame. Update refreshes the HP, MP, FP
 * and XP gauges and their number labels, then Align moves the MP and FP groups to fit the new text
 * widths. It also toggles the pause overlay, turns the turn needle, outlines the current target
 * and shows time compression. Effect icons are buttons in a row under "effect": AddEffectIcon
 * appends one, and RemoveEffectIcon closes the status popup and packs the row again.
 */
using UnityEngine;
using Pelvato;

public class PlayerUI : Obj {

	/// <summary>
	/// Found in the scene on first access and never loaded, so it stays null when none exists.
	/// </summary>
	static PlayerUI _instance = null;
	public static PlayerUI a {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<PlayerUI>();
			}
			return _instance;
		}
	}


	private Gauge hp;
	private Gauge mp;
	private Gauge fp;
	private Gauge xp;
	private Gauge targetHP;
	private Text lvnum;
	private Text hpnum;
	private Text fpnum;
	private Text mpnum;
	private Text turnNum;
	private Text target;
	private Text timecomp;
	private Image needle;
	private Text strState;
	private BorderImage pauseImage;

	GameObject effectList;
	public void Init()
	{
		hp.SetValue (Player.a.hp / Player.a.maxhp);
		lvnum.text = "Lv." + Player.a.level;
		// HP and maximums are rounded up for display, MP is rounded down, and FP is capped at its
		// maximum.
		hpnum.text = "" + Mathf.Ceil(Player.a.hp) + '/' + Mathf.Ceil(Player.a.maxhp);
		mpnum.text = "" + Mathf.FloorToInt(Player.a.mp) + '/' + Mathf.Ceil(Player.a.maxmp);
		fpnum.text = "" + Mathf.Ceil(Mathf.Min (Player.a.fp, Player.a.maxfp)) + '/' + Mathf.Ceil(Player.a.maxfp);

		Align ();
	}

	public void AddEffectIcon(string _str)
	{
		GameObject obj = new GameObject (_str);
		CtrlButton button = obj.AddComponent<CtrlButton> ();
		obj.AddComponent<SpriteRenderer> ();
		button.SetImage ("Icons/effecticon", _str);
		button.AddListener ("OnPress", delegate {
			StatusInfo.Make (Control.eventObject.name, Control.eventObject.transform.position.x , Control.eventObject.transform.position.y + 13);});
		
		button.AddListener ("OnOut", delegate {StatusInfo.Remove ();});
		
		// Each new icon goes 16 units to the right of the last one, placed by the current child
		// count.
		button.x = -g.hw+ 9+ effectList.transform.childCount * 16;
		button.y = -g.hh + 35; 
		button.z = 250;
		button.transform.parent = effectList.transform;

	}

	public void RemoveEffectIcon(string _str)
	{
		GameObject obj = GetChild (_str);
		if (obj) {
			StatusInfo.Remove();
			Destroy (obj);
		}

		// Destroy takes effect only at the end of the frame, so the removed button is still found
		// here and must be skipped.
		int i = 0;
		foreach (var button in effectList.GetComponentsInChildren<CtrlButton>())
		{
			if (button.gameObject != obj)
			{
				button.x = -g.hw+ 9+ i * 16; 
				i ++;
			}
		}
	}

	public override void OnAwake ()
	{
		hp = GetChild<Gauge> ("HP");
		mp = GetChild<Gauge> ("MP");
		fp = GetChild<Gauge> ("FP");
		xp = GetChild<Gauge> ("XP");
		lvnum = GetChild<Text>("level");
		hpnum = GetChild<Text>("HPNum");
		fpnum = GetChild<Text> ("FPNum");
		mpnum = GetChild<Text> ("MPNum");
		target = GetChild<Text> ("Target");
		timecomp = GetChild<Text> ("TimeCompress");
		targetHP = target.GetChild<Gauge> ();
		
		needle = GetChild<Image> ("time1");
		effectList = GetChild ("effect");
		x = -g.hw;
		y = -g.hh + 17;
		z = 100;

		target.y = g.hh - 6;

		pauseImage = GetChild<BorderImage> ("pause");
		pauseImage.SetMeshScale (g.w, g.h - 19);
		pauseImage.y = 9.5f;
		pauseImage.bHide = true;
	}

	/// <summary>
	/// Positions follow text widths, so this must run after the numbers change. Init and Update
	/// call it.
	/// </summary>
	private void Align()
	{
		mp.x = hpnum.width + hpnum.x + 10;
		mpnum.x = mp.x + 5;

		fp.x = mpnum.width + mpnum.x + 10;
		fpnum.x = fp.x + 5;
	}

	Unit _cTarget;
	void Update()
	{
		hp.SetValue (Player.a.hp / Player.a.maxhp);
		hpnum.text = "" + Mathf.Ceil(Player.a.hp) + '/' + Mathf.Ceil(Player.a.maxhp);

		
		mp.SetValue (Player.a.mp / Player.a.maxmp);
		mpnum.text = "" + Mathf.FloorToInt(Player.a.mp) + '/' + Mathf.Ceil(Player.a.maxmp);

		
		fp.SetValue (Player.a.fp / Player.a.maxfp);
		float curFP = Mathf.Ceil(Mathf.Min (Player.a.fp, Player.a.maxfp));
		fpnum.text = "" + curFP + '/' + Mathf.Ceil(Player.a.maxfp);
		Align ();
		// Full FP uses one colour, 2 or less uses another, and anything else uses a third.
		if (curFP >= Mathf.Ceil (Player.a.maxfp))
			fpnum.color = Util.Color (0xFFFFFF00);
		else if (curFP <= 2)
			fpnum.color = Util.Color (0xFFFF0000);
		else
			fpnum.color = Util.Color (0xFFFFFFFF);

		xp.SetValue (Player.a.xp / Player.a.maxxp);

		pauseImage.bHide = !Stage.a.bPause;

		// Only the fractional part of the turn moves the needle, so a turn of 3.25 gives 90
		// degrees.
		needle.SetRotate(Player.a.turn%1 * 360);

		if (Player.a.target)
		{
			if (Player.a.target as Monster)
			{
				Monster temp = Player.a.target as Monster;
				// When the target changes, the old target's outline is reset before the new one is
				// recorded.
				if (_cTarget != Player.a.target)
				{
					if (_cTarget != null)
						_cTarget.SetOutineColor(Util.Color(0xff000000));

					_cTarget = Player.a.target;
					target.bHide = false;

					target.text = temp.name;
					// The HP gauge sits just right of the name, so it moves only when the name
					// changes.
					targetHP.x = target.width/2 + 7;
				}
				else
				{
					target.bHide = false;
				}

				targetHP.SetValue(temp.hp/temp.maxhp);
			}
			else
			{
				// A target that is not a monster gets the outline but no label.
				target.bHide = true;
				if (_cTarget != Player.a.target)
				{
					if (_cTarget != null)
						_cTarget.SetOutineColor(Util.Color(0xff000000));

					_cTarget = Player.a.target;
				}
				
			}
			_cTarget.SetOutineColor(Util.Color(0xFFFF8800));
		}
		else
		{
			target.bHide = true;
			// _cTarget is not cleared here, so this reset repeats every frame while there is no
			// target.
			if (_cTarget != null)
				_cTarget.SetOutineColor(Util.Color(0xff000000));
		}


		// Shown only above 1.1. The "#.#" format prints 2 as "2" and 1.5 as "1.5".
		if (Stage.a.TimeCompress > 1.1f)
			timecomp.text = string.Format("Time x {0:#.#}", Stage.a.TimeCompress);
		else
			timecomp.text = string.Empty;

	}




}
