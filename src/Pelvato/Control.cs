using UnityEngine;
using System.Collections.Generic;
using Pelvato;

namespace Pelvato
{
	public delegate void DeleGateEvent();

	/// <summary>
	/// An object that takes input. It registers with the scene when it starts; the scene calls the
	/// _On* methods, which call the virtual handler and then the listeners added under that
	/// event's name. A release that has not moved since the press is also a click.
	/// </summary>
	public class Control : Obj
	{
		public static GameObject eventObject = null;
		public bool EnableTrans = false;
		public bool bOver = false;
		bool bPressed = false;
		Dictionary<string, List<DeleGateEvent>> listeners = new Dictionary<string, List<DeleGateEvent>>();

		public InputEvent inputevent { get { return scene != null ? scene.currentEvent : null; } }

		void Start()
		{
			if (scene != null) scene.AddCtrl(this);
			OnStart();
		}

		void OnDestroy()
		{
			if (scene != null) scene.RemoveCtrl(this);
		}

		public void AddListener(string name, DeleGateEvent e)
		{
			if (!listeners.ContainsKey(name)) listeners[name] = new List<DeleGateEvent>();
			listeners[name].Add(e);
		}

		void Fire(string name)
		{
			List<DeleGateEvent> list;
			if (listeners.TryGetValue(name, out list))
				foreach (DeleGateEvent e in list.ToArray()) e();
		}

		public virtual bool IsBound(float _x, float _y)
		{
			return !bHide && _x > left && _x < right && _y > bottom && _y < top;
		}

		public virtual void OnPress() {}
		public virtual void OnRelease() {}
		public virtual void OnClick() {}
		public virtual void OnDrag() {}
		public virtual void OnOver() {}
		public virtual void OnOut() {}
		public virtual bool OnKeyPress(KeyCode keycode) { return false; }

		public void _OnPress()
		{
			bPressed = true;
			OnPress();
			Fire("OnPress");
		}
		public void _OnRelease()
		{
			bool bClick = bPressed && inputevent != null && inputevent.bClickable;
			bPressed = false;
			OnRelease();
			Fire("OnRelease");
			if (bClick) {
				OnClick();
				Fire("OnClick");
			}
		}
		public void _OnDrag()
		{
			OnDrag();
			Fire("OnDrag");
		}
		public void _OnOver()
		{
			bOver = true;
			OnOver();
			Fire("OnOver");
		}
		public void _OnOut()
		{
			bOver = false;
			OnOut();
			Fire("OnOut");
		}
	}

	/// <summary>
	/// One touch in scene units. It stays clickable until it has moved further than CLICK_RANGE
	/// from where it began; dx and dy are the last move.
	/// </summary>
	public class InputEvent
	{
		public enum Event { PRESS, RELEASE, MOUSE_MOVE }
		const float CLICK_RANGE = 3f;

		public Event type;
		public float x, y, dx, dy;
		public bool bClickable = true;
		Vector2 start;

		public Vector2 position { get { return new Vector2(x, y); } }

		public void SetPos(Vector2 pos, bool bFirst = true)
		{
			if (bFirst) {
				start = pos;
				dx = dy = 0;
				bClickable = true;
			} else {
				dx = pos.x - x;
				dy = pos.y - y;
				if (Vector2.Distance(start, pos) > CLICK_RANGE) bClickable = false;
			}
			x = pos.x;
			y = pos.y;
		}
	}
}

public enum ButtonType { YES_NO = 0, OK = 1 }

/// <summary>
/// A control drawn by its sprite, which also gives its size. A locked button takes no input.
/// </summary>
public class CtrlButton : Control
{
	public bool bLock = false;

	SpriteRenderer sprite {
		get {
			SpriteRenderer r = GetComponent<SpriteRenderer>();
			return r != null ? r : gameObject.AddComponent<SpriteRenderer>();
		}
	}

	public override bool IsBound(float _x, float _y)
	{
		return !bLock && base.IsBound(_x, _y);
	}

	public void SetImage(string path)
	{
		sprite.sprite = Resources.Load<Sprite>(path);
	}

	public void SetImage(string sheet, string name)
	{
		sprite.sprite = Image.LoadMultiSprite(sheet, name);
	}
}
