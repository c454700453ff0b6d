/*
 * Adds the player's selected abilities as components on the object tagged "Player". For each
 * loadout entry it reads the AbilityBase on the entry's prefab and adds a fresh component of that
 * same type, so only the type carries over, not the prefab's field values. BattleManager runs this
 * before gathering combatants and summing boosts, so the added abilities are counted. Entries
 * without a prefab or an ability component are skipped with a warning.
 */
using UnityEngine;

/// <summary>
/// Применяет выбор активных способностей, добавляя их как компоненты к объекту игрока.
/// </summary>
public class PlayerLoadoutApplier : MonoBehaviour
{
    [SerializeField]
    private PlayerAbilityInventory playerInventory;

    public void ApplyLoadoutToPlayer()
    {
        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        if (playerObject == null)
        {
            Debug.LogError("Не найден объект игрока с тегом 'Player'!");
            return;
        }

        Debug.Log("--- Применение активных способностей игрока ---");

        foreach (var selectedAbility in playerInventory.activeLoadout)
        {
            if (selectedAbility.abilityPrefab == null)
            {
                Debug.LogWarning($"У способности '{selectedAbility.displayName}' не назначен префаб!");
                continue;
            }

            AbilityBase logicComponent = selectedAbility.abilityPrefab.GetComponent<AbilityBase>();
            if (logicComponent == null)
            {
                Debug.LogWarning($"На префабе способности '{selectedAbility.displayName}' не найден компонент, унаследованный от AbilityBase!");
                continue;
            }

            AbilityBase newAbility = playerObject.AddComponent(logicComponent.GetType()) as AbilityBase;
            if (newAbility != null)
            {
                Debug.Log($"На игрока добавлена способность: {selectedAbility.displayName}");
            }
        }
    }
}
