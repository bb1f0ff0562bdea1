/*
 * A game scene that loads the stage prefab and wires three buttons to toggle the inventory with
 * equipment, the spell book and the pause menu. Escape also toggles the pause menu, and dragging
 * pans the camera while state is 1.
 */
using UnityEngine;
using Pelvato;

public class SceneMAIN : Pelvato.Scene
{
	bool bPauseButtonImage = true;
	public int state;
	float mapScale = 30;
	Camera playerCamera;
	CtrlButton btPause;
	GameObject mapLight;
	public GameObject _debugButton;
	
	Vector3 playerPos=new Vector3(0,0,0);
	Vector3 playerRot=new Vector3(0,0,0);
	
	public SceneMAIN()
	{
	}

	public void SetPause()
	{
		Stage.a.bPause = true;
	}

	public void SetResume()
	{
		Stage.a.bPause = false;
	}
	
	void DebugCode()
	{
	}

	public override void OnAwake()
	{
		
		Obj.Load("Prefabs/Stage");

		playerCamera = GameObject.Find("Player/Camera").GetComponent<Camera>();
		CtrlButton btn;
		btn = Obj.Find<CtrlButton>("invenButton");
		btn.x = g.hw;
		btn.y = -g.hh;
		btn.AddListener("OnPress",delegate(){ 
			ItemManager.a.inventory.bShowInventory=!ItemManager.a.inventory.bShowInventory;
			// Equipment copies the inventory's new value instead of flipping on its own, so the
			// two panels stay in step.
			ItemManager.a.equipment.bShow = ItemManager.a.inventory.bShowInventory;
		});
		btn = Obj.Find<CtrlButton>("skillButton");
		btn.x = -g.hw;
		btn.y = -g.hh;
		btn.AddListener("OnPress",delegate(){ 
			SpellBook.bShow=!SpellBook.bShow;
		});
		btn = Obj.Find<CtrlButton>("backButton");

		btn.x = -g.hw;
		btn.y = g.hh;
		btn.AddListener("OnRelease",delegate(){
			PauseMenu.bShow=!PauseMenu.bShow;
		});
	}

	public override bool OnKeyPress(KeyCode keycode)
	{
		if(keycode == KeyCode.Escape)
		{
      		PauseMenu.bShow=!PauseMenu.bShow;
		}
		// Returns true for every key, not only Escape.
		return true;
	}
	
	public override void OnDrag()
	{				
		if(state==1)
		{	
			// For example, mapScale 30 and a 60° field of view give 15 × tan 30° ≈ 8.66, so each
			// drag delta is divided by about 8.66.
			float len = mapScale/2f*Mathf.Tan(playerCamera.fieldOfView*0.5f*Mathf.Deg2Rad);
			playerCamera.transform.Translate(inputevent.dx/len,inputevent.dy/len,0);
		}
	}
	
	public override void OnUpdate()
	{
		if(Stage.a.bPause)
		{
			return;
		}
	}
}
