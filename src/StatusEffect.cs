/*
 * Base class for timed effects, each living as a component on a Character's GameObject. On adds
 * the component named by type and calls OnEffect; on a repeat it resets time instead. Awake shows
 * an icon: in the player UI for the player, or as a particle child object for other hosts. Update
 * advances time while the stage is unpaused and calls Off once time passes duration. Off runs
 * OffEffect, removes the icon and destroys the component. GetJSON and GetClassData save and
 * restore time, duration and the type name.
 */
using UnityEngine;
using Pelvato;
using SimpleJSON;

public abstract class StatusEffect : MonoBehaviour, ISerialize {

    protected Character host;
    protected float time, duration;

    public virtual JSONNode GetJSON()
    {
        JSONNode pnode = new JSONClass();
        pnode["time"].AsFloat = time;
        pnode["duration"].AsFloat = duration;
        // The stored type name is the same string that On and Off take as their type.
        pnode["type"] = GetType().ToString();
        return pnode;
    }
    public int GetLeft()
    {
        // Remaining seconds, truncated; for example, duration 10 and time 3.6 give 6.
        return (int)(duration - time);
    }
    public virtual void GetClassData(JSONNode effect){
        time = effect["time"].AsFloat;
        duration = effect["duration"].AsFloat;
    }
    public static StatusEffect On(string type, Character _host, params float[] val)
    {
        if (_host)
        {
            // type must be a class name that System.Type.GetType resolves. A host holds at most
            // one component of each effect type, so a repeat reuses it.
            StatusEffect e = _host.gameObject.GetComponent(System.Type.GetType(type)) as StatusEffect;
            //新規にエフェクトを付与する場合
            if (e == null)
            {

                e = _host.gameObject.AddComponent(System.Type.GetType(type)) as StatusEffect;
                e.OnEffect(val);

            }else{
                // Reapplying restarts the timer with the duration already set. Only Poison runs
                // OnEffect again, so that it can add a dose.
                e.time = 0;
                //毒は更新する
                if(e as Poison){
                    e.OnEffect(val);
                }
            }
            // Any effect put on a non-player host without a target makes it target the player.
            if(_host!=Player.a&&_host.target==null){
                _host.target=Player.a;
            }
            return e;
        }
        return null;
    }

    public static void Off(string type, Character _host)
    {
        Component c = _host.gameObject.GetComponent(System.Type.GetType(type));

        // Nothing happens if the host has no component of that type.
        if (c == null)
        {
            return;
        }

        StatusEffect e = c as StatusEffect;
        e.OffEffect();
        if (_host == Player.a)
        {
            PlayerUI.a.RemoveEffectIcon(e.GetType().ToString());
        }
        else
        {
            // Awake named this child object after the type.
            Destroy(_host.GetChild(e.GetType().ToString()));
        }
        Destroy(e);
    }

    protected abstract void OnEffect(params float[] val);

    protected abstract void OffEffect();

    // Use this for initialization
    void Awake()
    {
        // Unity runs Awake during AddComponent on an active object, so host and the icon are set
        // up before On calls OnEffect.
        host = gameObject.GetComponent<Character>();
        if (host == Player.a)
        {
            PlayerUI.a.AddEffectIcon(GetType().ToString());
        }else{
            GameObject go = (GameObject)Instantiate (Resources.Load("Effect/monEffect"));
            go.name = GetType().ToString();
            go.transform.position = Vector.Set(host.position.x, host.position.y + host.size+0.4f, host.position.z);
            go.transform.parent = host.transform;
            ParticleSystemRenderer r=go.gameObject.GetComponent<ParticleSystemRenderer>();
            Sprite s = Image.LoadMultiSprite("Icons/effecticon", GetType().ToString());
            r.material.mainTexture=s.texture;
            r.material.mainTextureOffset=s.uv[2];
            r.material.mainTextureScale=s.uv[1]-s.uv[2];
        }
        
    }
    
    public void Off(){
        StatusEffect.Off(GetType().ToString(), host);
    }
    // Update is called once per frame
    void Update () {
        if(!Stage.a.bPause){
            time += Time.deltaTime;
            if (time > duration)
            {
                StatusEffect.Off(GetType().ToString(), host);
            }
        }
        // OnUpdate runs even while paused, and also on the frame the effect is removed, because
        // Destroy takes effect after the frame.
        OnUpdate ();
    }
    
    //付与中の処理
    protected abstract void OnUpdate();
}
