using UnityEngine;

public class EventController : MonoBehaviour {
    Character character;

	// Use this for initialization
	void Start () {
        // The Animator sits on a child, so the unit is looked up on the parent.
        character = transform.parent.GetComponent<Character>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Called by an animation event on the attack clip.
    /// </summary>
    public void OnHit(AnimationEvent ae) {
        Sound.Play("swoosh");
        character.OnAttack();
    }
}
