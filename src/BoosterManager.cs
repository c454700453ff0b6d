using System.Collections.Generic;
using UnityEngine;

// Этот файл напрямую управляет расчетом бустов. 

// BoosterManager оркестрирует: ищет все способности (AbilityBase) на сущностях, суммирует их предоставленные бусты и вызывает ApplyFinalBoosts.

/// <summary>
/// Применяет бусты ко всем слушателям из списка 
/// </summary>
public static class BoosterManager
{
    // Рассчитывает и применяет бусты ко всем боевым сущностям
    public static void CalculateAndApplyBoosters(IEnumerable<CombatEntity> allEntitiesInBattle)
    {
        // Boosts are added on top of current stats, so calling this twice for the same entity
        // stacks them.
        foreach (var entity in allEntitiesInBattle)
        {
            ApplyBoostersToEntity(entity);
        }
    }

    // Находит все способности на сущности, суммирует их бусты и вызывает ApplyFinalBoosts
    private static void ApplyBoostersToEntity(CombatEntity entity)
    {
        // Every AbilityBase on the same GameObject counts; abilities on child objects are not
        // collected.
        var abilities = entity.GetComponents<AbilityBase>();
        StatBoosts totalBoosts = new StatBoosts();

        foreach (var ability in abilities)
        {
            totalBoosts += ability.GetBoosts();
        }

        // Called once even with no abilities, which still resets health to the max.
        entity.ApplyFinalBoosts(totalBoosts);
    }
}
