/*
 * Base behaviour for units that walk, fight and take damage, driven each frame by Update. Stats
 * live in the charstat dictionary behind typed properties, and status components on the same
 * GameObject, such as Haste, Stone or Stop, change some values as they are read. DoAttack starts
 * the attack animation and a timer; an animation event calls OnAttack, which hands onTarget to
 * AttackedBy, where dice rolls pick an outcome, damage is drained and floating text is shown.
 * Movement goes through the Pathfind component: SetDestination gives it a goal, and Update calls
 * SetForward while it reports walking, or StopWalk when it does not.
 */
using UnityEngine;
using System.Collections.Generic;
using Pelvato;

public abstract class Character : Unit {
    public enum State { STOP, WALK, ATTACK, DIE, ACTION }
    public const float DEFAULT_ATTACKRANGE = 0.5f;
    //Public
    public Animator animator;
    //Private
    GameObject hand;
    Rigidbody rb;

    public Unit target = null;

    /// <summary>
    /// Set from target when an attack starts, and OnAttack strikes this unit, so changing target
    /// during a swing does not redirect that hit.
    /// </summary>
    public Unit onTarget = null;
    public Pathfind pathfind;

    /// <summary>
    /// Blocks further DoAttack calls until StopAttack clears it; attackNext counts scaled seconds
    /// since the attack began.
    /// </summary>
    bool bAttacking = false;
    float attackNext = 0;
    bool bAction = false;
    Vector3 movevec;
    public bool bProtected = false;
    public bool bStun = false;
    public bool bSleep = false;

    protected abstract void Die();

    /// <summary>
    /// The typed getters read keys directly and throw KeyNotFoundException for absent keys. Awake
    /// seeds only AttackRange, Armor, Block and Parry, so every other key must be stored before its
    /// getter runs.
    /// </summary>
    protected Dictionary<string, float> charstat = new Dictionary<string, float>();

    /// <summary>
    /// Negative means not paused; zero or more holds the animator speed saved when the pause began.
    /// </summary>
    float tempSpeed = -1f;
    protected Character() : base () {}
    /// <summary>
    /// Checked in priority order: a character with hp 0 reports DIE even while the walk flag is
    /// set, and a walking one reports WALK even during an action.
    /// </summary>
    public State state{
        get {
            if(hp <= 0)
                return State.DIE;
            if(animator.GetBool("bWalk"))
                return State.WALK;
            if(animator.GetCurrentAnimatorStateInfo(1).IsName("Attack"))
                return State.ATTACK;
            if(bAction)
                return State.ACTION;
            return State.STOP;
        }
	}
    public bool bPlayer{
        get {return Player.a == this;}
    }

    /// <summary>
    /// The order decides the result: Stop wins outright, Stone or Overweight force 0.4 even with
    /// Haste, and Haste otherwise adds 1.2, so a stored 2 becomes 3.2. The setter writes only the
    /// stored base value.
    /// </summary>
    public float moveSpeed {
        get {
            float movespeed = charstat["Move Speed"];
            if(GetComponent<Stop>()) {
                return 0.01f;
            }
            if(GetComponent<Overweight>() || GetComponent<Stone>()) {
                return 0.4f;
            }
            if(GetComponent<Haste>()) {
                movespeed += 1.2f;
            }
            return movespeed;
        }
        set {
            charstat["Move Speed"] = value;
        }
    }
    /// <summary>
    /// Clamps into [0, maxhp], so MAXHP must be set first; with maxhp 50, assigning 70 stores 50.
    /// </summary>
    public float hp {
        get { return charstat["HP"]; }
        set {
            charstat["HP"] = value;
            if(charstat["HP"] > maxhp) {
                charstat["HP"] = maxhp;
            } else if(charstat["HP"] < 0) {
                charstat["HP"] = 0f;
            }
        }
    }
    /// <summary>
    /// With maxhp 80, setting hpRate to 0.5 goes through the hp setter and stores 40.
    /// </summary>
    public float hpRate {
        get { return charstat["HP"] / maxhp; }
		set { hp = value * maxhp; }
    }
    public float mpRate {
        get { return charstat["MP"] / maxmp; }
        set { mp = value * maxmp; }
    }
    public float mp {
        get { return charstat["MP"]; }
        set {
            charstat["MP"] = value;
            if(charstat["MP"] > maxmp) {
                charstat["MP"] = maxmp;
            } else if(charstat["MP"] < 0) {
                charstat["MP"] = 0f;
            }
        }
    }
    public virtual float fov {
        get { return charstat["fov"]; }
        set { charstat["fov"] = value; }
    }
    public virtual float maxhp {
        get { return charstat["MAXHP"]; }
        set { charstat["MAXHP"] = value; }
    }
    public virtual float maxmp {
        get { return charstat["MAXMP"]; }
        set { charstat["MAXMP"] = value; }
    }
    public float mindam {
        get { return charstat["LO Damage"]; }
        set { charstat["LO Damage"] = value; }
    }
    public float maxdam {
        get { return charstat["HI Damage"]; }
        set { charstat["HI Damage"] = value; }
    }
    /// <summary>
    /// Stored as a float and truncated by the cast on read.
    /// </summary>
    public virtual int gold {
        get { return (int)charstat["Gold"]; }
        set { charstat["Gold"] = value; }
    }

