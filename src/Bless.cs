/*
 * While active, this effect raises five of the player's stat bonuses by 2; on any other host it
 * raises maxdam by 1 and hp and maxhp by 2. OffEffect takes back the same amounts, except hp.
 * GetClassData adds the player bonuses after reading saved time and duration, and it does so on
 * Player.a whatever the host is.
 */
using UnityEngine;
using SimpleJSON;

public class Bless : StatusEffect {

    public Bless() { }

    public override void GetClassData(JSONNode json)
    {
        base.GetClassData(json);
        Player.a.strBonus += 2;
        Player.a.dexBonus += 2;
        Player.a.intBonus += 2;
        Player.a.wipBonus += 2;
        Player.a.vitBonus += 2;
    }
    protected override void OnEffect(params float[] val)
    {
        if(val!=null && val.Length > 0){
            // The first value, when given, is the length in seconds; without it the effect lasts
            // 10 seconds.
            duration = val[0];
        }else
            duration = 10.0f;
        if(host == Player.a){
            Player.a.strBonus += 2;
            Player.a.dexBonus += 2;
            Player.a.intBonus += 2;
            Player.a.wipBonus += 2;
            Player.a.vitBonus += 2;
        }else{
            host.maxdam += 1;
            host.hp += 2;
            host.maxhp += 2;
        }
    }

    protected override void OffEffect()
    {
        if(host == Player.a){
            Player.a.strBonus -= 2;
            Player.a.dexBonus -= 2;
            Player.a.intBonus -= 2;
            Player.a.wipBonus -= 2;
            Player.a.vitBonus -= 2;
        }else{
            host.maxdam -= 1;
            host.maxhp -= 2;
        }
    }
    protected override void OnUpdate()
    {
    }
}
