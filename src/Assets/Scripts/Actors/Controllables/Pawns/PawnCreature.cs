/*
 * Creature pawn whose Start only retags its hierarchy and which dies on any hit, reporting the
 * kill to quests if the hitter is local.
 */
using UnityEngine;
using FullInspector;
using Newtonsoft.Json;

public class PawnCreature : Pawn {
    protected override void Start()
    {
        JMethod.ChangeTagsRecursively(tr, tag);
    }
    public override void OnHit(DmgInfo d) {
        base.OnHit(d);

        if (d.from != null && d.from.isLocal) {
            QuestManager.ins.OnActorKilled(this, d.from);
        }

        Destroy(gameObject);
    }
}
