/*
 * Sets the player's bProtected flag for the effect's length, 12 seconds by default, and clears it
 * on removal. On other hosts the effect is only a timer. GetClassData sets the flag again on
 * restore.
 */
using UnityEngine;
using SimpleJSON;

public class Protect : StatusEffect {

    public Protect() { }

    public override void GetClassData(JSONNode json)
    {
        base.GetClassData(json);
        Player.a.bProtected = true;
    }
    protected override void OnEffect(params float[] val)
    {
        if (val != null && val.Length > 0)
        {
            duration = val[0];
        }
        else
            duration = 12f;
        if (Player.a == host)
        {
            Player.a.bProtected = true;
        }
    }

    protected override void OffEffect()
    {
        if (Player.a == host)
        {
            Player.a.bProtected = false;
        }
    }
    protected override void OnUpdate()
    {
    }
}
