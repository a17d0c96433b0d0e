using UnityEngine;

/// <summary>
/// Takes the result screen's picture for sharing: its camera renders into a texture of the screen's
/// size, whose pixels are read back into the picture.
/// </summary>
public class RenderTextureCamera : MonoBehaviour
{
    public Texture2D BuildTexture2D()
    {
        if (!gameObject.activeInHierarchy)
            return null;
        Camera cam = GetComponent<Camera>();
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
        cam.targetTexture = rt;
        cam.Render();
        RenderTexture.active = rt;
        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        RenderTexture.active = null;
        cam.targetTexture = null;
        Destroy(rt);
        return texture;
    }
}
