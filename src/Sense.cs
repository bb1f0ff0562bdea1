/*
 * Widens the host's fov to 360 for 30 seconds by default. The previous fov is stored in tempdata,
 * which OffEffect puts back and which is saved under "data". On restore, GetClassData reads the
 * saved fov and sets the player's fov to 360 directly.
 */
using UnityEngine;
using SimpleJSON;

public class Sense : StatusEffect {

    public Sense() { }

    float tempdata;
    public override JSONNode GetJSON()
    {
        var pnode = base.GetJSON();
        pnode["data"].AsFloat = tempdata;
        return pnode;
    }

    public override void GetClassData(JSONNode json)
    {
        base.GetClassData(json);
        tempdata = json["data"].AsFloat;
        Player.a.fov=360;
    }
    protected override void OnEffect(params float[] val)
    {
        if (val != null && val.Length > 0)
        {
            duration = val[0];
        }
        else
            duration = 30f;
        // The old value must be captured before the overwrite, or OffEffect would restore 360.
        tempdata = host.fov;
        host.fov = 360;
    }

    protected override void OffEffect()
    {
        host.fov = tempdata;
    }
    protected override void OnUpdate()
    {
    }
}