    // 요청한 스테이터스 리턴 
    public float this[string id] {
        // Unlike the typed properties, a missing key reads as 0 here instead of throwing.
        get { return charstat.ContainsKey(id) ? charstat[id] : 0f; }
    }
    /// <summary>
    /// A critical ignores the random range: maxdam 10 gives RoundToInt(13) = 13. Otherwise a value
    /// between mindam and maxdam is rounded.
    /// </summary>
    public virtual int GetDamage(Projectile projectile, bool bCri = false) {
        if(bCri) {
            return Mathf.RoundToInt(maxdam * 1.2f + 1f);
        }
        return Mathf.RoundToInt(Util.Rand(mindam, maxdam));
    }
    public virtual float attackRange { 
        get { return charstat["AttackRange"]; }
        set { charstat["AttackRange"] = value; }
    }
    /// <summary>
    /// The length of the attack window that Update compares with attackNext. Haste multiplies by
    /// 0.7 and Stone by 1.7, so a base of 1 with both gives 1.19.
    /// </summary>
    public float attackSpeed {
        get { 
            float attackspeed = charstat["AttackSpeed"];
            if(GetComponent<Haste>()) {
                attackspeed *= 0.7f;
            }
            if(GetComponent<Stone>()) {
                attackspeed *= 1.7f;
            }
            return attackspeed;
        }
        set { charstat["AttackSpeed"] = value; }
    }
    public virtual float attackAccurate { 
        get { return charstat["Accuracy"]; }
        set { charstat["Accuracy"] = value; }
    }
    public virtual float parryRate {
        get { return charstat["Parry"]; }
        set { charstat["Parry"] = value; }
    }
    public virtual float criticalRate {
        // A fixed 2 in the base class, feeding the critical thresholds in AttackedBy.
        get { return 2f; }
    }
    public float blockRate {
        get { return charstat["Block"]; }
        set { charstat["Block"] = value; }
    }
    public virtual float armorRate {
        get { return charstat["Armor"]; }
        set { charstat["Armor"] = value; }
    }

    public int level {
        get { return (int)charstat["Level"]; }
        set { charstat["Level"] = value; }
    }

