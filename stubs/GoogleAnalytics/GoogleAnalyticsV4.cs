// Stand-in for the analytics plug-in's GoogleAnalyticsV4 component: a service that sends nothing and
// only writes what it is told to stderr. It stays across level loads, as the plug-in's object does.
using System;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string bundleVersion;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void StartSession()
	{
		Console.Error.WriteLine("GoogleAnalyticsV4: session started, version " + bundleVersion);
	}

	public void LogEvent(string category, string action, string label, long value)
	{
		Console.Error.WriteLine("GoogleAnalyticsV4: event " + category + "/" + action + "/" + label + "/" + value);
	}
}
