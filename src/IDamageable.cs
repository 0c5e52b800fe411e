/// <summary>
/// Contract for objects that take damage as a float amount.
/// </summary>
public interface IDamageable
{
    void TakeDamage(float amount);
}
