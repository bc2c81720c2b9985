using UnityEngine;

/// <summary>
/// 공용 애니메이션 커브.
/// 이름의 글자가 0, 0.25, 0.5, 0.75, 1 시점의 값이다. (z = 0, h = 0.5, o = 1)
/// zzhoo : 천천히 0 -> 1 (열고 닫기, 무기 내리기)
/// zozzz : 빠르게 튀었다가 0으로 (맞았을때 반동)
/// zoohz : 켜졌다가 서서히 꺼짐 (화면 효과)
/// </summary>
public class ACurveManager : MonoBehaviour {
    public static ACurveManager ins;

    public AnimationCurve zzhoo = MakeCurve("zzhoo");
    public AnimationCurve zozzz = MakeCurve("zozzz");
    public AnimationCurve zoohz = MakeCurve("zoohz");

    void Awake() {
        ins = this;
    }

    static AnimationCurve MakeCurve(string _shape) {
        int n = _shape.Length;
        float[] ts = new float[n];
        float[] vs = new float[n];
        for(int i = 0; i < n; i++) {
            ts[i] = (float)i / (n - 1);
            switch(_shape[i]) {
                case 'o': vs[i] = 1f; break;
                case 'h': vs[i] = 0.5f; break;
                default: vs[i] = 0f; break;
            }
        }

        // 꺾이는 곳(끝, 봉우리, 평지)은 평평하게, 나머지는 양옆을 잇는 기울기.
        Keyframe[] keys = new Keyframe[n];
        for(int i = 0; i < n; i++) {
            float tangent = 0f;
            if(i > 0 && i < n - 1) {
                float d0 = vs[i] - vs[i - 1];
                float d1 = vs[i + 1] - vs[i];
                if(d0 * d1 > 0) {
                    tangent = (vs[i + 1] - vs[i - 1]) / (ts[i + 1] - ts[i - 1]);
                }
            }
            keys[i] = new Keyframe(ts[i], vs[i], tangent, tangent);
        }
        return new AnimationCurve(keys);
    }
}
