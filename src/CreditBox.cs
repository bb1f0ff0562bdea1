/*
 * Credits and settings panel with music and sound toggles that update their icons and save the
 * choice, two external links, and three language buttons. A language change reloads the title
 * scene after a yes/no confirmation. bShow loads or destroys the single instance, and both Escape
 * and the x button close it.
 */
using UnityEngine;
using Pelvato;

public class CreditBox : Pelvato.Control
{
	static CreditBox	_instance = null;

	public static bool bShow
	{
		get
		{
			return _instance != null;
		}
		set
		{
			if(value)	
			{
				if(_instance == null)
				{
					if(_instance == null)
						_instance = GameObject.FindObjectOfType<CreditBox>();
					if(_instance == null)
						_instance = Obj.Load<CreditBox>("Prefabs/UI/credit");
				}
			}
			else
			{
				if(_instance != null)
				{
					Destroy(_instance.gameObject);
					_instance = null;
				}
			}
		}
	}

	/// <summary>
	/// Returns true for every key, so no key passes through while the panel is open.
	/// </summary>
	public override bool OnKeyPress(KeyCode keycode) {
		if (keycode == KeyCode.Escape) {
			bShow = false;
		}
		return true;
	}

	public static CreditBox a
	{
		get
		{
			if(_instance == null)
				_instance	= GameObject.FindObjectOfType<CreditBox>();
			if(_instance == null)
				_instance = Obj.Load<CreditBox>("Prefabs/UI/PauseMenu");
			return _instance;
		}
	}
	
	/// <summary>
	/// Only points with y above g.hh - 16 fall outside, so the panel takes input from nearly the
	/// whole screen.
	/// </summary>
	public override bool	IsBound( float _x , float _y ) {
		if (_y > g.hh - 16)
			return false;
		return true;
	}
	
	public override void OnStart() {
		GetChild<CtrlButton>("x").AddListener("OnRelease",delegate(){
			bShow = false;
		});
		GetChild<CtrlButton>("mail").AddListener("OnRelease",delegate(){
			Application.OpenURL("mailto:support@studio.example");
		});
		GetChild<CtrlButton>("rate").AddListener("OnRelease",delegate(){
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
		});
		var txt = GetChild<Pelvato.Text>("Text");
		txt.text = Res.GetString(57);
		GetChild<CtrlButton>("musicon").AddListener("OnRelease",delegate(){
			// The pressed button is found from the event object because the delegate receives no
			// arguments.
			CtrlButton ctrl = Pelvato.Control.eventObject.GetComponent<CtrlButton>();
			Sound.bBg = !Sound.bBg;
			if (Sound.bBg) {
				ctrl.SetImage ("Sprites/musicon");
			} else {
				ctrl.SetImage ("Sprites/musicoff");
			}
			Player.SetGameSetup("music",Sound.bBg);
		});
		GetChild<CtrlButton>("soundon").AddListener("OnRelease",delegate(){
			CtrlButton ctrl = Pelvato.Control.eventObject.GetComponent<CtrlButton>();
			Sound.bEffect = !Sound.bEffect;
			if (Sound.bEffect) {
				ctrl.SetImage ("Sprites/soundon");
			} else {
				ctrl.SetImage ("Sprites/soundoff");
			}
			Player.SetGameSetup("sound", !Sound.bEffect);
		});
		// Sets both icons from the current settings before any press.
		if(Sound.bBg) {
			GetChild<CtrlButton>("musicon").SetImage ("Sprites/musicon");
		}
		else {
			GetChild<CtrlButton>("musicon").SetImage ("Sprites/musicoff");		
		}
		if(Sound.bEffect) {
			GetChild<CtrlButton>("soundon").SetImage ("Sprites/soundon");
		}
		else {
			GetChild<CtrlButton>("soundon").SetImage ("Sprites/soundoff");		
		}
		
		// The button for the current language is drawn white, and after a confirmed change the old
		// one turns grey and the new one white.
		for (int i = 0; i < 3; i++) {
			CtrlButton btn = GetChild<CtrlButton>("lang"+i);
			if (i == Res.lang) {
				btn.SetColor(Util.Color (0xFFFFFFFF));
			}
			btn.AddListener("OnRelease",delegate(){
				// The index comes from the button name after its four-letter prefix, so "lang2"
				// gives 2. The loop variable can't be used here, because every closure shares it
				// and it is 3 once the loop ends.
				int tempsel = int.Parse(Pelvato.Control.eventObject.name.Substring(4));
				if (Res.lang != tempsel) {
					SimplePopup.Make(Res.GetString("langwarn"+tempsel), ButtonType.YES_NO,delegate(){
						GetChild<CtrlButton>("lang"+Res.lang).SetColor(Util.Color (0xFF6A6A6A));
						Res.lang = tempsel;
						GetChild<CtrlButton>("lang"+Res.lang).SetColor(Util.Color (0xFFFFFFFF));
						Sound.Stop();
						// Stops sound and loads the title scene after the new language is set.
						Pelvato.Scene.NextScene("Title");
					});
				}
			});
		}
	}
}
