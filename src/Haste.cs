/*
 * A timed marker only: it sets its duration from the first value, or 10 seconds, and has no apply
 * or remove work.
 */
using UnityEngine;
using SimpleJSON;

public class Haste : StatusEffect {

    public Haste() { }

    protected override void OnEffect(params float[] val)
    {
        if(val!=null && val.Length > 0){
            duration = val[0];
        }else
            duration = 10.0f;
    }

    protected override void OffEffect()
    {
    }
    protected override void OnUpdate()
    {
    }
}
