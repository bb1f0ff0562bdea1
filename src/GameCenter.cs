using UnityEngine;

/// <summary>
/// The game's side of the platform's social service: achievements and the level board. The
/// progress of each achievement is kept in the game setup and reported as it grows.
/// </summary>
public class GameCenter
{
	static GameCenter _a = null;
	public static GameCenter a { get { return _a ?? (_a = new GameCenter()); } }

	public void Initialize()
	{
		Social.localUser.Authenticate(ok => Debug.Log("GameCenter: signed in " + ok));
	}

	public void AddAchievementProgress(string id, float amount)
	{
		float progress = Mathf.Min(Player.GetGameSetup("achieve_" + id).AsFloat + amount, 100f);
		Player.SetGameSetup("achieve_" + id, progress);
		Social.ReportProgress(id, progress, ok => {});
	}

	public void ShowAchievementUI()
	{
		Social.ShowAchievementsUI();
	}

	public void ReportScore(long score, string board)
	{
		Social.ReportScore(score, board, ok => {});
	}
}
