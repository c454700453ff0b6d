using UnityEngine;

/// Структура-контейнер для передачи бустов способностей к финальному объекту.
/// Содержит "плоские" бусты (MaxHealthBonus, BaseDamageBonus, HeavyDamageBonus)
/// и мультипликативные BlockMitigationBonus.

/// Структура-контейнер для передачи нужных бустов
/// 
[System.Serializable]
public struct StatBoosts
{
    // Аддитивные бусты
    public int MaxHealthBonus;
    /// <summary>
    /// Flat bonuses are added straight to the entity's stats and may be negative.
    /// </summary>
    public int BaseDamageBonus;
    public int HeavyDamageBonus;

    // Мультипликативные бонусы
    // Например, 0.1 означает +10% снятия урона, -0.2 означает -20% (штраф)
    public float BlockMitigationBonus; 

    // Оператор "+" для легкого суммирования всех бустов
    public static StatBoosts operator +(StatBoosts a, StatBoosts b)
    {
        // Plain field-wise sum, so order of abilities does not matter; two Claws give
        // BaseDamageBonus 6 and BlockMitigationBonus -0.4.
        return new StatBoosts
        {
            MaxHealthBonus = a.MaxHealthBonus + b.MaxHealthBonus,
            BaseDamageBonus = a.BaseDamageBonus + b.BaseDamageBonus,
            HeavyDamageBonus = a.HeavyDamageBonus + b.HeavyDamageBonus,
            BlockMitigationBonus = a.BlockMitigationBonus + b.BlockMitigationBonus
        };
    }
}
