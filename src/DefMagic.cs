/*
 * A timed marker only: its duration is the first value or 10 seconds, and applying or removing it
 * changes nothing else.
 */
using UnityEngine;
using SimpleJSON;

public class DefMagic : StatusEffect {

    public DefMagic() { }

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
