/*
 * A timed marker only: it takes its duration from the first value, or 10 seconds, and changes no
 * stats when it is applied or removed.
 */
using UnityEngine;
using SimpleJSON;

public class DefArrow : StatusEffect {

    public DefArrow() { }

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
