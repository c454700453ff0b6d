using UnityEngine;

/// <summary>
/// Весы: входящий урон уменьшается на 10% (перед применением любых остальных модификаторов).
/// </summary>
public class ScalesAbility : AbilityBase
{
    /// <summary>
    /// Multiplier on incoming damage: 0.9 turns 25 into 22 after rounding (22.5 rounds to even).
    /// </summary>
    [SerializeField]
    private float _defenseMultiplier = 0.9f;

    protected override void SubscribeToEvents()
    {
        Owner.OnBeforeTakeDamage += HandleIncomingDamage;
    }

    protected override void UnsubscribeFromEvents()
    {
        Owner.OnBeforeTakeDamage -= HandleIncomingDamage;
    }

    // Снижение урона на 10%.
    private void HandleIncomingDamage(ref int damage)
    {
        // Runs in OnBeforeTakeDamage, before the block in ApplyDefenses, so blocking 25 at 0.5
        // gives RoundToInt(22.5) and then the block.
        damage = Mathf.RoundToInt(damage * _defenseMultiplier);
    }
}
