/*
 * Sets host.bStun for the effect's length, 2 seconds by default, and clears it on removal.
 * GetClassData sets the flag again on restore. tempdata is saved and read under "data" but not
 * otherwise used here.
 */
using UnityEngine;
using SimpleJSON;

public class Stun : StatusEffect {
    float tempdata;
    int number;
    public Stun() { }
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
        host.bStun=true;
    }
    protected override void OnEffect(params float[] val)
    {
        if(val!=null && val.Length > 0){
            duration = val[0];
        }else
            duration = 2f;
        host.bStun=true;
    }

    protected override void OffEffect()
    {
        host.bStun=false;
    }
    protected override void OnUpdate()
    {
    }
}
