using UnityEngine;

/// <summary>
/// Когти: +3 к базовой и тяжелой атаке, но -20% к эффективности блока.
/// </summary>
public class ClawsAbility : AbilityBase
{
    [SerializeField]
    private int _attackBonus = 3;
    [SerializeField]
    private float _blockPenalty = -0.2f;

    // Метод, возвращающий бусты, полученные от способности
    public override StatBoosts GetBoosts()
    {
        // The same bonus goes to light and heavy attacks; the penalty lowers block mitigation, for
        // example 0.5 - 0.2 = 0.3.
        return new StatBoosts
        {
            BaseDamageBonus = _attackBonus,
            HeavyDamageBonus = _attackBonus,

            BlockMitigationBonus = _blockPenalty
        };
    }
}
