/*
 * Activates its object and passes its speed value to the Animator's "Speed" parameter.
 */
using UnityEngine;

public class ActiveOnAwake : MonoBehaviour
{
    public float speed = 1f;

    void Awake()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().SetFloat("Speed", speed);
    }
}
