/*
 * Raises the player's strBonus by tempdata, or another host's maxdam by a fixed 3, and reverses
 * that on removal. tempdata is saved under "data", and GetClassData adds it back to the player's
 * strBonus on restore.
 */
using UnityEngine;
using SimpleJSON;

public class Power : StatusEffect {

    public Power() { }

    int tempdata;
    public override JSONNode GetJSON()
    {
        var pnode = base.GetJSON();
        pnode["data"].AsInt = tempdata;
        return pnode;
    }

    public override void GetClassData(JSONNode json)
    {
        base.GetClassData(json);
        tempdata = json["data"].AsInt;
        Player.a.strBonus+=tempdata;
    }
    protected override void OnEffect(params float[] val)
    {
        if (val != null && val.Length > 0)
        {
            duration = val[0];
            // A duration value needs a second value for the bonus. With no values the boost is 5
            // strength for 10 seconds.
            tempdata = (int)val[1];
        }
        else
        {
            duration = 10f;
            tempdata = 5;
        }
        
        if (host == Player.a){
            Player.a.strBonus+=tempdata;
        }else{
            host.maxdam+=3;
        }
    }

    protected override void OffEffect()
    {
        if(host == Player.a){
            Player.a.strBonus-=tempdata;
        }else{
            host.maxdam-=3;
        }
    }
    protected override void OnUpdate()
    {
    }
}
