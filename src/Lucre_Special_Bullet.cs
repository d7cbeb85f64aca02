using UnityEngine;

/// <summary>
/// Like Bullet, but every time it is destroyed, hit or timeout, it leaves an Acido puddle where it
/// was.
/// </summary>
public class Lucre_Special_Bullet : MonoBehaviour
{
    [SerializeField] private float _speed;
    [SerializeField] private float _damage;
    [SerializeField] private float _time;
    [SerializeField] private Acido CharcoPrefab;
    private Animator animator;

    public string Tag;
    private Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        animator = GetComponentInChildren<Animator>();
    }
    void Start()
    {
        Invoke("Destruir", 10f);
    }

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.CompareTag(Tag)) { return; }

        if (collision.TryGetComponent(out ICanGetDamage canGetDamage))  //aqui se añade interface acordemente

        {

            canGetDamage.GetDamage(_damage);
            SoundManager.Instance.PlayBalaDaño();

            Destruir();

        }
        
    }

    public void SetSpeed(Vector3 direction)
    {
        rb.linearVelocity = direction.normalized * _speed;
    }


    private void Destruir()
    {
        Destroy(gameObject, 0.5f);
        animator.SetTrigger("Destruir");

    }
    private void OnDestroy()
    {
        // Runs on any destruction, including scene unload, so a puddle can be created while the
        // scene is being torn down.
        var acido = Instantiate(CharcoPrefab, transform.position, Quaternion.identity);
                // Passes on this object's Unity tag, not the Tag field used to ignore the shooter.
                acido.Tag = tag;
            }

}
