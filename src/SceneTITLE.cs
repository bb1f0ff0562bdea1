/*
 * Runs the title screen: OnStart sets sound flags, finds or creates the analytics object, starts
 * music and a camera drift, then InitButton labels the three save slots, places the class-select
 * widgets and fades the title and save panel in. Slot, trash and menu buttons get listeners only
 * in SetButtonEvent, which runs when the save panel's fade ends. A slot press goes to LoadGame,
 * which loads the saved game or opens class selection. Class buttons, built once from the class
 * CSV, share selectClass, animator and classData with the start button, which checks the unlock
 * stage before starting a new game.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using Pelvato;
using SimpleJSON;

public class SceneTITLE : Scene
{
	private int			  selectIdx;
	public	GameObject	  selectObj;
	public	GameObject	  saveObj;
	public	Text		  titleTxt;
	private CtrlButton[]  btnClass;
	private CtrlButton	  selectClass;
	/// <summary>
	/// Set once a saved game begins loading, so further slot presses are ignored.
	/// </summary>
	private bool		  bStartGame	= false;
	/// <summary>
	/// Rows of the "class-data" CSV; column 0 is the text key and texture name, 1 the required
	/// stage (-1 blocks start), 2 and 3 format arguments, 4 schools, 5 to 9 stats, 11 and 12
	/// highlighted stat indexes, 14 skill keys.
	/// </summary>
	private string[][]	  classData;
	private int			  selectClassIndex;
	/// <summary>
	/// Animator of the selected class button; replaced on each class click and driven by SetAni.
	/// </summary>
	private Animator	  animator;
	private Text		  classtext0;
	private Text		  classtext1;
	private Text		  classtext2;
	private CtrlButton	  startButton;
	
	/// <summary>
	/// Save file names indexed by slot 0 to 2, matching buttons btn0 to btn2 and trash0 to trash2.
	/// </summary>
	public static string[] gameSaveFile = new string[]{"GameSaveFile001", "GameSaveFile002", "GameSaveFile003"};
	/// <summary>
	/// Static, so it keeps its value across scene loads: only the first showing uses the long intro
	/// delays and initializes Game Center.
	/// </summary>
	public static bool	   bFirstShow	= true;
	
	void LoadGame(int idx)
	{
		if(bStartGame) return;
		
		// Stored before the existence check so the new-game path through SelectClass also knows
		// the chosen slot.
		Player.selectLoadSlotNumber = idx;
		if (FileIO.Exist(gameSaveFile[idx]))
		{
			bStartGame = true;
			LoadingScreen.On("MAIN");
		}
		else SelectClass();
	}
	
	public override bool OnKeyPress(KeyCode keycode)
	{
		if(keycode == KeyCode.Escape) Application.Quit();
		return true;
	}
	
	void SetAni()
	{
		animator.SetBool ("bWalk", true);
	}
	
	void SelectClass()
	{
		selectObj.SetActive(true);
		saveObj.SetActive(false);
		
		// Class buttons are built only on the first call; later calls just clear the info texts
		// and hide the start button.
		if(btnClass == null)
		{
			titleTxt.text = Res.GetString("selectclass");
			titleTxt.y = g.hh - 14;
			startButton.bHide = true;
			classData = CSVReader.SplitCsvGrid("class-data");
			btnClass = new CtrlButton[classData.Length];
			for(int i = 0; i < classData.Length; i++)
			{
				btnClass[i] = Obj.Load<CtrlButton>("Prefabs/classbtn");
				// Buttons are spaced 53 units apart, so row 2 sits at -g.hw + 24 + 106 = -g.hw +
				// 130.
				btnClass[i].x = -g.hw + 24 + i * 53f;				
				btnClass[i].y = 17;
				
				GameObject quad		   = btnClass[i].GetChild("Quad");
				// Each button gets its own 256×256 render texture, filled by its child camera and
				// shown on its Quad.
				RenderTexture rt	   = new RenderTexture(256, 256, 0);				
				rt.Create();

				Renderer r = btnClass[i].GetChild("Box001").GetComponent<Renderer>();
				r.material.mainTexture = (Texture2D)Resources.Load("Equips/" + classData[i][0]);
				quad.GetComponent<MeshRenderer>().material.mainTexture = rt;
				
				Camera _camera		   = btnClass[i].GetChild("Camera").GetComponent<Camera>();
				_camera.targetTexture = rt;
				
				Text t		 = btnClass[i].GetChild<Text>();
				t.text		 = Res.GetString(classData[i][0]);
				if(Res.lang == 2) t.SetScale(0.9f);
				// The row index is stored as the object name so the click handler can parse it
				// back from Control.eventObject.
				btnClass[i].name			= i.ToString();
				btnClass[i].SetColor(Util.Color(0xff808080));
				btnClass[i].transform.parent = GameObject.Find("select/menu").transform;
				
				btnClass[i].AddListener("OnClick", () =>
				{
					// Restores the previous selection's color, camera background and walk flag
					// before highlighting the new one.
					if(selectClass != null)
					{
						selectClass.SetColor(Util.Color(0xff808080));
						animator.SetBool("bWalk", false);
						Camera cam = selectClass.GetComponentInChildren<Camera>();
						cam.backgroundColor = Util.Color(0xff5e5e5e);
					}
					
					selectClass = Control.eventObject.GetComponent<CtrlButton>();
					selectClass.SetColor(Util.Color(0xffffffff));
					Camera camera = selectClass.GetComponentInChildren<Camera>();
					camera.backgroundColor = Util.Color(0xffbbbbbb);
					
					animator = selectClass.GetComponentInChildren<Animator>();
					
					selectClassIndex = int.Parse(Control.eventObject.name);
					classtext0.text = Res.GetString(24);
					// Lists five stats labeled by strings 96 to 100 with values from columns 5 to
					// 9; a stat whose index equals column 11 or 12 is shown in yellow.
					for(int j = 0; j < 5; j++)
					{
						classtext0.text += " ";
						if(int.Parse(classData[selectClassIndex][11]) == j || int.Parse(classData[selectClassIndex][12]) == j)
							classtext0.text += "<color=yellow>";
						else
							classtext0.text += "<color=white>";
						classtext0.text += Res.GetString(96 + j) + ":" + classData[selectClassIndex][5 + j] + "</color>\n";
					}
					
					// The class is unlocked once the best reached stage is at least the value in
					// column 1.
					if(Player.GetGameSetup("maxstage").AsInt >= int.Parse(classData[selectClassIndex][1]))
					{
						classtext2.text = string.Empty;
						
						string schoolTmp = string.Empty;
						foreach(int school in Util.StringToIntArray(classData[selectClassIndex][4]))
						{
							// A -1 school replaces everything gathered so far with string 59 plus
							// a space and ends the loop.
							if(school == -1) { schoolTmp = Res.GetString(59) + " "; break; }
							schoolTmp += Spell.GetSchoolName(school) + ",";	
						}
						// Drops the last character, which is the trailing comma or the space after
						// string 59.
						schoolTmp = schoolTmp.Substring(0, schoolTmp.Length - 1);
						
						string skillTmp = string.Empty;
						foreach(string s in classData[selectClassIndex][14].Split(','))
							skillTmp += Res.GetString(s) + ",";
						skillTmp = skillTmp.Substring(0, skillTmp.Length - 1);
						
						classtext1.text = string.Format(Res.GetString(23)
							,classData[selectClassIndex][2]
							,classData[selectClassIndex][3]
							,schoolTmp
							,skillTmp
						);
						startButton.bHide = false;
						// The walk animation starts 0.1 seconds later through SetAni, called by
						// name.
						Invoke("SetAni", 0.1f);
					}
					else
					{
						// Locked class: no start button, and string 72 shows the required stage
						// next to the current best.
						startButton.bHide = true;
						classtext1.text = string.Empty;
						classtext2.text = string.Format(Res.GetString(72), int.Parse(classData[selectClassIndex][1]), Player.GetGameSetup("maxstage").AsInt);
					}
				});
			}
		}
		else
		{
			startButton.bHide = true;
			classtext0.text = string.Empty;
			classtext1.text = string.Empty;
			classtext2.text = string.Empty;
		}
	}
	
	void DeleteGame(int idx)
	{
		// The deletion runs only after the player confirms in a yes/no popup.
		SimplePopup.Make(Res.GetString(48), ButtonType.YES_NO,
		() => {
			FileIO.Delete(gameSaveFile[idx]);
			JSONNode gamelist = Player.LoadGameList(true);
			// The slot's entry in the game list is reset to the empty-slot text and saved, then
			// the slot label is refreshed from it.
			gamelist["saveslot" + idx] = Res.GetString("emptyslot");
			gamelist.SaveToFile("dx_gameSaveFile");
			CtrlButton slotbtn = Obj.Find<CtrlButton>("btn" + idx);
			Text slottxt		 = slotbtn.GetChild<Text>();
			slottxt.text		 = gamelist["saveslot" + idx];
		},
		null
		);
	}
	
	void SelectSlot()
	{
		// Returns to the slot panel and resets the selected button's look; selectClass itself
		// stays set.
		if(selectClass != null)
		{
			selectClass.SetColor(Util.Color(0xff808080));
			Camera cam = selectClass.GetComponentInChildren<Camera>();
			cam.backgroundColor = Util.Color(0xff5e5e5e);
		}
		
		selectObj.SetActive(false);
		saveObj.SetActive(true);
	}
	
	void SetButtonEvent()
	{
		// Wired only after the save panel has faded in, so slots cannot be pressed during the
		// intro.
		Obj.Find<CtrlButton>("btn0").AddListener("OnRelease", () => {
			LoadGame(0);
		});
		Obj.Find<CtrlButton>("btn1").AddListener("OnRelease", () => {
			LoadGame(1);
		});
		Obj.Find<CtrlButton>("btn2").AddListener("OnRelease", () => {
			LoadGame(2);
		});
		
		Obj.Find<CtrlButton>("trash0").AddListener("OnRelease", () => {
			DeleteGame(0);
		});
		Obj.Find<CtrlButton>("trash1").AddListener("OnRelease", () => {
			DeleteGame(1);
		});
		Obj.Find<CtrlButton>("trash2").AddListener("OnRelease", () => {
			DeleteGame(2);
		});
		
		Obj.Find<CtrlButton>("save/ranking").AddListener("OnRelease", () => {
			RankList.bShow = !RankList.bShow;
		});
		Obj.Find<CtrlButton>("save/achieve").AddListener("OnRelease", () => {
			GameCenter.a.ShowAchievementUI();
		});
		Obj.Find<CtrlButton>("save/info").AddListener("OnRelease", () => {
			CreditBox.bShow = !CreditBox.bShow;
		});
		Obj.Find<CtrlButton>("save/facebook").AddListener("OnRelease", () => {
			Application.OpenURL("https://www.facebook.com/gamestudio.page");
		});
		
		// Shows a notice while Stage.bMaxStage is set; pressing OK clears the flag.
		if(Stage.bMaxStage)
			SimplePopup.Make(Res.GetString(58), ButtonType.OK, () => { Stage.bMaxStage = false; }, null);
	}
	
	void InitButton()
	{
		JSONNode gamelist = Player.LoadGameList(true);
		
		for(int i = 0; i < 3; i++)
		{
			CtrlButton slotbtn = Obj.Find<CtrlButton>("btn" + i);
			Text slottxt		 = slotbtn.GetChild<Text>();
			slottxt.text		 = gamelist["saveslot" + i];
		}
		
		CtrlButton selectbtn = GameObject.Find("select/Button").GetComponent<CtrlButton>();
		selectbtn.x			 = -g.hw;
		selectbtn.y			 = g.hh;
		selectbtn.AddListener("OnRelease", () => {
			SelectSlot();
		});
		
		classtext0 = GameObject.Find("select/class0").GetComponent<Text>();
		classtext1 = GameObject.Find("select/class1").GetComponent<Text>();
		classtext2 = GameObject.Find("select/class2").GetComponent<Text>();
		
		classtext0.x = -g.hw + 5;
		classtext0.y = -g.hh + 54;
		classtext1.x = -g.hw + 55;
		classtext1.y = -g.hh + 54;
		classtext2.x = -g.hw + 55;
		classtext2.y = -g.hh + 54;
		
		startButton = GameObject.Find("select/start").GetComponent<CtrlButton>();
		startButton.y = -g.hh + 21;
		startButton.x = g.hw - 37;
		startButton.AddListener("OnRelease", () => {
			// Checks in order: no class chosen (string 11), column 1 is -1 (string 12), stage too
			// low (string 72); only then is the class stored and the main scene loaded.
			if(selectClass == null)
				SimplePopup.Make(Res.GetString(11), ButtonType.OK, null, null);
			else
			{
				int index = int.Parse(selectClass.name);
				if(int.Parse(classData[index][1]) == -1)
					SimplePopup.Make(Res.GetString(12), ButtonType.OK, null, null);
				else if(Player.GetGameSetup("maxstage").AsInt < int.Parse(classData[index][1]))
					SimplePopup.Make(string.Format(Res.GetString(72), int.Parse(classData[index][1]), Player.GetGameSetup("maxstage").AsInt), ButtonType.OK, null, null);
				else
				{
					Player.classIndex = index;
					LoadingScreen.On("MAIN", 0);
				}
			}
		});
		CtrlScriptDownload.scriptVer = GameObject.Find("script").GetComponent<Text>();
		CtrlScriptDownload.scriptVer.x = -g.hw;
		CtrlScriptDownload.scriptVer.y = -g.hh;
		CtrlScriptDownload.scriptVer.text = "ver." + CurrentBundleVersion.version;
		// The script version is appended only when the game list has a "scriptver" entry.
		if(gamelist["scriptver"] != null)
			CtrlScriptDownload.scriptVer.text += "(script ver." + gamelist["scriptver"] + ")";
		
		selectObj.SetActive(false);
		
		if(bFirstShow)
		{
			GameObjectExtension.AddTween(Obj.Find("imgtitle"), 
				new TweenDelay(1.8f).
				Next (
					new TweenColor(new Color(0.4f, 0.4f, 0.4f, 0.8f), 1),
					new TweenMoveTo(0, 32, 150, 0.7f)
				)
			);
			
			// The panel is made transparent at once, waits 2.1 seconds, fades in over 0.5 seconds,
			// and its end event calls SetButtonEvent.
			GameObjectExtension.AddTween(Obj.Find("save"),
				new TweenAlpha(0, 0).
				Next (
					new TweenDelay(2.1f).
					Next (
						new TweenAlpha(1, 0.5f)
						.EndEvent((p) => SetButtonEvent())
					)
				)
			);
			
			// Game Center Initialize
			GameCenter.a.Initialize();
			bFirstShow = false;
		}
		else
		{
			// Later showings use the same tweens with shorter delays of 0.2 and 0.5 seconds.
			GameObjectExtension.AddTween(Obj.Find("imgtitle"), 
				new TweenDelay(0.2f).
				Next (
					new TweenColor(new Color(0.4f, 0.4f, 0.4f, 0.8f), 1),
					new TweenMoveTo(0, 32, 150, 0.7f)
				)
			);
			
			GameObjectExtension.AddTween(Obj.Find("save"),
				new TweenAlpha(0, 0).
				Next (
					new TweenDelay(0.5f).
					Next (
						new TweenAlpha(1, 0.5f)
						.EndEvent((p) => SetButtonEvent())
					)
				)
			);	
		}
	}
	
	public override void OnStart()
	{
		Sound.bMute			 = false;
		Sound.bBg			 = Player.GetGameSetup("music").AsBool;
		// The effect flag is set to the opposite of the "sound" setting.
		Sound.bEffect		 = !Player.GetGameSetup("sound").AsBool;
		
		// Reuses an existing "GAv4" object, only refreshing its bundle version; otherwise loads
		// the prefab and starts a session.
		if(GameObject.Find("GAv4") == null)
		{
			Player.gav3			 = Obj.Load("Prefabs/GAv4").GetComponent<GoogleAnalyticsV4>();
			Player.gav3.name		 = "GAv4";
			Player.gav3.bundleVersion = CurrentBundleVersion.version;
			Player.gav3.StartSession();
		}
		else
		{
			Player.gav3			 = GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>();
			Player.gav3.bundleVersion = CurrentBundleVersion.version;
		}
		
		Sound.Stop();
		Sound.PlayBg("s01");
		
		// 저작권표시
		Text text			 = Obj.Find<Text>("copyright");
		text.x				 = g.hw - 1;
		text.y				 = -g.hh;
		
		GameObject cameraObj	 = GameObject.Find("Camera");		
		GameObjectExtension.AddTween(cameraObj, new TweenMove(cameraObj.transform.position.x, cameraObj.transform.position.y, cameraObj.transform.position.z + 1, 3).Repeat(-1));
		InitButton();
	}
}
