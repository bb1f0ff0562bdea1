/*
 * Tracks stacked doses of poison. Each Element holds its own end point, damage per tick and last
 * tick, all on the effect's shared time clock. StatusEffect.On calls OnEffect again for a Poison
 * already present, so each new application adds a dose. OnUpdate deals one tick per dose per
 * elapsed second and drops a dose once its time reaches its end. The overall duration is held at
 * 1000 and set to 0 when the last dose is gone, which lets the base Update remove the effect.
 */
using UnityEngine;
using SimpleJSON;

public class Poison : StatusEffect {
    class Element
    {
        public float duration, amount, time;
    }
    System.Collections.Generic.List<Element> list = new System.Collections.Generic.List<Element>();
    public Poison() { }

    public override JSONNode GetJSON()
    {
        var pnode = base.GetJSON();
        foreach(Element e in list)
        {
            var enode = new JSONClass();
            enode["dur"].AsFloat = e.duration;
            enode["am"].AsFloat = e.amount;
            enode["time"].AsFloat = e.time;
            pnode["list"].Add(enode);
        }
        return pnode;
    }
    public override void GetClassData(JSONNode json)
    {
        base.GetClassData(json);
        foreach (JSONNode enode in json["list"].Childs)
        {
            Element e = new Element();
            e.duration = enode["dur"].AsFloat;
            e.amount = enode["am"].AsFloat;
            e.time = enode["time"].AsFloat;
            list.Add(e);
        }
    }
    public static void Check()
    {
    }


    protected override void OnEffect(params float[] val)
    {
        Element e = new Element();
        if (val != null && val.Length > 0)
        {
            // val[0] is a length in seconds, turned into an end point on the time clock, and
            // val[1] is the damage per tick. With no values a dose lasts 5 seconds and deals 3% of
            // maxhp per tick, for example 3 for maxhp 100.
            e.duration = val[0]+time;
            e.amount = val[1];
        }
        else
        {
            e.duration = 5f + time;
            e.amount = host.maxhp * 0.03f;
        }
        e.time = time;
        list.Add(e);
        duration = 1000f;
        host.StartEffect("poison", 1.3f);
    }

    protected override void OffEffect()
    {

    }
    protected override void OnUpdate()
    {
        // Iterating backwards lets RemoveAt drop a dose without skipping the one after it.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            // A tick fires once more than a second has passed since the dose's last tick.
            // Advancing that dose's time by exactly 1 keeps ticks at one per second even when
            // frames are uneven.
            if (list[i].time + 1.0f < time)
            {
                list[i].time += 1.0f;
                host.hp -= list[i].amount;
                // Amounts under 1 still reduce hp, but no number is shown.
                if (list[i].amount >= 1)
                    host.ShowHitAmount((int)list[i].amount, Character.AttackState.HIT);
                host.AttackEffect("ouch");
                if (host == Player.a)
                {
                    if (host.hp <= 0)
                        Player.SetDeadType(Res.GetString(84));
                }

                if (list[i].time >= list[i].duration)
                {
                    list.RemoveAt(i);
                    if (list.Count == 0)
                    {
                        duration = 0;
                    }
                }
            }
        }
    }
}
