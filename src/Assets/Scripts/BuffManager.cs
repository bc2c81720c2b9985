using System.Collections.Generic;
using FullInspector;

/// <summary>
/// 버프 타입별 버프 정보. 스킬과 공격이 이 버프를 복사해서 대상에게 건다.
/// </summary>
public class BuffManager : BaseBehavior<FullSerializerSerializer> {
    public static BuffManager ins;

    public Dictionary<BuffType, BuffR> buffRs;

    protected override void Awake() {
        base.Awake();
        ins = this;
    }
}
