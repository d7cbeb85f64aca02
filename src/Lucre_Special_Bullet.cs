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
    private bool destruyendo;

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
        // After Destruir, until the delayed destroy, it hits nothing more.
        if (destruyendo || collision.CompareTag(Tag)) { return; }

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
        destruyendo = true;
        Destroy(gameObject, 0.5f);
        animator.SetTrigger("Destruir");

    }
    private void OnDestroy()
    {
        // Runs on any destruction; while the scene is being torn down no puddle is left.
        if (!gameObject.scene.isLoaded) return;
        var acido = Instantiate(CharcoPrefab, transform.position, Quaternion.identity);
                // Passes on the shooter's Tag, so the puddle ignores the same side as the bullet.
                acido.Tag = Tag;
            }

}
