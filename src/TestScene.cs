/*
 * Four buttons each call SetRate with their index. SetRate moves weight away from that entry and
 * spreads it over all four in proportion to orirate, then shows the rates in a text label.
 */
using UnityEngine;
using System.Linq;
using Pelvato;

public class TestScene : Scene 
{
	float[] rate=new float[]{8f,4.2f,2f,1f};
	float[] orirate=new float[]{8f,4.2f,2f,1f};
	Text text;
	public override void OnAwake()
	{
    
	}
    
	void SetRate(int _t){
		var total = orirate.Sum(f=>f);
		// perc is a fifteenth of the original total of 15.2, about 1.01. Pressing button 0 gives
		// rate[0] = 8 - 1.01 + 8/15.2 * 1.01 ≈ 7.52, and the sum stays 15.2.
		var perc = total/15;
		for(int i=0;i<rate.Length;i++){
			if(_t==i)
				rate[i]-=perc;
			rate[i]+=(orirate[i]/total)*perc;
		}
		text.text=string.Join(" ",rate.Select(f=>f.ToString("#.#")).ToArray());
	}
	public override void OnStart()
	{
		Obj.Find<CtrlButton>("Button").AddListener("OnRelease",()=>SetRate(0));
		Obj.Find<CtrlButton>("Button 1").AddListener("OnRelease",()=>SetRate(1));
		Obj.Find<CtrlButton>("Button 2").AddListener("OnRelease",()=>SetRate(2));
		Obj.Find<CtrlButton>("Button 3").AddListener("OnRelease",()=>SetRate(3));
		text=Obj.Find<Text>("Text");
	}
}
