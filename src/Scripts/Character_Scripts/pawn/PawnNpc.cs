/*
 * Drives an NPC that advances its Animator in fixed 0.13-second steps and, when message groups are
 * set, posts their lines to ChatManager under the actor's name. Awake caches the components; Start
 * plays the initial animation, resolves the name and starts the chat loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FullInspector;

public class PawnNpc : BaseBehavior<FullSerializerSerializer>
{
    /// <summary>
    /// 대화 주기
    /// </summary>
    [SerializeField]
    private float interval = 10f;
    [SerializeField]
    [InspectorCollapsedFoldout]
    private JLang.Data fullName;
    string fullNameStr;
    [SerializeField]
    private string initAniName;
    [SerializeField]
    private ChatType chatType;
    [SerializeField]
    private List<List<JLang.Data>> msgss;

    /// <summary>
    /// Index of the last group spoken, so back-to-back rounds use different groups; it starts at 0.
    /// </summary>
    int lastRand;
    Animator anim;
    Actor actor;

    protected override void Awake()
    {
        base.Awake();
        actor = GetComponent<Actor>();
        anim = GetComponentInChildren<Animator>();
    }

    void Start()
    {
        if (anim)
            anim.Play(initAniName);
        if (actor != null)
            fullName = actor.fullName;
        fullNameStr = JLang.ToStr(fullName);
        // Update calls the Animator without a null check, so the component turns itself off here.
        if (anim == null)
            enabled = false;
        if (msgss != null && msgss.Count > 0)
            StartCoroutine("IEnum_updateChat");
    }

	public void ToggleEnable(bool _isOn)
	{
		enabled = _isOn;
	}

    float t;
    void Update()
    {
        t += Time.deltaTime;
        // Time is pooled until it reaches 0.13 s; any surplus is dropped, e.g. 0.15 s advances
        // 0.13 and resets to 0.
        if (t < 0.13f)
            return;
        t = 0;
        anim.Update(0.13f);
    }

    IEnumerator IEnum_updateChat()
    {
        yield return new WaitForSeconds(5f + UnityEngine.Random.Range(0f, 10f));
        var msgs = msgss[0];
        while (true)
        {
            if (msgss.Count > 1)
            {
                var rand = UnityEngine.Random.Range(0, msgss.Count);
                // Rerolls once per frame until the group differs from the last one.
                while (rand == lastRand)
                {
                    rand = UnityEngine.Random.Range(0, msgss.Count);
                    yield return null;
                }
                lastRand = rand;
                msgs = msgss[rand];
            }
            for (int i = 0; i < msgs.Count; i++)
            {
                var msg = JLang.Get(msgs[i]);
                ChatManager.ins.AddMsg(fullNameStr, msg, chatType);
                // A 20-character line waits 7 s before the next.
                yield return new WaitForSeconds(msg.Length * 0.35f);
            }
            yield return new WaitForSeconds(interval + UnityEngine.Random.Range(-1.0f, 1.0f));
        }
    }
}
