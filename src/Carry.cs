/*
 * While the effect lasts, the player's maxWeight is 150, and it is set back to 50 when the effect
 * ends. On other hosts the effect is only a timer. GetClassData sets the raised limit again on
 * restore.
 */
using UnityEngine;
using SimpleJSON;

public class Carry : StatusEffect {

    public Carry() { }

    public override void GetClassData(JSONNode json)
    {
        base.GetClassData(json);
        Player.a.maxWeight = 150.0f;
    }
    protected override void OnEffect(params float[] val)
    {
        if(val!=null && val.Length > 0){
            duration = val[0];
        }else
            duration = 10.0f;
        if(host == Player.a){
            Player.a.maxWeight = 150.0f;
        }
    }

    protected override void OffEffect()
    {
        if(host == Player.a){
            Player.a.maxWeight = 50.0f;
        }
    }
    protected override void OnUpdate()
    {
    }
}
