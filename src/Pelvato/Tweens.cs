using UnityEngine;
using System.Collections.Generic;
using Pelvato;

/// <summary>
/// A change of one property of a GameObject over duration seconds, frame by frame. When it ends
/// (after Repeat runs, -1 for ever) its EndEvent is called and the tweens given to Next start.
/// </summary>
public abstract class Tween
{
	public delegate float EasingFunction(float start, float end, float value);
	public delegate void TweenEvent(object[] a);

	public static EasingFunction linear = (s, e, v) => s + (e - s) * v;
	/// <summary>
	/// Overshoots the end and settles on it.
	/// </summary>
	public static EasingFunction spring = (s, e, v) => s + (e - s) * (1 - Mathf.Cos(v * Mathf.PI * 2.5f) * (float)System.Math.Exp(-5 * v));

	protected float duration;
	protected EasingFunction easing;
	protected GameObject target;
	float time;
	int repeat = 1;
	int count;
	List<Tween> next = new List<Tween>();
	TweenEvent endEvent;

	public Tween(float del, EasingFunction easeType)
	{
		duration = del;
		easing = easeType ?? linear;
	}

	public Tween Next(params Tween[] tweens)
	{
		next.AddRange(tweens);
		return this;
	}

	public Tween Repeat(int n)
	{
		repeat = n;
		return this;
	}

	public Tween EndEvent(TweenEvent e)
	{
		endEvent = e;
		return this;
	}

	public virtual void Swap() {}

	/// <summary>
	/// Reads the start value from the target.
	/// </summary>
	protected abstract void Begin();
	/// <summary>
	/// Sets the target to the eased fraction f of the change.
	/// </summary>
	protected abstract void Apply(float f);

	internal void Start(GameObject go)
	{
		target = go;
		time = 0;
		Begin();
	}

	/// <summary>
	/// Returns the tweens that start because this one ended, or null while it runs.
	/// </summary>
	internal List<Tween> Step(float dt)
	{
		time += dt;
		if (time < duration) {
			Apply(easing(0, 1, time / duration));
			return null;
		}
		Apply(easing(0, 1, 1));
		if (repeat < 0 || ++count < repeat) {
			time = 0;
			return null;
		}
		if (endEvent != null) endEvent(new object[] { target });
		return next;
	}

	protected static List<Component> Painted(GameObject go)
	{
		List<Component> list = new List<Component>(go.GetComponentsInChildren<TextMesh>());
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
			if (r.GetComponent<TextMesh>() == null) list.Add(r);
		return list;
	}
	protected static Color GetColor(Component c)
	{
		if (c is TextMesh) return ((TextMesh)c).color;
		if (c is SpriteRenderer) return ((SpriteRenderer)c).color;
		return ((Renderer)c).material.color;
	}
	protected static void SetColor(Component c, Color color)
	{
		if (c is TextMesh) ((TextMesh)c).color = color;
		else if (c is SpriteRenderer) ((SpriteRenderer)c).color = color;
		else ((Renderer)c).material.color = color;
	}
}

namespace Pelvato
{
	/// <summary>
	/// Runs the tweens of its GameObject.
	/// </summary>
	public class TweenRunner : MonoBehaviour
	{
		List<Tween> tweens = new List<Tween>();

		public void Add(Tween t)
		{
			tweens.Add(t);
			t.Start(gameObject);
		}

		public void Kill()
		{
			tweens.Clear();
		}

		void Update()
		{
			float dt = Time.deltaTime;
			List<Tween> running = tweens;
			while (running.Count > 0) {
				List<Tween> started = new List<Tween>();
				foreach (Tween t in running.ToArray()) {
					if (!tweens.Contains(t)) continue;
					List<Tween> next = t.Step(dt);
					if (next == null) continue;
					tweens.Remove(t);
					foreach (Tween n in next) {
						Add(n);
						started.Add(n);
					}
				}
				running = started;
				dt = 0;
			}
		}
	}

