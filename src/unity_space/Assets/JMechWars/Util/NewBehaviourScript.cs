/*
 * At Start, merges a colour texture with a greyscale mask into one RGBA image and writes it as a
 * PNG into the project's data folder.
 */
using UnityEngine;
using System.IO;

public class NewBehaviourScript : MonoBehaviour
{
    [SerializeField] private Texture2D rgb;
    [SerializeField] private Texture2D alpha;
    [SerializeField] private string fileName = "splat";

    void Start()
    {
        float h = 0;
        float s = 0;
        float v = 0;

        // Both textures must be readable, and alpha needs at least as many pixels as rgb, because
        // it is indexed with rgb's pixel count.
        Color[] rgbPixels = rgb.GetPixels();
        Color[] alphaPixels = alpha.GetPixels();

        Texture2D RGBtest = new Texture2D(rgb.width, rgb.height, TextureFormat.RGBA32, true);

        for (int i = 0; i < rgbPixels.Length; i++)
        {
            Color rgbColor = rgbPixels[i];
            Color valColor = alphaPixels[i];
            // Only the HSV value (the largest channel) of the mask pixel is used.
            Color.RGBToHSV(valColor, out h, out s, out v);
            // The mask value becomes the alpha and is also subtracted from each colour channel.
            // For example, colour (0.8,0.5,0.2) with mask value 0.3 gives (0.5,0.2,-0.1,0.3). The
            // mask array is reused as the output buffer.
            alphaPixels[i] = new Color(rgbColor.r - v, rgbColor.g - v, rgbColor.b - v, v);

        }

        RGBtest.SetPixels(alphaPixels);
        RGBtest.Apply();

        byte[] bytes = RGBtest.EncodeToPNG();
        // The texture is freed right after encoding, since only the bytes are needed from here on.
        Destroy(RGBtest);

        // Any existing file with the same name is overwritten.
        File.WriteAllBytes(Application.dataPath + "/" + fileName + ".png", bytes);
    }

}
