using UnityEngine;

public class CameraCorrecter : MonoBehaviour
{
    public float Size = 0.001f;

    Camera camera;
    public float ScreenWidth;

    // Start is called before the first frame update
    void Start()
    {
        camera = GetComponent<Camera>();
        ScreenWidth = Screen.width;
        // Orthographic size scales with screen width, e.g. a width of 1920 at 0.001 gives 1.92, so
        // wider screens show more of the world.
        camera.orthographicSize = ScreenWidth * Size;
    }
}
