using UnityEngine;

/// <summary>
/// Damages the first ICanGetDamage it touches whose tag differs from Tag, then plays its destroy
/// animation and is removed half a second later.
/// </summary>
public class Bullet : MonoBehaviour
{
    [SerializeField] private float _speed;
    [SerializeField] private float _damage;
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
        // Removes bullets that never hit anything after 10 seconds.
        Invoke("Destruir", 10f);
    }

    private void OnTriggerEnter(Collider collision)
    {
        // Tag is the shooter's tag, so a bullet ignores its own side; after Destruir it hits nothing.
        if (destruyendo || collision.CompareTag(Tag)) { return; }

        if (collision.TryGetComponent(out ICanGetDamage canGetDamage))  //aqui se añade interface acordemente

        {

            canGetDamage.GetDamage(_damage);

            Destruir();

        }
        
    }

    private void Destruir()
    {
        SoundManager.Instance.PlayBalaDaño();
        // The 0.5 s delay lets the destroy animation play; the bullet hits nothing more meanwhile.
        destruyendo = true;
        Destroy(gameObject, 0.5f);
        animator.SetTrigger("Destruir");

    }
    public void SetSpeed(Vector3 direction)
    {
        rb.linearVelocity = direction.normalized * _speed;
    }
}
