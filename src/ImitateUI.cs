using UnityEngine;

/// <summary>
/// Only holds a sprite; both lifecycle methods are empty.
/// </summary>
public class ImitateUI : MonoBehaviour
{
    public Sprite sprite;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
