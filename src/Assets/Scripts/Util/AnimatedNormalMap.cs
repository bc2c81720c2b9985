/*
 * Cycles the material's _BumpMap through the given textures, one step every updateInterval
 * seconds.
 */
using UnityEngine;

public class AnimatedNormalMap : MonoBehaviour
{
    [SerializeField]
    private float updateInterval = 0.3f;
    [SerializeField]
    private Texture[] texs;
    private float t;
    private int i;
    private int texsLength;
    private int bumpMapId;
    private Material mat;
    
    private void Awake()
    {
        mat = GetComponent<Renderer>().material;
        texsLength = this.texs.Length;
        bumpMapId = Shader.PropertyToID( "_BumpMap" );
    }
    private void Update()
    {
        t += Time.deltaTime;

        if( t < updateInterval )
        {
            return;
        }
        t = 0;

        // The index advances before it is set, so 3 textures show 1, 2, 0, 1. The texture at index
        // 0 first appears after a full cycle.
        if( i >= texsLength - 1 )
        {
            i = 0;
        }
        else
        {
            i++;
        }
        mat.SetTexture( bumpMapId, texs[i] );
    }
}
