using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Это наша общая база всех способностей, которые когда-либо будут. Нужно для того, чтобы показывать игроку случайные способности. 
/// Представляет собой просто ассет
/// </summary>
[CreateAssetMenu(fileName = "Ability Database", menuName = "Abilities/Ability Database")]
public class AbilityDatabase : ScriptableObject
{
    /// <summary>
    /// Список всех способностей в игре
    /// </summary>
    public List<AbilityDefinition> allAbilities;

    /// <summary>
    /// Сроит новый список из N случайных уникальных способностей.
    /// </summary>
    /// <param name="count">Количество способностей, которое нужно вернуть.</param>
    public List<AbilityDefinition> GetRandomAbilities(int count)
    {

        // With too few abilities the whole pool is returned as a copy, so the result can be
        // shorter than count.
        if (count > allAbilities.Count)
        {
            Debug.LogWarning("Запрошено больше способностей, чем есть в базе! Возвращаю все.");
            return new List<AbilityDefinition>(allAbilities);
        }

        // Создаем новый список, чтобы вернуть случайные способности
        List<AbilityDefinition> randomAbilities = new List<AbilityDefinition>();

        // Picks are drawn from a copy and removed from it, so no ability repeats and allAbilities
        // stays untouched.
        List<AbilityDefinition> tempPool = new List<AbilityDefinition>(allAbilities);

        for (int i = 0; i < count; i++)
        {
            // The int overload of Random.Range excludes the upper bound, so the index is always
            // valid for the shrinking pool.
            int randomIndex = Random.Range(0, tempPool.Count);

            randomAbilities.Add(tempPool[randomIndex]);

            tempPool.RemoveAt(randomIndex);
        }

        return randomAbilities;
    }
}
