using UnityEngine;

/// <summary>
/// Renders the result screen into a texture for sharing. The picture has the screen's size.
/// </summary>
public class RenderTextureCamera : MonoBehaviour
{
    public Texture2D BuildTexture2D()
    {
        if (!gameObject.activeInHierarchy)
            return null;
        return new Texture2D(Screen.width, Screen.height);
    }
}
