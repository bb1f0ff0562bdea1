/*
 * Pairs a stat id with a float value. The string constructor uses float.Parse, which throws on
 * text that is not a number.
 */
using UnityEngine;

public class StatData {
	public string statid;
	public float value;

	public StatData(string n, string v){
		statid =n;
		value = float.Parse(v);
	}
	public StatData(string n, float v){
		statid =n;
		value = v;
	}
}
