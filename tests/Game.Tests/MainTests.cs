/*
 * Plays whole floors from a new game: the hero's start, walking, breaking blocks, stairs, doors,
 * resting, the HUD, the pause menu and the minimap. Two helpers locate tiles by kind on the
 * current stage. The tests steer the hero with Play.Tap, SetDestination or target, let time run
 * with "wait" lines or Engine.Step, and then read the hero, the stage or the screen dump.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MainTests
{
	static Vector3 Tile(int kind)
	{
		// Scans column by column for the first tile of that kind and throws if the floor has none,
		// which the stairs test uses to prove a floor lacks kind 5.
		Stage s = Stage.a;
		for (int x = 0; x < s.XSIZE; x++)
			for (int z = 0; z < s.YSIZE; z++)
				if (s.GetTile(x, z) == kind) return new Vector3(x, 0, z);
		throw new System.Exception("no tile " + kind);
	}

	static Vector3 FreeBeside(Vector3 t)
	{
		// Returns the first of the four neighbours, in the order right, left, forward, back, that
		// is tile kind 1 and holds no block; First throws if none qualifies.
		return new[] { Vector3.right, Vector3.left, Vector3.forward, Vector3.back }.Select(d => t + d).First(p => Stage.a.GetTile(p) == 1 && Block.GetBlock(p) == null);
	}

	[Fact]
	public void ANewGameMakesAFloorAndAHeroOfTheChosenClass()
	{
		Player p = Play.NewGame();
		Assert.Equal("MAIN", Application.loadedLevelName);
		Assert.Equal(1, Stage.a.stageNum);
		Assert.Equal("warrior", Player.className);
		// The first class is the warrior, with these five attributes, 40 hp and 12 fp. The tile
		// left of the start is kind 6, and a stairs block sits under tile 5.
		Assert.Equal(new[] { 14, 10, 6, 13, 7 }, new[] { p.strength, p.agility, p.intellect, p.vitality, p.willpower });
		Assert.Equal(40, p.hp);
		Assert.Equal(12, p.fp);
		Assert.Equal(new[] { 0, 3 }, Player.classPrimeAttri);
		Assert.Equal(6, Stage.a.GetTile(p.position + Vector3.left));
		Assert.Equal(Block.Type.NEXTSTAIR, Block.GetBlock(Tile(5) + Vector3.down).type);
		Assert.NotEmpty(Stage.a.GetComponentsInChildren<Monster>());
		Assert.Contains("player Player tile " + p.position.x + "," + p.position.z + " hp 40/40", Play.Run("world"));
		Assert.Contains("text HPNum (-123, -69) \"40/40\"", Play.Run("screen"));
	}

	[Fact]
	public void TheHeroWalksAroundABlockToATappedFloorWhileTheStageRuns()
	{
		Player p = Play.NewGame();
		p.fp = 0.01f;
		Vector3 start = p.position, dest = start + new Vector3(0, 0, 2);
		// A chest one step forward blocks the straight line to dest, so the path must go around it
		// and never enter that cell.
		Block.Make(start + Vector3.forward, Block.Type.CHEST);
		Assert.True(Stage.a.bPause);
		Play.Tap(dest + new Vector3(0, -0.5f, 0));
		bool bCompressed = false;
		for (int i = 0; i < 120 && p.pathfind.bWalking; i++) {
			Assert.False(Stage.a.bPause);
			Assert.NotEqual(start + Vector3.forward, Block.Coordinate(p.position));
			// Time runs faster while the hero walks. Once the hero stops, the stage pauses, the
			// speed resets to 1, and at least half a turn has passed.
			bCompressed |= Stage.a.TimeCompress > 1.1f;
			Engine.Step();
		}
		Engine.Step(2);
		Assert.True(Vector3.Distance(p.position, dest) < 0.3f);
		Assert.True(bCompressed);
		Assert.True(Stage.a.bPause);
		Assert.Equal(1f, Stage.a.TimeCompress);
		Assert.True(p.turn > 0.5f);
		// fp set to 0.01 is used up on the walk, and Starve is on once it reaches 0.
		Assert.Equal(0, p.fp);
		Assert.NotNull(p.GetComponent<Starve>());
	}

	[Fact]
	public void TappingABlockMakesItTheTargetThatTheHeroBreaks()
	{
		Player p = Play.NewGame();
		Block chest = Block.Make(p.position + Vector3.forward, Block.Type.CHEST);
		chest.SetShow();
		Play.Tap(chest.position);
		Assert.Equal(chest, p.target);
		Play.Run("wait 120");
		// After 120 steps the chest is destroyed, counted, and has dropped one item, and its tile
		// is marked seen.
		Assert.True(chest == null);
		Assert.Equal(1, p.brokeBoxNum);
		Assert.Single(Inventory.a.list);
		Assert.True(Stage.a.GetSeenTile(p.position + Vector3.forward));
	}

	[Fact]
	public void TheStairsLeadDownAndBackUp()
	{
		Player p = Play.NewGame();
		int[,] first = Stage.a.tileset;
		p.position = FreeBeside(Tile(5));
		p.SetDestination(Tile(5));
		Play.Run("wait 60");
		Assert.Equal(2, Stage.a.stageNum);
		Assert.Equal(2, p.maxstage);
		// Reaching tile 5 goes to floor 2 and records 2 as the best floor in the hero and the
		// stored setup.
		Assert.Equal(2, Player.GetGameSetup("maxstage").AsInt);
		Assert.Contains("text Level (158, 91) \"2F\"", Play.Run("screen"));
		Assert.True(Vector3.Distance(p.position, Tile(6)) < 1.1f);

		p.SetDestination(Tile(6));
		Play.Run("wait 60");
		Assert.Equal(1, Stage.a.stageNum);
		// Going back up reuses the same tileset array, so floor 1 comes back as it was rather than
		// rebuilt.
		Assert.Same(first, Stage.a.tileset);
		Assert.True(Vector3.Distance(p.position, Tile(5)) < 1.1f);
		Assert.False(Stage.a.EnterDungeon(false) && Stage.a.stageNum == 0);

		Stage.a.stageNum = Stage.MAX_STAGE - 1;
		Assert.False(Stage.bMaxStage);
		Stage.a.EnterDungeon(true);
		Play.Run("wait 1");
		// One step down from MAX_STAGE - 1 reaches the last floor, which sets boss index 24 and
		// has no tile of kind 5.
		Assert.True(Stage.bMaxStage);
		Assert.Equal(24, Stage.a.bossIndex);
		Assert.Throws<System.Exception>(() => Tile(5));
	}

	[Fact]
	public void ABossDoorWaitsForTheBossAndALockedDoorForTheKey()
	{
		Player p = Play.NewGame();
		Block door = Block.Make(p.position + Vector3.forward, Block.Type.BOSSDOOR);
		Stage.a.bossIndex = 8;
		p.target = door;
		// With boss index 8 the door stays and the target is cleared; with 0 it opens and counts
		// one.
		Assert.Contains("\"The boss still guards this door.\"", Play.Run("wait 90", "screen"));
		Assert.True(door != null);
		Assert.Null(p.target);
		Stage.a.bossIndex = 0;
		p.target = door;
		Play.Run("wait 90");
		Assert.True(door == null);
		Assert.Equal(1, p.openDoorNum);

		door = Block.Make(p.position + Vector3.back, Block.Type.LOCKDOOR);
		p.target = door;
		Assert.Contains("\"It's locked. I need a key.\"", Play.Run("wait 90", "screen"));
		Assert.True(door != null);
		Inventory.a.AddItem(13);
		p.target = door;
		// The key (id 13) is used up on the locked door, which also gives 1 xp.
		Assert.Contains("\"The key opens the door.\"", Play.Run("wait 90", "screen"));
		Assert.True(door == null);
		Assert.Empty(Inventory.a.list);
		Assert.Equal(1, p.xp);
	}

	[Fact]
	public void TheRestButtonHealsWhileHeldUnlessAMonsterIsNear()
	{
		Player p = Play.NewGame();
		p.hp = 10;
		Play.Tap(p.position + new Vector3(0, -0.5f, 2));
		Play.Run("wait 60");
		Assert.True(p.turn > 0.5f && !p.pathfind.bWalking);
		float turn = p.turn, fp = p.fp;
		// Holding the rest button at 152 -66 for 120 steps heals past 20 and uses about two turns.
		// fp falls 0.02 per turn, so two turns cost 0.04.
		Play.Run("drag 152 -66 152 -66 120");
		Assert.True(p.hp > 20);
		Assert.InRange(p.turn - turn, 1.9f, 2.2f);
		Assert.Equal(fp - (p.turn - turn) * 0.02f, p.fp, 3);
		Assert.True(Stage.a.bPause);

		Monster.Set(p.position + Vector3.right * 2, 0);
		float hp = p.hp;
		// A monster two tiles away blocks resting and leaves hp unchanged.
		Assert.Contains("\"I can't rest with monsters nearby.\"", Play.Run("drag 152 -66 152 -66 120", "screen"));
		Assert.Equal(hp, p.hp);
	}

	[Fact]
	public void TheHudShowsTheHeroTheClockTheTargetAndTheEffects()
	{
		Player p = Play.NewGame();
		p.hp = 10;
		p.turn = 3.25f;
		Engine.Step();
		Assert.Contains("text HPNum (-123, -69) \"10/40\"", Play.Run("screen"));
		PlayerUI ui = PlayerUI.a;
		// 10 of 40 hp gives a gauge of 7.5, a quarter of the 30 the target gauge shows.
		Assert.Equal(7.5f, ui.GetChild<Gauge>("HP").component.size.x, 2);
		// Turn 3.25 turns time1 to 90 degrees.
		Assert.Equal(90f, ui.GetChild("time1").transform.localRotation.eulerAngles.z, 1);
		Monster m = Monster.Set(p.position + Vector3.forward * 3, 1);
		m.SetShow();
		p.target = m;
		Engine.Step();
		Assert.Contains("text Target (0, 84) \"Goblin\"", Play.Run("screen"));
		Assert.Equal(30f, ui.GetChild("Target").GetComponentInChildren<Gauge>().component.size.x);
		Object.DestroyImmediate(m.gameObject);

		StatusEffect.On("Haste", p);
		Assert.Contains("button Haste (-151, -55)", Play.Run("screen"));
		// Scales the UI point (9, 35) on a 320 by 180 layout to 1280 by 720 screen pixels, giving
		// 36, 140. A held touch on the Haste button shows its time left, and the release hides it.
		Engine.QueueTouch(new Vector2(9 / 320f * 1280, 35 / 180f * 720), TouchPhase.Began);
		Engine.Step(2);
		Assert.Contains("text Text (-151, -42) \"Haste 9s\"", Play.Run("screen"));
		Engine.QueueTouch(new Vector2(9 / 320f * 1280, 35 / 180f * 720), TouchPhase.Ended);
		Engine.Step(2);
		Assert.DoesNotContain("Haste 9s", Play.Run("screen"));

		p.target = null;
		p.SetDestination(p.position + Vector3.right * 2);
		Engine.Step(20);
		// While the hero walks two tiles, the time label reads 1.x or 2.x.
		Assert.Matches("text TimeCompress \\(0, 67\\) \"Time x [12]\\.\\d\"", Play.Run("screen"));
	}

	[Fact]
	public void TheBackButtonPausesWithTheRunsFiguresAndLeadsBackToTitle()
	{
		Play.NewGame();
		Play.Run("tap -152 -82");
		Assert.True(SpellBook.bShow && Stage.a.bHide);
		Play.Run("tap -152 -82");
		Assert.False(SpellBook.bShow || Stage.a.bHide);
		Play.Run("tap 152 -82");
		Assert.True(Inventory.a.bShowInventory && Equipment.a.bShow && Stage.a.bHide);
		Play.Run("tap 152 -82");
		Assert.False(Inventory.a.bShowInventory || Equipment.a.bShow || Stage.a.bHide);
		string s = Play.Run("tap -152 82", "screen");
		// The pause screen lists level, class, floor, best floor and turn, and it hides and pauses
		// the stage.
		Assert.Contains("\"Lv.1 Warrior\\nFloor 1 (best 1)  Turn 0", s);
		Assert.True(Stage.a.bHide && Stage.a.bPause);
		Play.Run("key Escape");
		Assert.False(PauseMenu.bShow);
		// Escape closes the pause menu. Escape again, then the two taps, lead to the Title level
		// after 10 steps.
		Play.Run("key Escape", "tap -40 -50", "tap -30 -30", "wait 10");
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void TheMinimapDrawsSeenTilesAndIsDraggedAndResized()
	{
		Player p = Play.NewGame();
		Minimap map = Object.FindObjectOfType<Minimap>();
		SpriteRenderer image = map.GetChild<SpriteRenderer>("Image");
		Texture2D tex = image.sprite.texture;
		// The stage is centred in the 128-pixel texture; a stage 64 wide would give an offset of
		// 32.
		int off = (128 - Stage.a.XSIZE) / 2;
		// The hero's pixel is yellow, and the floor beside it is drawn opaque.
		Assert.Equal(new Color(1, 1, 0, 1), tex.GetPixel((int)p.position.x + off, (int)p.position.z + off));
		Assert.NotEqual(0f, tex.GetPixel((int)p.position.x + 1 + off, (int)p.position.z + off).a);
		float x = image.transform.position.x;
		Play.Run("drag 140 70 130 70");
		// Dragging from 140 70 to 130 70 moves the map 10 left. Dragging from 113 43 to 90 43 sets
		// its size to 75.
		Assert.Equal(x - 10, image.transform.position.x, 1);
		Play.Run("drag 113 43 90 43");
		Assert.Equal(75, map.size, 0);
	}
}
