using UnityEngine;

/// <summary>
/// Skill icon shown over a unit that used an ability: it rises for a moment, then removes itself.
/// </summary>
public class IconInfo : MonoBehaviour
{
    public SpriteRenderer Sprite;
    public float speed = 1f;
    public float lifetime = 1.5f;
    Vector3 target;

    private void Start()
    {
        target = transform.position;
        target.y += speed * lifetime;
    }

    private void Update()
    {
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        lifetime -= Time.deltaTime;
        if (lifetime <= 0)
        {
            Destroy(gameObject);
        }
    }
}
