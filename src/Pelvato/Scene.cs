/*
 * Scene is an abstract Control that acts as the one active scene. It publishes itself through the
 * static accessor and Obj.scene, keeps a list of Controls, and each frame sorts that list by z and
 * dispatches key and touch input through it. Touch positions are mapped from screen pixels to
 * camera-centred units and wrapped in InputEvents that are kept parallel to Input.touches. Press,
 * release and move handlers walk the controls in order until a control with EnableTrans false
 * takes the event. A second touch adds a zoomEvent at the midpoint of two touches. Subclasses hook
 * in through OnAwake and OnUpdate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Pelvato
{
	public abstract class Scene : Control
	{
		AndroidJavaClass _s_activity  = null;
		public AndroidJavaClass activity {
			get {
				// The Java class is created once, after attaching the current thread to the JVM,
				// and then reused.
				if( _s_activity == null){
					AndroidJNI.AttachCurrentThread();
					_s_activity = new AndroidJavaClass( "com.obvevia.androidaddon.Main");
				}
				return _s_activity;
			}
		}

		virtual public void OnUpdate(){}

		/// <summary>
		/// Created in Awake, so adding controls before Awake has run throws.
		/// </summary>
		private List<Control> ctrlList;

		public bool bPause = false;
		private static Scene _Inst = null;

		public InputEvent currentEvent = null;
		public InputEvent zoomEvent = null;
		static public Scene a {get{return _Inst;}}

		/// <summary>
		/// Reused scratch vector; Vector2 is a struct, so callers get their own copy of the result.
		/// </summary>
		Vector2 tempVec = new Vector2();

		void OnDestroy()
		{
			_Inst = null;
		}

		void Awake()
		{
			// The instance and Obj.scene are set before OnAwake, so subclass setup can already
			// reach Scene.a.
			_Inst = this;
			Obj.scene = this;
			Application.targetFrameRate = 60; 
			ctrlList = new List<Control>();
			
			OnAwake();
		}

		override public float width { get { return Obj.mainCamera.GetWidth();}}
		override public float height { get { return Obj.mainCamera.GetHeight();}}

		public static void NextScene(string scenename)
		{
			Application.LoadLevel(scenename);
		}
		
		private List<InputEvent> inputevent_touch = new List<InputEvent>();
		
		/// <summary>
		/// Removes the camera viewport offset, scales to full-screen pixels, maps to -1..1 and
		/// multiplies by the half-extent of the orthographic view. With Screen.width 800, a full
		/// viewport and x 600, the result is 0.5 × orthographicSize × aspect. The result is
		/// relative to the camera centre; the camera's own position is not added.
		/// </summary>
		private Vector2 GetScenePosfromScreen( float _x, float _y)
		{
			_x = (_x-Obj.mainCamera.rect.x*Screen.width)/Obj.mainCamera.rect.width;
			tempVec.x = Obj.mainCamera.orthographicSize * Obj.mainCamera.aspect*(_x*2/Screen.width-1);
			_y = (_y-Obj.mainCamera.rect.y*Screen.height)/Obj.mainCamera.rect.height;
			tempVec.y = Obj.mainCamera.orthographicSize*(_y*2/Screen.height-1);
			return tempVec;
		}

		/// <summary>
		/// Sorts ascending by z, so lower z is reached first. Differences are scaled by 1000 and
		/// truncated, so z 1.5 against 1.2 gives 300, while z values closer than 0.001 compare as
		/// equal.
		/// </summary>
		private int CtrlSort(Control p1, Control p2)
		{
			return (int)((p1.z - p2.z)*1000);
		}
		
		private void EventPress(InputEvent ie)
		{
			currentEvent = ie;
			foreach(Control c in ctrlList) {
				// eventObject is set before the bounds test, so the handler can read which control
				// is being handled.
				Control.eventObject = c.gameObject;
				if(c.IsBound(ie.x, ie.y)){
					c._OnPress();
					// A control with EnableTrans true lets the event pass on to controls after it
					// in the list.
					if(c.EnableTrans == false)
						break;
				}
			}
			
		}
		
		private void EventRelease( InputEvent ie)
		{
			currentEvent = ie;
			foreach(Control c in ctrlList) {
					Control.eventObject = c.gameObject;
					if(c.IsBound(ie.x,ie.y)){
						c._OnRelease();
				        c._OnOut();
						if(c.EnableTrans == false)
							break;
					}
			}
		}
		
		bool bPressButton= false;
		
		private void EventMouseMove( InputEvent ie)
		{	
			currentEvent = ie;
			// Drag mode: hit controls get _OnDrag, and controls the point has left get _OnOut
			// without ending the walk.
			if(bPressButton)
			{
				foreach(Control c in ctrlList) {
					Control.eventObject = c.gameObject;
					if(c.IsBound(ie.x,ie.y)){
						c._OnDrag();
						if(c.EnableTrans == false)
							break;
					}
					else if(c.bOver)
					{
						c._OnOut();
					}
				}
			}else{
				foreach(Control c in ctrlList) {
					Control.eventObject =  c.gameObject;
					if(c.IsBound(ie.x,ie.y)){
						// Hover mode: the walk stops only where a non-transparent control changes
						// state. Controls already hovered do not stop it.
						if(c.bOver == false){
							c._OnOver();
							if(c.EnableTrans == false)
								break;
						}
					}else{
						if(c.bOver){
					       	c._OnOut();
							if(c.EnableTrans == false)
								break;
						}
					}
				}
			}
		}

		public void EventKeyPress(KeyCode keycode)
		{
			foreach(Control c in ctrlList)
			{
				Control.eventObject = c.gameObject;
				// Hidden controls are skipped, and the first control whose OnKeyPress returns true
				// consumes the key.
				if(c.bHide == false && c.OnKeyPress(keycode))
					break;
			}
		}

		void Update()
		{	
			// Re-sorted every frame so that z changes made since the last frame take effect.
			ctrlList.Sort(CtrlSort);
			
			if(Input.anyKeyDown){
				foreach(KeyCode k in Enum.GetValues(typeof(KeyCode)))
					if(Input.GetKeyDown(k))
						EventKeyPress(k);
			}
					
		if (Input.touches.Length > 0)
			{
				// i indexes Input.touches and j indexes inputevent_touch. This relies on both
				// lists staying in the same order.
				int j = 0;
				int i = 0;
				for (i = 0; i < Input.touches.Length; i++)
				{
					switch (Input.touches[i].phase)
					{
					case TouchPhase.Began:
  					InputEvent ie = new InputEvent();
					inputevent_touch.Add(ie);
						ie.SetPos(GetScenePosfromScreen(Input.touches[i].position.x, Input.touches[i].position.y));
						ie.type = InputEvent.Event.PRESS;
						EventPress(ie);
						// j above 0 means an earlier touch is tracked, so the zoom centre becomes
						// the midpoint of event 0 and event j.
						if(j > 0)
						{
							zoomEvent = new InputEvent();
							zoomEvent.SetPos(Vector2.Lerp(inputevent_touch[0].position, inputevent_touch[j].position, .5f));
						}
						break;

					case TouchPhase.Canceled :
					case TouchPhase.Ended :
						if(inputevent_touch.Count == 0)
						{
							j--;
							break;
						}
						inputevent_touch[j].type = InputEvent.Event.RELEASE; 
						EventRelease(inputevent_touch[j]);
						inputevent_touch.RemoveAt(j);
						// j-- cancels the j++ below, because the next touch's event has moved down
						// into this index. With two events, when touch 0 ends, touch 1 is then
						// handled at index 0.
						j--;
						zoomEvent = null;
						break;
					default:
						if(inputevent_touch.Count == 0)
							break;
						// Once a touch moves or is held, later move events are sent as drags.
						bPressButton = true;
							
						inputevent_touch[j].type = InputEvent.Event.MOUSE_MOVE;
						inputevent_touch[j].SetPos(GetScenePosfromScreen(Input.touches[i].position.x, Input.touches[i].position.y), false);
						EventMouseMove(inputevent_touch[j]);
						// The zoom deltas subtract the two touches' dx/dy, and the order of
						// subtraction depends on which touch lies further right or up.
						if (zoomEvent != null)
						{
							if (inputevent_touch[0].x > inputevent_touch[j].x)
							{
								zoomEvent.dx = (inputevent_touch[j].dx - inputevent_touch[0].dx); 
							}
							else
							{
								zoomEvent.dx = (inputevent_touch[0].dx - inputevent_touch[j].dx);
							}
							if (inputevent_touch[0].y > inputevent_touch[j].y)
							{
								zoomEvent.dy = (inputevent_touch[j].dy - inputevent_touch[0].dy);
							}
							else
							{
								zoomEvent.dy = (inputevent_touch[0].dy - inputevent_touch[j].dy);
							}
						}
						break;
					}
					j++;
				}
			}
			else if (inputevent_touch != null)
				inputevent_touch.Clear();
		
			OnUpdate();
		}

		public void toast(string str){
			// Passes the string to the static Java method "toast" on the class returned by
			// activity.
			activity.CallStatic("toast", str);
		}

		
		public override float z {
			get { return 9000; }
		}

		/// <summary>
		/// The scene counts as covering every point.
		/// </summary>
		public override bool IsBound(float _x, float _y)
		{
			return true;
		}

		public void AddSceneControl(Control ctrl)
		{
			// Duplicate adds are ignored. Removing a control that is not in the list changes
			// nothing.
			if(ctrlList.Contains(ctrl) == false)
				ctrlList.Add(ctrl);
		}
		public void RemoveSceneControl(Control ctrl)
		{
			ctrlList.Remove(ctrl);
		}
}
	
	public static class SceneManagerExtension 
	{
		public static void AddCtrl(this Scene scene, Control ctrl)
		{
			scene.AddSceneControl(ctrl);
		}
		public static void RemoveCtrl(this Scene scene, Control ctrl)
		{
			scene.RemoveSceneControl(ctrl);
		}
	}

}
