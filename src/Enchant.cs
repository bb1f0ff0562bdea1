/*
 * Adds tempdata to the player's damageMod, or to another host's maxdam, for the effect's length,
 * and subtracts it again on removal. tempdata is saved and read under the JSON key "data", so the
 * amount to remove survives a save.
 */
using UnityEngine;
using SimpleJSON;

public class Enchant : StatusEffect {

    public Enchant() { } 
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
    }
    protected override void OnEffect(params float[] val)
    {
        if (val != null && val.Length > 0)
        {
            duration = val[0];
            // A caller that passes a duration must also pass the bonus as a second value. With no
            // values, tempdata keeps its current value, which is 0 on a newly added component.
            tempdata = (int)val[1];
        }
        else
            duration = 10.0f;
        if (host == Player.a){
            Player.a.damageMod+=tempdata;
        }
        else{
            host.maxdam+=tempdata;
        }
    }

    protected override void OffEffect()
    {
        if(host == Player.a){
            Player.a.damageMod -= tempdata;
        }else{
            host.maxdam-=tempdata;
        }
    }
    protected override void OnUpdate()
    {
    }
}
