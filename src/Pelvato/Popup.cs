using UnityEngine;
using Pelvato;

/// <summary>
/// A modal panel above everything with a text and OK (ButtonType.OK) or Yes and No
/// (ButtonType.YES_NO). A button calls its callback, if any, and closes the panel.
/// </summary>
public class SimplePopup : Control
{
	DeleGateEvent yes, no;

	public static SimplePopup Make(string text, ButtonType type, DeleGateEvent yes = null, DeleGateEvent no = null)
	{
		SimplePopup p = Obj.Load<SimplePopup>("Prefabs/UI/popup");
		p.GetChild<Text>("message").text = text;
		p.yes = yes;
		p.no = no;
		p.GetChild("ok").SetActive(type == ButtonType.OK);
		p.GetChild("yes").SetActive(type == ButtonType.YES_NO);
		p.GetChild("no").SetActive(type == ButtonType.YES_NO);
		return p;
	}

	public override void OnAwake()
	{
		foreach (string b in new string[] { "ok", "yes", "no" }) {
			CtrlButton button = GetChild<CtrlButton>(b);
			button.GetChild<Text>().text = Res.GetString(b);
			button.AddListener("OnRelease", b == "no" ? (DeleGateEvent)(() => Close(no)) : () => Close(yes));
		}
	}

	void Close(DeleGateEvent e)
	{
		Destroy(gameObject);
		if (e != null) e();
	}

	public override bool IsBound(float _x, float _y)
	{
		return true;
	}

	public override bool OnKeyPress(KeyCode keycode)
	{
		return true;
	}
}

namespace Pelvato
{
	/// <summary>
	/// The small panel an effect icon opens: the effect's name and the seconds it has left, unless
	/// it lasts as long as its cause (a duration of 1000 seconds or more).
	/// </summary>
	public class StatusInfo : Obj
	{
		static StatusInfo current = null;
		StatusEffect effect;
		Text text;

		public static void Make(string type, float px, float py)
		{
			Remove();
			current = Obj.Load<StatusInfo>("Prefabs/UI/statusinfo");
			current.SetPos(px, py, 3);
			current.effect = Player.a.GetComponent(System.Type.GetType(type)) as StatusEffect;
			current.text = current.GetChild<Text>("Text");
			current.Update();
		}

		public static void Remove()
		{
			if (current != null) Destroy(current.gameObject);
			current = null;
		}

		void Update()
		{
			if (effect == null) {
				Remove();
				return;
			}
			int left = effect.GetLeft();
			text.text = Res.GetString(effect.GetType().ToString()) + (left < 999 ? " " + Mathf.Max(left, 0) + "s" : string.Empty);
		}
	}

	/// <summary>
	/// A loading panel over the screen; the level loads after it has shown for n frames.
	/// </summary>
	public class LoadingScreen : Obj
	{
		string level;
		int frames;

		public static void On(string level, int n = 1)
		{
			LoadingScreen l = Obj.Load<LoadingScreen>("Prefabs/UI/loading");
			l.level = level;
			l.frames = n;
			l.GetChild<Text>("Text").text = Res.GetString("loading");
		}

		void Update()
		{
			if (frames-- <= 0) Scene.NextScene(level);
		}
	}
}
