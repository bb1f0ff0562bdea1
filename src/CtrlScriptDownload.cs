using Pelvato;

/// <summary>
/// Holds the title's version text, which shows the script version once one is known.
/// </summary>
public static class CtrlScriptDownload
{
	public static Text scriptVer = null;
}
