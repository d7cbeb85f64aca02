using UnityEngine;

/// <summary>
/// Base of the enemies: keeps the current player, and fires DoAttack and DoSpecial at most once per
/// their cooldown. When the player is inside, PlayerController drives it.
/// </summary>
public abstract class Enemy : EntityBase
{
    [SerializeField] private float _attackCooldown = 1f;
    [SerializeField] protected float _specialCooldown = 3f;

    protected GameObject player;
    protected bool playerInside;
    private float nextAttack;
    private float nextSpecial;

    /// <summary>
    /// Ground point under the mouse, handed over by PlayerController while the player is inside.
    /// </summary>
    public Vector3 MousePosition { get; set; }

    protected float PlayerDistance => Vector3.Distance(transform.position, player.transform.position);
    protected Vector3 PlayerDirection => player.transform.position - transform.position;

    private void OnEnable()
    {
        PlayerEvents.OnPlayerChanged += UpdatePlayer;
    }

    private void OnDisable()
    {
        PlayerEvents.OnPlayerChanged -= UpdatePlayer;
    }

    public void Attack(Vector3 direction)
    {
        if (Time.time < nextAttack) return;
        nextAttack = Time.time + _attackCooldown;
        DoAttack(direction);
    }

    public void Special(Vector3 direction)
    {
        if (Time.time < nextSpecial) return;
        nextSpecial = Time.time + _specialCooldown;
        DoSpecial(direction);
    }

    protected abstract void DoAttack(Vector3 direction);

    // RaldeRio has no special
    protected virtual void DoSpecial(Vector3 direction)
    {
    }

    protected virtual void UpdatePlayer(GameObject p)
    {
        player = p;
    }

    public override void OnBodyChange()
    {
        playerInside = true;
    }

    public override void Die()
    {
        // El jugador vuelve a su cuerpo original
        if (playerInside)
            PlayerManager.Instance.ResetPlayer(gameObject);

        base.Die();
    }
}
