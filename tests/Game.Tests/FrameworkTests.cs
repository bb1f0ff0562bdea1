/*
 * Checks touch routing between overlapping controls, hiding through a parent Obj, and tween
 * chaining. Each test builds objects in a freshly started test scene, drives them with Play's
 * scripted taps and drags or with Engine.Step, and compares the logged events or the positions.
 */
using System.Collections.Generic;
using UnityEngine;
using Pelvato;
using Xunit;

public class FrameworkTests
{
	/// <summary>
	/// Makes a 20 by 20 button at x, y, z whose press, release and click each append "name event"
	/// to the shared log, so a test can assert the exact order across several buttons.
	/// </summary>
	static CtrlButton Button(string name, float x, float y, float z, List<string> log)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<SpriteRenderer>().size = new Vector2(20, 20);
		CtrlButton b = go.AddComponent<CtrlButton>();
		b.SetPos(x, y, z);
		// Each foreach pass gets its own e, so every listener logs its own event name.
		foreach (string e in new[] { "OnPress", "OnRelease", "OnClick" }) b.AddListener(e, () => log.Add(name + " " + e));
		return b;
	}

	[Fact]
	public void APressGoesToTheNearestControlUnlessItLetsItThrough()
	{
		Play.Start("TestScene");
		List<string> log = new List<string>();
		CtrlButton front = Button("front", 0, 80, 1, log);
		Button("back", 0, 80, 2, log);
		Play.Run("wait 1", "tap 0 80");
		Assert.Equal(new[] { "front OnPress", "front OnRelease", "front OnClick" }, log);
		log.Clear();
		// With EnableTrans set, the press also reaches the button behind. Each button gets press,
		// release and click, and the front one is first at each stage.
		front.EnableTrans = true;
		Play.Run("tap 0 80");
		Assert.Equal(new[] { "front OnPress", "back OnPress", "front OnRelease", "front OnClick", "back OnRelease", "back OnClick" }, log);
	}

	[Fact]
	public void AReleaseAfterAMoveIsNoClick()
	{
		Play.Start("TestScene");
		List<string> log = new List<string>();
		Button("b", 0, 80, 1, log);
		// The drag ends 8 units from where it began, and that is enough to drop the click while
		// the release still fires.
		Play.Run("wait 1", "drag 0 80 8 80");
		Assert.Equal(new[] { "b OnPress", "b OnRelease" }, log);
	}

	[Fact]
	public void AHiddenAncestorHidesAndDisablesItsControls()
	{
		Play.Start("TestScene");
		List<string> log = new List<string>();
		Obj panel = new GameObject("panel").AddComponent<Obj>();
		CtrlButton b = Button("b", 0, 80, 1, log);
		b.transform.parent = panel.transform;
		panel.bHide = true;
		Play.Run("wait 1", "tap 0 80");
		Assert.True(b.bHide);
		Assert.False(b.GetComponent<SpriteRenderer>().enabled);
		Assert.DoesNotContain("button b", Play.Run("screen"));
		Assert.Empty(log);
		panel.bHide = false;
		Play.Run("tap 0 80");
		Assert.Contains("b OnClick", log);
	}

	[Fact]
	public void ATweenRepeatsThenEndsAndStartsTheNext()
	{
		Play.Start("TestScene");
		GameObject go = new GameObject("t");
		int ends = 0;
		go.AddTween(new TweenMove(12, 0, 0, 0.5f).Repeat(2).EndEvent(a => ends++).Next(new TweenMoveTo(12, 20, 0, 0.5f)));
		// 15 steps are half a run, so x is near 6 of 12. At step 45 x is near 6 again, so the
		// second run starts over. By step 75 the end event has fired once and the next tween is
		// partway toward y 20.
		Engine.Step(15);
		Assert.InRange(go.transform.position.x, 5.5f, 6.5f);
		Engine.Step(30);
		Assert.InRange(go.transform.position.x, 5.5f, 6.5f);
		Assert.Equal(0, ends);
		Engine.Step(30);
		Assert.Equal(1, ends);
		Assert.InRange(go.transform.position.y, 8f, 12f);
		Engine.Step(30);
		Assert.Equal(new Vector3(12, 20, 0), go.transform.position);
	}
}
