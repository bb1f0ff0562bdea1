/*
 * Scales the host down to 70% of its x scale and weakens it. The player loses 3 each of strength
 * and vitality bonus; other hosts lose 2 maxdam and 4 hp and maxhp. The original scale is kept in
 * tempdata and saved under "data", so OffEffect can restore the exact size and give the stats
 * back, hp included.
 */
using UnityEngine;
using SimpleJSON;

public class Shrink : StatusEffect {

    public Shrink() { }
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
        // On restore, the saved original scale is shrunk again; for example, a saved 1.0 gives the
        // player a scale of 0.7.
        Player.a.Scale(tempdata*0.7f);
        Player.a.strBonus -= 3;
        Player.a.vitBonus -= 3;
    }
    protected override void OnEffect(params float[] val)
    {
        if (val != null && val.Length > 0)
        {
            duration = val[0];
        }
        else
            duration = 10f;
        if (host == Player.a)
        {
            // Only the x component is read, and Scale takes a single factor; for example, x 1.5
            // becomes 1.05.
            tempdata = Player.a.transform.localScale.x;
            Player.a.Scale(tempdata*0.7f);
            Player.a.strBonus -= 3;
            Player.a.vitBonus -= 3;

        }
        else
        {
            tempdata = host.transform.localScale.x;
            host.Scale(tempdata * 0.7f);
            host.maxdam -= 2;
            host.hp -= 4;
            host.maxhp -= 4;
        }
    }

    protected override void OffEffect()
    {
        if (host == Player.a)
        {
            Player.a.Scale(tempdata);
            Player.a.strBonus += 3;
            Player.a.vitBonus += 3;
        }
        else
        {
            host.Scale(tempdata);
            host.maxdam += 2;
            host.hp += 4;
            host.maxhp += 4;
        }
    }
    protected override void OnUpdate()
    {
    }
}
