/*
 * Drag-to-scroll container that moves itself along one axis inside rect, keeps gliding after
 * release, and accepts a one-shot Move offset.
 */
using UnityEngine;

public class CtrlScroll : Pelvato.Control
{
	float	swift;
	public bool bVert;
	public Rect	rect;
	public bool bPress;

	/// <summary>
	/// rect.width and rect.height act as the right and upper limits, not as sizes.
	/// </summary>
	public override bool	IsBound( float _x , float _y ) {
		if (_x > rect.x && _x < rect.width && _y > rect.y && _y < rect.height)
			return true;
		return false;
	}
	
	void Swift(float _s) {
		if (bVert) {
			y += _s;
			// Keeps the content spanning rect.y to rect.height. When the content is shorter than
			// that range, the second check wins and aligns its top.
			if (bottom > rect.y)
				y -= bottom - rect.y;
			if (top < rect.height)
				y += rect.height - top;
		}
		else {
			x += _s;
			if (left > rect.x)
				x -= left - rect.x;
			else if (right < rect.width)
				x += rect.width - right;
		}
	}
	
	public override void OnDrag() {	
		bPress = true;
		if (bVert)
			swift = inputevent.dy;
		else
			swift = inputevent.dx;
		Swift(swift);
	}
	float movePos;
	/// <summary>
	/// The offset is applied once on the next Update and replaces inertia for that frame.
	/// </summary>
	public void Move(float _movePos) {
		movePos = _movePos;
	}
	public override void OnRelease() {
		bPress = false;
	}
	
	void Update() {
		if (movePos != 0) {
			Swift(movePos);
			movePos = 0;
		}
		else if (!bPress) {
			// After release the speed is capped at 10, then shrinks by 20 per second toward zero
			// and snaps to 0 once it is within one frame's step.
			if (swift > 10)
				swift = 10;
			else if (swift > Time.deltaTime*20)
				swift -= Time.deltaTime * 20;
			else if (swift < -10)
				swift = -10;
			else if (swift < -Time.deltaTime*20)
				swift += Time.deltaTime * 20;
			else
				swift = 0;

			if (swift != 0) {
				Swift(swift);
			}
		    
		}
	}
}
