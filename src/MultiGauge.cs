/*
 * Splits one value across a row of Gauge segments, one per unit of the maximum, spaced 9 units
 * apart. Each frame, Update eases the drawn value halfway toward getValue, snaps once it is within
 * 0.1, and gives segment i the drawn value minus i.
 */
using UnityEngine;

public class MultiGauge : Obj {


	public delegate float DelegateGetValue();
	private Gauge[] gauge;

	private float drawValue;

	public DelegateGetValue getValue;

	public static MultiGauge Make(string gaugeName, float maxValue, DelegateGetValue dele)
	{
		GameObject obj = new GameObject (gaugeName);
		MultiGauge gau = obj.AddComponent<MultiGauge> ();
		gau.SetGaugeBar (gaugeName, maxValue);

		// Without a delegate the value stays at maxValue, so the bar shows full.
		if (dele != null)
			gau.getValue = dele;
		else
			gau.getValue = delegate {return maxValue;};

		return gau;
	}

	public void SetGaugeBar(string gaugeName, float maxValue)
	{
		if (gauge != null)
		{
			for (int i = 0; i < gauge.Length; i++)
			{
				Destroy(gauge[i].gameObject);
			}
		}

		// A maxValue of 3.5 yields 4 segments.
		gauge = new Gauge[Mathf.CeilToInt(maxValue)];
		
		for (int i = 0; i < gauge.Length; i++)
		{
			gauge[i] = Load<Gauge>(gaugeName);
			gauge[i].x = x + 9 * i;
			gauge[i].y = y;
			AddChild (gauge [i]);
		}
		drawValue = maxValue;
	}
	void Start () {

	}

	void Update()
	{
		if (drawValue != getValue())
		{
			if (Mathf.Abs(drawValue - getValue()) < 0.1f)
			{
				drawValue = getValue();
			}
			else
			{
				drawValue = Mathf.Lerp(drawValue, getValue(), 0.5f);
			}

			for (int i = 0; i < gauge.Length; i++)
			{
				gauge[i].SetValue(drawValue - i);
			}
		}
	}

}
