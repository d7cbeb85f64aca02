using UnityEngine;

/// <summary>
/// The creature the player starts in: touching an enemy takes that body and hides the creature
/// until PlayerManager.ResetPlayer brings it back.
/// </summary>
public class Player : EntityBase
{
    [SerializeField] private MusicFader musicFader;

    public void Curar()
    {
        Health = _maxHealth;
    }

    public override void GetDamage(float damage)
    {
        PlayerEvents.OnDamageReceive?.Invoke(damage);
        base.GetDamage(damage);
    }

    public override void Die()
    {
        GameManager.Instance.GameOver();
        musicFader.FadeToDeathMusic();
        base.Die();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.TryGetComponent(out Enemy enemy)) return;

        PlayerManager.Instance.SetPlayer(enemy.gameObject);
        gameObject.SetActive(false);
    }
}
