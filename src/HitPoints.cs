/*
 * A floating number that shows points rounded to two decimals, rises five units from its spawn
 * point at speed units per second, and destroys itself on arrival.
 */
using TMPro;
using UnityEngine;

public class HitPoints : MonoBehaviour
{
    public TextMeshPro textMesh;
    public int speed = 10;
    public float points;
    Vector3 target;

    void Start()
    {
        textMesh.text = (System.Math.Round(points, 2)).ToString();
        target = this.transform.position;
        target.y += 5;
    }

    private void FixedUpdate()
    {
        this.transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.fixedDeltaTime);
        // A squared distance under 0.01 means within 0.1 units.
        if ((transform.position - target).sqrMagnitude < 0.01f){
            Destroy(this.gameObject);
        }
    }
}
