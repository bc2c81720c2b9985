/*
 * Scrolls the named texture's offset by vel per second, adding up over time.
 */
using UnityEngine;

public class AnimationUV : MonoBehaviour
{
    public Vector2 vel;
    public string texturePropertyName;
    private Material mat;
    private Vector2 offset;

    private void Start()
    {
        mat = GetComponent<Renderer>().material;
    }

    private void Update()
    {
        offset += vel * Time.deltaTime;
        mat.SetTextureOffset( texturePropertyName, offset );
    }
}