    /// <summary>
    /// Ends the window and clears bAttacking so the next DoAttack can start. CancelAttack leaves
    /// bAttacking set, so DoAttack stays ignored until Update's timer passes attackSpeed.
    /// </summary>
    protected virtual void StopAttack() {
        animator.SetBool("bAttack", false);
        onTarget = null;
        bAttacking = false;
    }
    public virtual void CancelAttack() {
        animator.SetBool("bAttack", false);
        onTarget = null;
    }
    public virtual void DoAttack(float _speed = 1f) {
        if(Stage.a.bPause || bAttacking)
            return;
        bAttacking = true;
        animator.speed = _speed * Stage.a.TimeCompress;
        onTarget = target;
        // Restarts the timer so the window is measured from this call.
        attackNext = 0;
        animator.SetBool("bAttack", true);
    }
    public void DoAction() {
        bAction = true;
    }
    public void StopAction() {
        bAction = false;
        target = null;
        StopWalk();
        CancelAttack();
    }
    public virtual void StopWalk() {
        animator.SetBool("bWalk", false);
        pathfind.Stop();
        // The very large mass keeps pushes from other rigidbodies from shoving a standing
        // character; SetForward drops it to 1 while moving.
        GetComponent<Rigidbody>().mass =  1000000f;
    }
    public void SetColor(Color color) {
        Renderer[] children =  gameObject.GetComponentsInChildren<Renderer>();            
        for(int i=0; i<children.Length; i++) {
			children[i].material.color = color;
		}
    }
    public void SetTexture(string imagestr) {
        Renderer[] children = gameObject.GetComponentsInChildren<Renderer>();
        for(int i = 0; i < children.Length; i++) {
            children[i].material.mainTexture = (Texture2D)Resources.Load("textures/"+imagestr);
        }
    }
    protected virtual void SetForward(float _speed) {
        // Playback rate follows speed relative to scale: speed 2 at scale 0.5 gives 2 / 4 = 0.5,
        // times TimeCompress. Velocity uses the flattened, normalised direction to the path
        // target, so the character moves only in the horizontal plane.
        animator.speed = _speed / (transform.localScale.x * 8f) * Stage.a.TimeCompress;
        animator.SetBool("bWalk", true);
        pathfind.speed = _speed;
        Look (pathfind.target, 0.05f);
        movevec = pathfind.target - transform.position;
        movevec.y = 0;
        movevec.Normalize();
        rb.mass = 1f;
        rb.velocity = movevec * _speed * Stage.a.TimeCompress;
    }
    public virtual void OnAttack() {
        // Range includes this unit's size: with the default range 0.5 and size 0.2, the target
        // must be within 0.7.
        if(onTarget != null && Vector3.Distance(onTarget.position, position) < attackRange + size) {
            onTarget.AttackedBy(this);
        }
	}
	// 보호 상태라면 데미지 절반 감소
    public virtual int DrainHealth(int _value, Character _attacker, bool _bCri = false) {
		// Rounds up, so 7 becomes 4. The returned value is the amount subtracted before hp clamps
		// at 0.
		if(bProtected) _value = Mathf.CeilToInt(_value/2f);
	    hp -= _value;
		return _value;
    }

