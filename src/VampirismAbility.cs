/*
 * Heals the owner by a fraction of each hit it lands, listening to OnAfterDealDamage only while
 * enabled.
 */
using UnityEngine;

/// <summary>
/// Вампиризм: лечит владельца на 10% от нанесённого урона после атаки.
/// </summary>
public class VampirismAbility : AbilityBase
{
    [SerializeField] 
    private float _lifestealPercent = 0.1f; 

    protected override void SubscribeToEvents()
    {
        Owner.OnAfterDealDamage += HandleDamageDealt;
    }

    protected override void UnsubscribeFromEvents()
    {
        Owner.OnAfterDealDamage -= HandleDamageDealt;
    }

    private void HandleDamageDealt(int damageDealt)
    {
        // At 0.1, a 25-damage hit heals floor(2.5) = 2; hits under 10 heal nothing.
        int healAmount = Mathf.FloorToInt(damageDealt * _lifestealPercent);
        if (healAmount > 0)
        {
            Owner.Heal(healAmount);
            Debug.Log($"[{Owner.EntityName}] 'Вампиризм' восстановил {healAmount} ХП!");
        }
    }
}
