using System;
using UnityEngine;

/// <summary>
/// A living body: the creature and every enemy. Bullets damage it through ICanGetDamage.
/// </summary>
public class EntityBase : MonoBehaviour, ICanGetDamage
{
    [SerializeField] protected float _speed = 5f;
    [SerializeField] protected float _maxHealth = 100f;

    protected Rigidbody rb;
    protected Animator animator;

    public float Health { get; protected set; }

    public event Action OnDied;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        animator = GetComponentInChildren<Animator>();
        Health = _maxHealth;
    }

    public virtual void GetDamage(float damage)
    {
        Health -= damage;
        if (Health <= 0)
            Die();
    }

    public virtual void Die()
    {
        OnDied?.Invoke();
        Destroy(gameObject);
    }

    public virtual void Move(Vector3 direction)
    {
        rb.linearVelocity = direction * _speed;
    }

    // El jugador ahora maneja este cuerpo
    public virtual void OnBodyChange()
    {
    }
}
