/*
 * Sets the host's bSleep flag, for 40 seconds by default, and clears it on removal. Once per
 * elapsed second it may end the effect early.
 */
using UnityEngine;
using SimpleJSON;

public class Sleep : StatusEffect {

    public Sleep() { }

    float tempdata;
    int number;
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
        Player.a.bSleep=true;
    }
    protected override void OnEffect(params float[] val)
    {
        if(val!=null && val.Length > 0){
            duration = val[0];
        }else
            duration = 40f;
        host.bSleep=true;
    }

    protected override void OffEffect()
    {
        host.bSleep=false;
    }
    protected override void OnUpdate()
    {
        // number counts whole seconds of time. Each second, Util.Rate gets (number - duration/2) *
        // 0.04; with duration 40 that is 0.2 at second 25. A true result sets duration to 0, which
        // the base Update turns into removal.
        if (number < time)
        {
            number++;
            if(Util.Rate((number-duration/2f)*0.04f)){
                duration = 0;
            }
        }
    }
}
