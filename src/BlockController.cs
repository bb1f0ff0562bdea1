/*
 * Fades a block's highlight. SetShow restarts brightness at 1.3, and Update lowers it by elapsed
 * time, writing the color only once it drops below 1. The controller removes itself when
 * brightness falls under 0.4, which takes about 0.9 s, or when block.bShowing turns false.
 * SetTransparent drops alpha to 0.5, and alpha then rises back toward 1.
 */
using UnityEngine;

public class BlockController: MonoBehaviour {
	private Block block;

	private Renderer renderer;
	
	private float fTransparent	= 1f;
	private float fColor		= 1.3f;
	private bool bChangeColor;
	
	void Awake() {
		block = GetComponent<Block>();
		renderer = GetComponent<Renderer>();
	}
	public void SetTransparent() {
		fTransparent = 0.5f;
	}
	public void SetShow() {
		fColor = 1.3f;
	}

	void Update () {
		if(block.bShowing == false) {
			block.RemoveController();
			return;
		}
		bChangeColor = false;
		if(fColor >= 0.4f) {
			fColor -= Time.deltaTime;
			bChangeColor = true;
			block.bShowing= true;
		} else {
			block.bShowing = false;
			block.RemoveController();
			return;
		}
		
		if(fTransparent < 1f) {
			fTransparent += Time.deltaTime;
			bChangeColor = true;
		}
		
		if(bChangeColor) {
			if(fColor < 1f) {
				renderer.material.color = new Color(fColor, fColor, fColor, fTransparent);
			} else {
				renderer.material.color = new Color(1f, 1f, 1f, fTransparent);
			}
		}	
	}
}
