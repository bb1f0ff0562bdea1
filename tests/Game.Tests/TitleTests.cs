/*
 * Drives the title scene through taps, waits and key presses, and checks save slots, class
 * selection, settings, rankings and one-time popups. Most tests start through the Title helper,
 * which resets state with Play.Fresh and can force the intro. The save tests instead build a game,
 * save it and return to the title by key and taps. Several tests check static fields and files
 * that the title code writes, not only the text on screen.
 */
using System.IO;
using UnityEngine;
using Pelvato;
using Xunit;

public class TitleTests
{
	static void Title(bool bFirst = false)
	{
		Play.Fresh();
		// bFirstShow must be set before the scene starts so the title code sees it on load.
		SceneTITLE.bFirstShow = bFirst;
		Play.Start("Title");
	}

	[Fact]
	public void TheSlotsShowTheirLabelsAndAreWiredOnlyAfterTheIntro()
	{
		Title(true);
		string s = Play.Run("screen");
		Assert.Contains("text script (-160, -90) \"ver.1.0.0\"", s);
		Assert.Contains("text copyright (159, -90) \"(c) Pelvato Games\"", s);
		Assert.DoesNotContain("btn0", s);
		// During the intro the tap does not open the "select" object, so slot buttons only work
		// after the longer wait.
		Play.Run("wait 60", "tap 0 10");
		Assert.False(GameObject.Find("select") != null);
		s = Play.Run("wait 100", "screen");
		Assert.Contains("text Text (0, 10) \"Empty slot\"\nbutton btn0 (0, 10)", s);
		Assert.Contains("button trash2 (75, -50)", s);
		Play.Run("tap 0 10");
		Assert.True(GameObject.Find("select") != null);
		Play.Run("tap -148 82");
		Assert.True(GameObject.Find("select") == null);
	}

	[Fact]
	public void AClassShowsItsStatsAndItsLockAndStartsOnlyWhenOpen()
	{
		Title();
		Play.Run("wait 70", "tap 0 10");
		Play.Run("tap 123 -69");
		// Tapping at this point before any class is chosen opens no popup.
		Assert.Empty(Object.FindObjectsOfType<SimplePopup>());

		string s = Play.Run("tap -30 17", "screen");
		// Class 2 is locked until floor 3 is reached, and it shows no start button.
		Assert.Contains("text class2 (-105, -36) \"Reach floor 3 to unlock this class.\\n(best: floor 0)\"", s);
		Assert.DoesNotContain("button start", s);

		s = Play.Run("tap 23 17", "screen");
		Assert.Contains("Schools: All\\nSkills: Drain,Focus", s);
		Assert.Contains("\"This class can't be played yet.\"", Play.Run("tap 123 -69", "screen", "tap 0 -30"));

		s = Play.Run("tap -83 17", "screen");
		Assert.Contains("text class0 (-155, -36) \"[Attributes]\\n <color=white>Str:6</color>\\n <color=white>Agi:9</color>\\n <color=yellow>Int:15</color>", s);
		Assert.Contains("\"HP +2 a level\\nMP +4 a level\\nSchools: Fire,Ice\\nSkills: Focus\"", s);
		Play.Run("tap 123 -69", "wait 5");
		// Starting the open class loads MAIN with class index 1 and name "mage".
		Assert.Equal("MAIN", Application.loadedLevelName);
		Assert.Equal(1, Player.classIndex);
		Assert.Equal("mage", Player.className);
	}

	[Fact]
	public void ASavedSlotIsLabelledAndContinued()
	{
		Player p = Play.NewGame();
		p.gold = 77;
		Player.SaveGameData();
		// The saved gold of 77 must come back after continuing from slot 0. This shows the game
		// was loaded from the save file and not kept in memory.
		Play.Run("key Escape", "tap -40 -50", "tap -30 -30", "wait 70");
		Assert.Contains("text Text (0, 10) \"Warrior Lv.1 - floor 1\"", Play.Run("screen"));
		Play.Run("tap 0 10", "wait 5");
		Assert.Equal("MAIN", Application.loadedLevelName);
		Assert.Equal(0, Player.selectLoadSlotNumber);
		Assert.Equal(77, Player.a.gold);
	}

