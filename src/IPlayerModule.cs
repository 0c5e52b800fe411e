/// <summary>
/// Interface for player modules that respond to lifecycle events.
/// </summary>
public interface IPlayerModule
{
    void OnPlayerLand();
    void OnPlayerJump();
    void OnPlayerAttack();
    void OnPlayerDamaged();
}
