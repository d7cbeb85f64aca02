/// <summary>
/// Contract for objects that hold a health value, take damage amounts and can die.
/// </summary>
public interface ICanGetDamage
{
    public float Health { get; }
    public void GetDamage(float damage);
    public void Die();
}
