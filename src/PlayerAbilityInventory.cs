using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Простой ассет (по сути json). Хранит способности игрока
/// </summary>
[CreateAssetMenu(fileName = "Player Ability Inventory", menuName = "Abilities/Player Inventory")]
public class PlayerAbilityInventory : ScriptableObject
{
    [Header("Все способности, которые игрок открыл")]
    public List<AbilityDefinition> unlockedAbilities;

    [Header("Способности, выбранные для текущего боя")]
    public List<AbilityDefinition> activeLoadout;

    public void AddUnlockedAbility(AbilityDefinition newAbility)
    {
        // Duplicates are skipped, so picking an already unlocked ability changes nothing.
        if (!unlockedAbilities.Contains(newAbility))
        {
            unlockedAbilities.Add(newAbility);
        }
    }

    public void SetActiveLoadout(List<AbilityDefinition> selectedAbilities)
    {
        // The loadout is replaced, not merged; the caller's list is copied into it.
        activeLoadout.Clear();
        activeLoadout.AddRange(selectedAbilities);
    }
    /// <summary>
    /// Очистка всех способностей. Нужно будет при рестарте уровня и тому подобных ситуациях
    /// </summary>
    public void Reset()
    {
        unlockedAbilities.Clear();
        activeLoadout.Clear();
    }
}
