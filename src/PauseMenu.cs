/*
 * A pause screen kept as a single instance. Setting bShow true finds one in the scene or loads the
 * prefab, and setting it false destroys it. OnStart hides the stage, fills the status text from
 * Player.a and Stage.a, and wires up the buttons.
 */
using UnityEngine;
using Pelvato;

public class PauseMenu : Control {

	static PauseMenu _instance = null;
	public static  bool bShow
	{
		set
		{
			if (value) {
				if (_instance == null) {
					if (_instance == null) {
						_instance = FindObjectOfType<PauseMenu>();
					}
					if (_instance == null) {
						_instance = Load<PauseMenu>("Prefabs/UI/PauseMenu");
					}
				}
			} else {
                // Closing is ignored once the player is dead, so the menu stays open.
                if (_instance != null && !Player.a.bDie)
                {
					Destroy (_instance.gameObject);
					_instance = null;
					// The stage is shown again only if the inventory is also hidden.
					if (Inventory.a.bHide)
						Stage.a.bHide = false;

				}
			}
		}

		get
		{
			return _instance != null;
		}
	}

	public static PauseMenu a
	{		
		get
		{		
			if (_instance == null) {
				_instance = FindObjectOfType<PauseMenu>();
			}
			if (_instance == null) {
				_instance = Load<PauseMenu>("Prefabs/UI/PauseMenu");
			}
			return _instance;
		}
	}

	public override bool OnKeyPress (KeyCode keycode)
	{
		if (keycode == KeyCode.Escape) {
			bShow = false;
		}
		return true;
	}

	public override bool IsBound (float _x, float _y)
	{
		// The top 16 units of the screen fall outside the menu, so input there is not taken by it.
		if (_y > g.hh-16)
			return false;

		return true;
	}

	public override void OnStart()
	{
		Stage.a.bHide = true;

		Text statusText = GetChild<Text>("Text");
		if (Res.lang == 2)
			statusText.SetScale(0.92f);
				
		statusText.text = string.Format(Res.GetString(61), Player.a.level, Res.GetString(Player.className), Stage.a.stageNum, Player.a.maxstage, (int)Player.a.turn, Player.a.travelRange,
		                                Player.a.getGoldNum, Player.a.eatFoodNum, Player.a.takeDamageNum, Player.a.slainMonsterNum, Player.a.openDoorNum, Player.a.brokeBoxNum);

		CtrlButton button = GetChild<CtrlButton>("soundon");
		button.AddListener ("OnRelease", delegate() {
			CreditBox.bShow = !CreditBox.bShow;
		});	

		button = GetChild<CtrlButton>("resume");
		button.AddListener ("OnRelease", delegate() {
			bShow = false;
		});

		// Resume is greyed out when the player is dead, because setting bShow false does nothing
		// then.
		if (Player.a.bDie)
			button.color = Util.Color (0xFF777777);

		button = GetChild<CtrlButton>("backmain");
		button.AddListener ("OnRelease", delegate() {
			// Leaving asks for confirmation first, and the "Leave" event is logged only for a
			// living player.
			SimplePopup.Make (Res.GetString(9), ButtonType.YES_NO, delegate() {
				if (!Player.a.bDie)
					Player.LogEvent("Leave");
				Sound.Stop();
				Scene.NextScene("Title");
			}, null);
		});

		button = GetChild<CtrlButton>("ranking");
		button.AddListener ("OnRelease", delegate() {
			RankList.bShow = !RankList.bShow;
		});

		button = GetChild<CtrlButton>("achieve");
		button.AddListener ("OnRelease", delegate() {
			GameCenter.a.ShowAchievementUI();	
		});
	}
}
