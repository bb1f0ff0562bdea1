/*
 * Runs one monster's decisions on each Control call. A stall timer (checkBlock with preVector)
 * notices when walking stops making progress and sidesteps. The monster attacks the player when in
 * range, inside the field of view and not hidden behind a Block. An idle monster notices the
 * player, roams and regains health, and a chasing monster gives up beyond 5 units. Noticing or
 * attacking also hands the player as target to nearby monsters through LinkMonster.
 */
using UnityEngine;

public class AI: MonoBehaviour {
	public	bool bBoss;
	public 	bool bRoam;
	public	Monster		body;
	private Vector3		basePosition;

	private Timer aiTimer = new Timer(10000);
	
	private Vector3	preVector;
	/// <summary>
	/// Seconds spent barely moving while walking; -1 pauses Control until SetPCTarget sets it back
	/// to 0.
	/// </summary>
	private float	checkBlock;

	public static void DisableAI() {
		foreach(AI ai in Stage.a.GetComponentsInChildren<AI>()) {
			ai.enabled = false;
		}
	}
	void Start () {
		body = GetComponent<Monster>();
		basePosition = transform.position;
	}
	
	/// <summary>
	/// True unless some hit between monster and player carries a Block component; with no hits at
	/// all it is also true.
	/// </summary>
	private bool CheckPlayerShow() {
		RaycastHit[] hits = Physics.RaycastAll(
			body.position, Player.a.position - body.position,
			Vector3.Distance(Player.a.position, body.position));
		foreach(RaycastHit hit in hits) {
			Block block = hit.transform.gameObject.GetComponent<Block>();
			if(block) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Attacking pulls in monsters within 1.7 units; merely noticing pulls in only those within
	/// 0.7.
	/// </summary>
	public void LinkMonster(bool bAttack) {
		if(bAttack) {
			foreach(Monster monster in Stage.a.GetComponentsInChildren<Monster>()) {
				if(Vector3.Distance(transform.position, monster.position) < 1.7f) {
					monster.target = Player.a;
				}
			}
		} else {
			foreach(Monster monster in Stage.a.GetComponentsInChildren<Monster>()) {
				if(Vector3.Distance(transform.position, monster.position) < 0.7f) {
					monster.target = Player.a;
				}
			}
		}
	}
	private void SetPCTarget() {
		body.target = Player.a;
		checkBlock = 0;
	}
	public void Control() {
		if(checkBlock < 0f || !Stage.a.bLoadingDone) {
			return ;
		}
		if(body.state == Character.State.WALK && body.moveSpeed > 0f) {
			// Moving less than 0.1 units per second counts as stalled. More than 0.1 s of it,
			// about 6 frames at 0.02 s, triggers a sidestep one unit to the left or right of the
			// facing direction.
			if(Vector3.Distance(preVector , transform.position) <= 0.1f * Time.smoothDeltaTime) {
				checkBlock += Time.smoothDeltaTime;
				if(checkBlock > 0.1f) {
					// While chasing the player, Control stays paused for 0.6 s before the target
					// is set again.
					if(body.target==Player.a) {
						Invoke("SetPCTarget", 0.6f);
						checkBlock = -1f;
					} else {
						checkBlock = 0;
					}
					if(Util.Rate(0.5f)) {
						body.SetDestination(body.transform.position
						+ Quaternion.AngleAxis(-90f, Vector3.up)
						* body.transform.forward);
					} else {
						body.SetDestination(body.transform.position
						+ Quaternion.AngleAxis(90f, Vector3.up)
						* body.transform.forward);
					}
				}
			} else {
				checkBlock = 0f;
			}
			preVector = transform.position;
		} else {
			checkBlock = 0f;
		}
		if(Vector3.Distance(Player.a.transform.position, transform.position)
			< body.attackRange + body.size
			&& body.Angle(Player.a) < body.fov
			&& CheckPlayerShow()) {
			// An attack already under way is not restarted.
			if(body.state != Character.State.ATTACK) {
				body.target = Player.a;
				body.DoAttack(1f);
				body.StopWalk();
				LinkMonster(true);
			}
		} else if(body.target == null) {
			float dist = Vector3.Distance(Player.a.transform.position, transform.position);
			if( dist < body.size
			 || (dist < 4f && body.Angle(Player.a) < body.fov)
			) {
				RaycastHit hit;
				// Any hit within 7 units ends this call, so an obstacle in the way also skips
				// roaming and regeneration.
				Physics.Raycast(body.position, Player.a.position - body.position, out hit, 7f);
				if(hit.collider!=null) {
				    Player pc = hit.collider.GetComponent<Player>();
					if(pc != null) {
						body.SetDestination(Player.a.transform.position);
						LinkMonster(false);
						body.target = Player.a;
					}
					return;
				}
			}
			if(aiTimer.isNextFrame() && this.bRoam) {
				Vector3 dest = Quaternion.AngleAxis(
				Random.Range( 0f, 360f), transform.up)
				* transform.forward * Random.Range(0.7f, 1.5f);
				body.SetDestination(body.position + dest);
			}
			// When idle and farther than 5 units away, hpRate grows by 0.2 per second.
			if(body.Distance(Player.a) > 5f) {
				body.hpRate += (Time.deltaTime * 0.2f);
			}
		} else {
			if(body.Distance(Player.a) > 5f) {
				body.target = null;
				body.StopWalk();
				body.bShowing = false;
			} else {
				body.SetDestination(Player.a.transform.position);
				body.target = Player.a;
			}
		}
	}
}