	[Fact]
	public void TheTrashDeletesASaveOnlyOnYes()
	{
		Play.NewGame();
		Player.SaveGameData();
		Play.Run("key Escape", "tap -40 -50", "tap -30 -30", "wait 70");
		// The first trash attempt is answered with the other button, so the save file must survive
		// it.
		Play.Run("tap 75 10", "tap 30 -30");
		Assert.True(FileIO.Exist(SceneTITLE.gameSaveFile[0]));
		Assert.Contains("\"Delete this saved game?\"", Play.Run("tap 75 10", "screen"));
		Assert.Contains("text Text (0, 10) \"Empty slot\"", Play.Run("tap -30 -30", "screen"));
		Assert.False(FileIO.Exist(SceneTITLE.gameSaveFile[0]));
		Assert.Equal("Empty slot", (string)Player.LoadGameList(false)["saveslot0"]);
	}

	[Fact]
	public void TheCreditBoxKeepsMusicSoundAndLanguage()
	{
		Title();
		Play.Run("wait 70", "tap 124 82");
		Assert.True(CreditBox.bShow);
		Play.Run("tap -75 -20", "tap -45 -20");
		Assert.False(Sound.bBg || GameObject.Find("Sound").GetComponent<AudioSource>().isPlaying || Sound.bEffect);
		Assert.False(Player.GetGameSetup("music").AsBool);
		Assert.True(Player.GetGameSetup("sound").AsBool);
		Assert.Contains("OpenURL mailto:", Play.Run("tap -30 -55"));
		Assert.Contains("\"Switch the language to Japanese? The title screen will reload.\"", Play.Run("tap 75 -20", "screen"));
		Play.Run("tap -30 -30", "wait 70");
		Assert.Equal(2, Res.lang);
		Assert.Contains("\"空きスロット\"", Play.Run("screen"));
		// Clearing the private static gameSetup cache by reflection makes GetGameSetup read the
		// stored settings again. This proves the language and music choices were written out, not
		// only held in memory.
		typeof(Player).GetField("gameSetup", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		Assert.Equal(2, Player.GetGameSetup("language").AsInt);
		Assert.False(Player.GetGameSetup("music").AsBool);
	}

	[Fact]
	public void RankingAchievementsPageAndEscape()
	{
		Title();
		RankList.Add("warrior", 3, 2, 120, "Killed by a Rat");
		RankList.Add("mage", 5, 4, 300, "Starved to death");
		string s = Play.Run("wait 70", "tap 88 82", "screen");
		// Entries are listed by rank, not by insertion order, so the later-added mage comes first.
		Assert.Contains("\"1. Mage Lv.5 floor 4 turn 300 - Starved to death\\n2. Warrior Lv.3 floor 2 turn 120 - Killed by a Rat\\n\"", s);
		Play.Run("tap 88 82");
		Assert.False(RankList.bShow);
		Assert.Contains("Social: achievements (not signed in)", Play.Run("tap 106 82"));
		Assert.Contains("OpenURL https://www.facebook.com/gamestudio.page", Play.Run("tap 142 82"));
		Play.Run("key Escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void TheDeepestFloorsPopupShowsOnce()
	{
		Title();
		// The flag is set before the scene restarts, so the popup shows on this load. Dismissing
		// it clears the flag, so it does not show again.
		Stage.bMaxStage = true;
		Play.Start("Title");
		Assert.Contains("\"You have reached the deepest floor!\"", Play.Run("wait 70", "screen"));
		Play.Run("tap 0 -30");
		Assert.False(Stage.bMaxStage);
		Assert.DoesNotContain("deepest", Play.Run("key Escape", "screen"));
	}
}
