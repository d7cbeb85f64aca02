using UnityEngine;

public class Bullet_Doña : MonoBehaviour
{
    [SerializeField] float _speed,_damage,_time;
    public string Tag;
    Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        Destroy(gameObject, _time);
    }
    private void OnTriggerEnter(Collider collision)
    {
       
        if (collision.CompareTag(Tag)) return;

        // Only damageable colliders stop the bullet; others are passed through.
        if(collision.TryGetComponent<ICanGetDamage>(out ICanGetDamage daño))
        {
            daño.GetDamage(_damage);
            Destroy(gameObject);
        }
    }
    public void SetSpeed(Vector3 direction)
    {
        // Normalized so any direction length gives exactly _speed; a zero vector leaves it
        // motionless.
        rb.linearVelocity = direction.normalized * _speed;
    }
}
