/*
 * Spawns bulletPrefab at this transform, sends it along direction, and gives it the parent
 * EntityBase's tag.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [SerializeField] private Bullet bulletPrefab;

    public void Shoot(Vector2 direction)
    {
        var bullet = Instantiate(bulletPrefab, transform.position, transform.rotation);
        bullet.SetSpeed(direction);
        bullet.tag = GetComponentInParent<EntityBase>().tag;
    }
}
