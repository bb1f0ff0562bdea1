using SimpleJSON;

/// <summary>
/// What writes itself to a saved game and reads itself back.
/// </summary>
public interface ISerialize
{
	JSONNode GetJSON();
	void GetClassData(JSONNode json);
}
