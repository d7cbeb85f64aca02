/*
 * Projectile that moves at _speed along the SetSpeed direction, damages the first ICanGetDamage it
 * overlaps whose tag differs from Tag, then triggers its destroy animation and is removed 0.5 s
 * later. Destruir also fires after _time seconds without a hit, and destruyendo blocks any further
 * hit meanwhile.
 */
using UnityEngine;

public class Bullet_RaldeRio : MonoBehaviour
{
    [SerializeField] private float _speed;
    [SerializeField] private float _damage;
    [SerializeField] private float _time;
    private Animator animator;

    public string Tag;
    private Rigidbody rb;
    private bool destruyendo;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        animator = GetComponentInChildren<Animator>();
    }

    void Start()
    {
        Invoke("Destruir", _time);
    }

    private void OnTriggerEnter(Collider collision)
    {
        // After Destruir, until the delayed destroy, it hits nothing more.
        if (destruyendo || collision.CompareTag(Tag)) { return; }

        if (collision.TryGetComponent(out ICanGetDamage canGetDamage))  //aqui se añade interface acordemente
        {

            canGetDamage.GetDamage(_damage);
            SoundManager.Instance.PlayBalaDaño();

            Destruir();

        }
        
    }

    private void Destruir()
    {
        destruyendo = true;
        Destroy(gameObject, 0.5f);
        animator.SetTrigger("Destruir");

    }
    public void SetSpeed(Vector3 direction)
    {
        // Normalizing makes the speed independent of the vector's length; a zero vector gives zero
        // velocity.
        rb.linearVelocity = direction.normalized * _speed;
    }
}
