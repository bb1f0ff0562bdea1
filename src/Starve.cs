/*
 * Keeps the host starving while Player.a.fp stays at or below zero. Duration starts at 10000 and
 * drops to 0 as soon as fp is positive. Each second, counted by tempdata against time, lowers
 * hpRate by 0.05. tempdata is saved under "data".
 */
using UnityEngine;
using SimpleJSON;

public class Starve : StatusEffect {

    public Starve() { }

    float tempdata;
    public override JSONNode GetJSON()
    {
        var pnode = base.GetJSON();
        pnode["data"].AsFloat=tempdata;
        return pnode;
    }
    public override void GetClassData(JSONNode json)
    {
        base.GetClassData(json);
        tempdata = json["data"].AsFloat;
    }
    protected override void OnEffect(params float[] val)
    {
        duration = 10000f;
    }

    protected override void OffEffect()
    {
    }
    protected override void OnUpdate()
    {
        if(Player.a.fp>0){
            duration=0;
        }else if(tempdata < time){
            tempdata ++;
            host.hpRate-=0.05f;
			host.AttackEffect("ouch");
            // Reaching 0 hp or less here records the starvation death cause.
            if(host.hp<=0){
            	Player.SetDeadType(Res.GetString(83));
            }
        }
    }
}
