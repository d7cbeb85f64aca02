/*
 * Removes its object _time seconds after Start; Lucre_Special_Bullet sets its Tag when spawning
 * it.
 */
using UnityEngine;

public class Acido : MonoBehaviour
{
    [SerializeField] private float _damage;
    [SerializeField] private float _time;
    [SerializeField] private bool isCooldown;

    public string Tag;
    void Start()
    {
        Destroy(gameObject, _time);
    }
    void Update()
    {
        
    }
}
