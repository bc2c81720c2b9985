/*
 * Creates and keeps the on-screen UiMark for the Actor on the same object. Awake caches the
 * transform and actor. Start builds the mark only once a local controller exists. OnEnable and
 * OnDisable make the mark's visibility follow this object. OnDestroy and SetMark first take the
 * old mark out of the lock-on enemy list and then destroy it.
 */
using UnityEngine;

[RequireComponent(typeof(Actor))]
public class UiMarkController : MonoBehaviour
{
    public UiMark.Type type;
    public string displayedName;
    public float markOffsetY;
    
    [HideInInspector]
    public UiMark.Mode mode;
    [HideInInspector]
    public Camera cam;
    [HideInInspector]
    public Transform camTr;
    [HideInInspector]
    public Transform tr;
    [HideInInspector]
    public Actor actor;
    [HideInInspector]
    public UiMark uiMark;
    [HideInInspector]
    public StatS hp;
    
    void Awake()
    {
        tr = transform;
        actor = GetComponent<Actor>();
    }

    void Start()
    {
        if (GameManager.ins.localCtrl != null)
            SetMark();
    }

    void OnEnable()
    {
        if(uiMark)
            uiMark.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        if (uiMark)
            uiMark.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        LockOnMark.uiMark_enemies.Remove(uiMark);
        if (uiMark)
            Destroy(uiMark.gameObject);
    }

    public void SetMark(UiMark.Type _type = UiMark.Type.Ally)
    {
        // Runs even when `uiMark` is null, so the list never keeps a destroyed mark.
        LockOnMark.uiMark_enemies.Remove(uiMark);
        if (uiMark)
            Destroy(uiMark.gameObject);

        // The local controller gets an Ally mark only when the manager allows it. Other
        // controllables become Enemy if tagged Hostile, Ally if they share the local controller's
        // tag, and Enemy otherwise. Non-controllables always get a mark, using the serialized
        // `type` field.
        if (actor is Controllable)
        {
            var add = false;
            if (actor == GameManager.ins.localCtrl)
            {
                if (UiMarkManager.ins.showLocalCtrlMark)
                {
                    type = UiMark.Type.Ally;
                    add = true;
                }
            }
            else
            {
                if (CompareTag("Hostile"))
                {
                    type = UiMark.Type.Enemy;
                }
                else if (CompareTag(GameManager.ins.localCtrl.tag))
                {
                    type = UiMark.Type.Ally;
                }
                else
                {
                    type = UiMark.Type.Enemy;
                }

                add = true;
            }

            if (add)
            {
                var ctrl = (Controllable)actor;
                uiMark = UiMarkManager.ins.AddUiMark(this, type);
                ctrl.uiMark = uiMark;
                // The health stat is cached only for controllables.
                hp = ctrl.hp;
            }
        }
        else
        {
            print(gameObject.name + "/" + _type );
            uiMark = UiMarkManager.ins.AddUiMark(this, type);
        }
    }
}
