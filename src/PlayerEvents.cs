/// <summary>
/// Shared static callbacks, which any code may subscribe to or invoke, carrying a changed player
/// object or a received damage amount.
/// </summary>
public static class PlayerEvents
{
    public static System.Action<UnityEngine.GameObject> OnPlayerChanged;
    public static System.Action<float> OnDamageReceive;
}