	public static class GameObjectExtension
	{
		public static void AddTween(this GameObject go, params Tween[] tweens)
		{
			TweenRunner r = go.GetComponent<TweenRunner>();
			if (r == null) r = go.AddComponent<TweenRunner>();
			foreach (Tween t in tweens) r.Add(t);
		}
	}

	/// <summary>
	/// Changes the colour of everything drawn under the object.
	/// </summary>
	public class TweenColor : Tween<Color>
	{
		List<Component> painted;
		List<Color> from;
		public TweenColor(Color c, float del, EasingFunction easeType = null) : base(del, easeType) { _end = c; }
		protected override void Begin()
		{
			painted = Painted(target);
			from = painted.ConvertAll(GetColor);
		}
		protected override void Apply(float f)
		{
			for (int i = 0; i < painted.Count; i++)
				if (painted[i]) SetColor(painted[i], Color.Lerp(from[i], _end, f));
		}
	}

	/// <summary>
	/// Changes the alpha of everything drawn under the object, keeping each one's colour.
	/// </summary>
	public class TweenAlpha : Tween<float>
	{
		List<Component> painted;
		List<Color> from;
		public TweenAlpha(float alpha, float del, EasingFunction easeType = null) : base(del, easeType) { _end = alpha; }
		protected override void Begin()
		{
			painted = Painted(target);
			from = painted.ConvertAll(GetColor);
		}
		protected override void Apply(float f)
		{
			for (int i = 0; i < painted.Count; i++) {
				if (!painted[i]) continue;
				Color c = from[i];
				c.a = Mathf.Lerp(from[i].a, _end, f);
				SetColor(painted[i], c);
			}
		}
	}

	public class TweenScale : Tween<Vector3>
	{
		public TweenScale(float x, float y, float z, float del, EasingFunction easeType = null) : base(del, easeType) { _end = new Vector3(x, y, z); }
		protected override void Begin() { _start = target.transform.localScale; }
		protected override void Apply(float f) { target.transform.localScale = _current = _start + (_end - _start) * f; }
	}

	/// <summary>
	/// Moves the object to a world position.
	/// </summary>
	public class TweenMove : Tween<Vector3>
	{
		public TweenMove(float x, float y, float z, float del, EasingFunction easeType = null) : base(del, easeType) { _end = new Vector3(x, y, z); }
		protected override void Begin() { _start = target.transform.position; }
		protected override void Apply(float f) { target.transform.position = _current = _start + (_end - _start) * f; }
	}

	/// <summary>
	/// Moves the object to a position in its parent.
	/// </summary>
	public class TweenMoveTo : Tween<Vector3>
	{
		public TweenMoveTo(float x, float y, float z, float del, EasingFunction easeType = null) : base(del, easeType) { _end = new Vector3(x, y, z); }
		protected override void Begin() { _start = target.transform.localPosition; }
		protected override void Apply(float f) { target.transform.localPosition = _current = _start + (_end - _start) * f; }
	}

	/// <summary>
	/// Moves the object to a world position along an arc that rises half the distance.
	/// </summary>
	public class TweenParabola : Tween<Vector3>
	{
		public TweenParabola(float x, float y, float z, float del, EasingFunction easeType = null) : base(del, easeType) { _end = new Vector3(x, y, z); }
		protected override void Begin() { _start = target.transform.position; }
		protected override void Apply(float f)
		{
			_current = _start + (_end - _start) * f;
			_current.y += Vector3.Distance(_start, _end) * 2 * f * (1 - f);
			target.transform.position = _current;
		}
	}

	public class TweenDelay : Tween<float>
	{
		public TweenDelay(float del) : base(del, null) {}
		protected override void Begin() {}
		protected override void Apply(float f) {}
	}

	/// <summary>
	/// Pops the object in: its scale springs from nothing to what it was.
	/// </summary>
	public class TweenPop : Tween<Vector3>
	{
		public TweenPop(float del) : base(del, spring) {}
		protected override void Begin() { _end = target.transform.localScale; _start = Vector3.zero; Apply(0); }
		protected override void Apply(float f) { target.transform.localScale = _current = _end * f; }
	}
}
