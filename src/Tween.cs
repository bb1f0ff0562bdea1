/*
 * Typed base that adds start, end and current values, which Swap exchanges.
 */
using UnityEngine;


public abstract class Tween<T> : Tween
{
	
	protected T _start;
	protected T _end;
	protected T _current;
	
	
	
	public Tween(float del, Tween.EasingFunction easeType) : base(del, easeType) {}
	
	
	
	
	
	public override void Swap()
	{
		T temp 	= _end;
		_end 	= _start;
		_start 	= temp;
	}
}