    public void StartEffect(string str, float dur = 1.3f) {
        ParticleSystem system = Effect.Load("Effect/effect", transform.position).component;
        ParticleSystemRenderer PSR = system.gameObject.GetComponent<ParticleSystemRenderer>();
        // The sprite's uv[0] serves as the offset and uv[3] - uv[0] as the scale, so the particles
        // show only that sprite's region of the texture.
        Sprite sprite = Image.LoadMultiSprite("UI/ui", str);
        system.transform.parent = transform;
        PSR.material.mainTexture = sprite.texture;
        PSR.material.mainTextureOffset = sprite.uv[0];
        PSR.material.mainTextureScale = sprite.uv[3] - sprite.uv[0];
    }
    public float Angle(Character target) {
        if(target){
			// 0 means straight ahead and 180 directly behind; a null target gives 0.
			return Vector3.Angle(target.position-transform.position, transform.forward);
        }
        return 0.0f;
    }
    public float Distance(Character target) {
        return Vector3.Distance(target.position, transform.position);
    }
    public float GetBlockRate(float _rate) {
        // Clamps armorRate to [0.007, 0.87] before it reaches Util.Rate.
        return Util.Limit(armorRate, 0.007f, 0.87f);
    }
    public override bool AttackedBy(Character attacker, Projectile projectile = null) {
        // Attacks from 100 degrees or more off this unit's facing count as from behind.
        bool bFromBehind = Angle(attacker) >= 100f;
        AttackState _type = AttackState.HIT;
        int roll = Util.Rand(1, 100);
        // Branch order matters: Stone absorbs everything, then arrows are absorbed when DefArrow
        // is present and magic when DefMagic is, before any roll is used.
        if(GetComponent<Stone>()) {
            _type = AttackState.ABSORB;
        } else if(projectile as PrjArrow && GetComponent<DefArrow>() || projectile as PrjMagic && GetComponent<DefMagic>()) {
			_type = AttackState.ABSORB;
        } else if(bFromBehind || bStun || bSleep) {
            if(projectile as PrjMagic) {
                if(Util.Rate(GetBlockRate(armorRate))) {
                    _type = AttackState.ABSORB;
                }
            } else if(roll <= 1f + (attacker.criticalRate * 3f)) {
                _type = AttackState.CRITICAL;
            } else if(roll > 98 || roll > attacker.attackAccurate + 12f) {
				_type = AttackState.MISS;
            } else if(Util.Rate(GetBlockRate(armorRate))) {
                _type = AttackState.ABSORB;
			}
        } else {
            // Magic from the front is parried when roll is at most parryRate; otherwise a separate
            // d100 against blockRate may block, then armor may absorb. It never crits or misses.
            if(projectile as PrjMagic) {
                if(roll > parryRate) {
                    if(Util.Dice(1, 100) <= blockRate) {
                        _type = AttackState.BLOCK;
                    } else if(Util.Rate(GetBlockRate(armorRate))) {
                        _type = AttackState.ABSORB;
                    }
                } else {
                    _type = AttackState.PARRY;
                }
            } else if(roll <= 1f + (attacker.criticalRate * (1f - (parryRate * 0.01f)))) {
                _type = AttackState.CRITICAL;
            } else if(roll > 96 || roll > attacker.attackAccurate) {
                _type = AttackState.MISS;
            } else if(roll < attacker.attackAccurate - parryRate) {
                if(Util.Dice(1, 100) <= blockRate) {
                    _type = AttackState.BLOCK;
                } else if(Util.Rate(GetBlockRate(armorRate))) {
                    _type = AttackState.ABSORB;
                }
            } else {
                _type = AttackState.PARRY;
            }
        }
        // Damage is rolled for every outcome so the popup has a number, but only HIT and CRITICAL
        // drain hp, and only those return true.
        int damage = attacker.GetDamage(projectile, _type == AttackState.CRITICAL);
        switch(_type) {
            case AttackState.HIT:
                AttackEffect("hit");
                damage = DrainHealth(damage, attacker, false);
                ShowHitAmount(damage, AttackState.HIT);
                return true;
            case AttackState.CRITICAL:
                AttackEffect("critical");
                damage = DrainHealth(damage, attacker, false);
                ShowHitAmount(damage, AttackState.CRITICAL);
                return true;
            case AttackState.MISS:
                ShowHitAmount(damage, AttackState.MISS);
                return false;
            case AttackState.PARRY:
                ShowHitAmount(damage, AttackState.PARRY);
                return false;
            case AttackState.BLOCK:
                Sound.Play("block");
                ShowHitAmount(damage, AttackState.BLOCK);
                return false;
            case AttackState.ABSORB:
                Sound.Play("absorb");
                ShowHitAmount(damage, AttackState.ABSORB);
                return false;
        }
        return false;
    }
    public enum AttackState { CRITICAL, HIT, MISS, PARRY, ABSORB, BLOCK }
    public void ShowHitAmount(int num, AttackState _type = AttackState.HIT) {
        // The player gets a different text colour from every other character.
        uint textcolor = (this as Player) ? 0xFFFF00u : 0xFF6666u;
        Pelvato.Text hit = Obj.Load<Pelvato.Text>("Prefabs/itemnumberfont");
        hit.color = Util.Color(textcolor);
        hit.transform.position = Stage.a.GetUIPosition(transform.position);
        switch(_type) {
            case AttackState.HIT:
                hit.text = "" + num;
                hit.SetSize(8);
                hit.x += Random.Range(-4, 4);
                hit.y += 5;
                // Each popup fades over 0.5 seconds and destroys itself when the fade ends. Damage
                // numbers arc on a parabola, while text outcomes drift up by 5.
                hit.AddTween(new Tween[]{ 
                    new TweenAlpha(0, 0.5f).EndEvent((a => {Destroy(hit.gameObject);})),
                    new TweenParabola(hit.x + Random.Range(-20, 20), hit.y + 12, hit.z, 0.5f)});
                break;
            case AttackState.CRITICAL:
                hit.text = "" + num;
                hit.SetSize(14);
                hit.x += Random.Range(10, 10);
                hit.y += 5;
                hit.AddTween(new Tween[]{ 
                    new TweenAlpha(0, 0.5f).EndEvent((a => {Destroy(hit.gameObject);})),
                    new TweenParabola(hit.x + Random.Range(-20, 20), hit.y + 12, hit.z, 0.5f)});
                break;
            case AttackState.MISS:
                hit.text = "miss";
                hit.SetSize(7);
                hit.x += Random.Range(0, 10);
                hit.y += 12;
                hit.AddTween(new Tween[]{ 
                    new TweenAlpha(0, 0.5f).EndEvent((a => {Destroy(hit.gameObject);})),
                    new TweenMove(hit.x, hit.y+5f, hit.z, 0.5f)});
                break;
            case AttackState.PARRY:
                hit.text = "dodge";
                hit.SetSize(7);
                hit.x += Random.Range(0, 10);
                hit.y += 12;
                hit.AddTween(new Tween[]{ 
                    new TweenAlpha(0, 0.5f).EndEvent((a => {Destroy(hit.gameObject);})),
                    new TweenMove(hit.x, hit.y+5f, hit.z, 0.5f)});
                break;
            case AttackState.BLOCK:
                hit.text = "block";
                hit.SetSize(7);
                hit.x += Random.Range(0, 10);
                hit.y += 12;
                hit.AddTween(new Tween[]{ 
                    new TweenAlpha(0, 0.5f).EndEvent((a => {Destroy(hit.gameObject);})),
                    new TweenMove(hit.x, hit.y+5f, hit.z, 0.5f)});
                break;
            case AttackState.ABSORB:
                hit.text = "absorb";
                hit.SetSize(7);
                hit.x += Random.Range(0, 10);
                hit.y += 12;
                hit.AddTween(new Tween[]{ 
                    new TweenAlpha(0, 0.5f).EndEvent((a => {Destroy(hit.gameObject);})),
                    new TweenMove(hit.x, hit.y+5f, hit.z, 0.5f)});
                break;
        }
    }
    public void SetDestination(Vector3 _pos) {
        target = null;
        // The goal is snapped through the ref parameter before pathfinding. Clearing target first
        // stops Update from turning toward the old target.
        Stage.a.GetNearestWay(ref _pos);
        pathfind.SetDestination(_pos, size);
        CancelAttack();
    }
    public Block GetFloor() {
        // Looks up the block one unit below the character's position.
        return Block.GetBlock(Vector.Set(transform.position.x, transform.position.y-1, transform.position.z));
    }
    public virtual void AttackEffect(string str = "hit") {
        Sound.Play(str);
        // Flashes red for 0.04 seconds, waits 0.1, then returns to white, with a repeat chained.
        // Taking a hit also wakes a sleeping character.
        gameObject.AddTween(new Tween[]{
            new TweenColor(new Color(1, 0, 0), 0.04f).Next(new Tween[]{
                new TweenDelay(0.1f).Next(new Tween[]{
                    new TweenColor(new Color(1, 1, 1), 0.04f)}).Repeat(2)})});
        if(bSleep) {
            StatusEffect.Off("Sleep", this);
        }
	}
	// 기본 유닛 설정 함수
    void Awake() {
        size = 0.2f;
        pathfind = gameObject.AddComponent<Pathfind>();
        animator = GetComponentInChildren<Animator>();
        // The player keeps 100 path points and other characters 7.
        pathfind.trackCnt = (this as Player) ? 100 : 7;
        
        attackRange = DEFAULT_ATTACKRANGE;
        armorRate = 0f;
        blockRate = 0f;
        parryRate = 5f;
        rb = GetComponent<Rigidbody>();
        rb.mass =  1000000f;
    }
    public virtual void OnStart() {}
    /// <summary>
    /// Unity's Start forwards to OnStart so subclasses can hook in without redefining Start.
    /// </summary>
    void Start () {OnStart();}
    // 무기 장착 함수
    public virtual void EquipWeapon(string weapon, bool bLeft = false) {
        Transform handpos = null;
        if(bLeft) {
            handpos = transform.GetChild(0).Find("Box003/handpos");
        } else {
            handpos = transform.GetChild(0).Find("Box004/handpos");
        }
        // A model without the named hand node gets no weapon and no error.
        if(handpos == null)
            return;
        // Any weapon already held is destroyed before the new one is attached.
        if(handpos.childCount > 0)
            Destroy(handpos.GetChild(0).gameObject);
        //갑옷같이 Material 스크립트를 사용할 경우 인위적인 스케일링이 필요하다.
        hand =  Instantiate(Resources.Load("Prefabs/" + weapon)as GameObject);
        hand.transform.parent = handpos;
        hand.transform.position = handpos.position;
        hand.transform.rotation = handpos.rotation;
        // Multiplies by the hand's world scale, then moves the weapon back along local z by half
        // its scaled depth.
        Vector3 scale = Vector3.Scale(hand.transform.localScale, handpos.lossyScale);
        hand.transform.localScale = scale;
        Vector3 pos = hand.transform.localPosition;
        pos.z -= scale.z/2f;
        hand.transform.localPosition = pos;
    }
    public void UnequipWeapon(bool bLeft = false) {
        Transform handpos = null;
        if(bLeft) {
            handpos = transform.GetChild(0).Find("Box003/handpos");
        } else {
            handpos = transform.GetChild(0).Find("Box004/handpos");
        }
        if(handpos == null)
            return;
        if(handpos.childCount > 0) Destroy(handpos.GetChild(0).gameObject);
    }
    public void Look(Vector3 look, float delta = 0.05f) {
        look.y = transform.position.y;
        // Zeroing the height difference limits turning to yaw. The lerp step is smoothDeltaTime /
        // delta, so at 60 fps and delta 0.05 each frame covers about a third of the remaining
        // turn.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(look - transform.position), Time.smoothDeltaTime / delta);
    }
    // 서브 업데이트 함수
    protected virtual void OnUpdate() {}
    // 업데이트 함수
    void Update() {
        //Dead
        if(hp <= 0) {
            // Die runs on every frame while hp stays at 0 and the component keeps updating.
            Die();
            return;
        //Stun & Sleep
        } else if(bStun || bSleep) {
            // Stunned or sleeping characters skip all movement and attack logic; only the player
            // gets a per-frame stun hook.
            if(this == Player.a)
                Player.a.OnStunUpdate();
            return;
        }
        //Paused
        if(Stage.a.bPause) {
            // Saves the speed once at the start of a pause and restores it once afterwards;
            // tempSpeed marks which side of the pause the character is on.
            if(tempSpeed < 0f) {
                tempSpeed = animator.speed;
                animator.speed = 0f;
                pathfind.bPause = true;
            }
			return;
        } else {
            if(tempSpeed >= 0f) {
                animator.speed = tempSpeed;
                tempSpeed = -1f;
                pathfind.bPause = false;
            }
        }
        //Attacking
		attackNext += Time.deltaTime * Stage.a.TimeCompress;
        if(attackNext > attackSpeed) {
            StopAttack();
        }
        if(target != null && target != this) {
            Look(target.transform.position, 0.05f);
        }
        
        // Pathfind decides each frame whether the character walks at the current moveSpeed or
        // stands with its heavy mass restored.
        if(pathfind.bWalking) {
            SetForward(moveSpeed);
        } else {
            StopWalk();
        }
        OnUpdate();
    }
}
