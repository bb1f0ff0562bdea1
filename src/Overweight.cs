using UnityEngine;

public class Overweight : StatusEffect {

    public Overweight() { }

    /// <summary>
    /// Starts the effect once carried weight reaches the limit. StatusEffect.On only resets the
    /// timer if it is already active.
    /// </summary>
    public static void Check()
    {
        if (Inventory.a.weight >= Player.a.maxWeight)
        {
            StatusEffect.On("Overweight", Player.a);
        }
    }


    protected override void OnEffect(params float[] val)
    {
        // A very long duration, so in practice OnUpdate, not the timer, ends the effect.
        duration = 10000.0f;
    }

    protected override void OffEffect()
    {
    }
    /// <summary>
    /// Ends the effect once the weight is under the limit again.
    /// </summary>
    protected override void OnUpdate()
    {
        if (Inventory.a.weight < Player.a.maxWeight)
        {
            Off();
        }
    }
}
