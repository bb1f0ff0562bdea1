/*
 * Keeps one shared AchieveBox panel reachable through static members. Reading a returns a panel
 * already in the scene, or loads one from the Prefabs/PauseMenu resource. Setting bShow to true
 * does the same lookup, and setting it to false destroys the panel's GameObject and clears the
 * cached reference. IsBound decides which points the panel treats as its own.
 */
using UnityEngine;
using Pelvato;

public class AchieveBox : Control {
    static AchieveBox _instance = null;
    public static bool bShow
    {
        set
        {
            if (value)
            {
                if (_instance == null)
                {
                    if (_instance == null)
                    {
                        _instance = FindObjectOfType<AchieveBox>();
                    }
                    if (_instance == null)
                    {
                        _instance = Load<AchieveBox>("Prefabs/PauseMenu");
                    }
                }
            }
            else
            {
                if (_instance != null)
                {
                    // The reference is cleared after the destroy, so the next read of a, or bShow
                    // set to true, finds or loads a fresh panel.
                    Destroy(_instance.gameObject);
                    _instance = null;
                }
            }
        }
        // This only reports whether an instance is cached; it does not search the scene.
        get { return _instance != null; }
    }
    public static AchieveBox a
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AchieveBox>();
            }
            if (_instance == null)
            {
                _instance = Load<AchieveBox>("Prefabs/PauseMenu");
            }
            return _instance;
        }
    }

    /// <summary>
    /// 外部からのクリックで消えるように追記
    /// </summary>
    public override bool IsBound(float _x, float _y)
    {
        // Any y above g.hh - 16 counts as outside the panel. Every other point counts as inside,
        // whatever its x.
        if (_y > g.hh - 16)
            return false;
        return true;
    }

    public override void OnStart()
    {
    }
}
