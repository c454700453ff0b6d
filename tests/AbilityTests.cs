/*
 * Checks the ability code outside a battle: random picks from AbilityDatabase, the boosts
 * BoosterManager sums, the list rules of PlayerAbilityInventory, and how PlayerLoadoutApplier
 * copies loadout prefabs onto the player. Each test builds its objects by hand on the empty scene
 * that SceneTest gives it, and finds the expected warnings in the recorded Log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class AbilityTests : SceneTest
{
    /// <summary>
    /// Builds count bare definitions named from 'Ability 1' upward, so index 0 is 'Ability 1'; the
    /// warnings checked below depend on that numbering.
    /// </summary>
    static List<AbilityDefinition> Definitions(int count) =>
        Enumerable.Range(1, count).Select(i =>
        {
            var definition = ScriptableObject.CreateInstance<AbilityDefinition>();
            definition.displayName = $"Ability {i}";
            return definition;
        }).ToList();

    [Fact]
    public void DatabaseGivesDistinctPicksAndTheWholePoolWhenAskedForMore()
    {
        var database = ScriptableObject.CreateInstance<AbilityDatabase>();
        database.allAbilities = Definitions(4);

        // Three picks from four must have no repeats, and the pool must still hold all four
        // afterwards.
        var picks = database.GetRandomAbilities(3);
        Assert.Equal(3, picks.Distinct().Count());
        Assert.Equal(4, database.allAbilities.Count);

        // Asking for more than the pool holds returns every definition in pool order, with a
        // warning.
        Assert.Equal(database.allAbilities, database.GetRandomAbilities(5));
        Assert.Contains("Запрошено больше способностей, чем есть в базе! Возвращаю все.", Log);
    }

    [Fact]
    public void BoosterManagerSumsTheBoostsOfAllAbilitiesAndAppliesThem()
    {
        var fighter = new GameObject("Fighter");
        var entity = fighter.AddComponent<CombatEntity>();
        fighter.AddComponent<ClawsAbility>();
        fighter.AddComponent<ClawsAbility>();
        fighter.AddComponent<VampirismAbility>();
        // The damage comes first, so the last assertion shows that applying the boosters brings
        // Health back to 100.
        entity.TakeDamage(30);

        BoosterManager.CalculateAndApplyBoosters(new[] { entity });

        Assert.Equal(31, entity.BaseDamage);
        Assert.Equal(51, entity.HeavyDamage);
        Assert.Equal(0.1f, entity.BlockMitigation, 5);
        Assert.Equal(100, entity.Health);
    }

    [Fact]
    public void InventoryUnlocksOnceReplacesTheLoadoutAndResets()
    {
        var inventory = ScriptableObject.CreateInstance<PlayerAbilityInventory>();
        inventory.unlockedAbilities = new List<AbilityDefinition>();
        inventory.activeLoadout = new List<AbilityDefinition>();
        var abilities = Definitions(3);

        inventory.AddUnlockedAbility(abilities[0]);
        // A second add of the same definition is ignored.
        inventory.AddUnlockedAbility(abilities[0]);
        Assert.Single(inventory.unlockedAbilities);

        inventory.SetActiveLoadout(abilities.Take(2).ToList());
        // The second loadout replaces the first rather than adding to it.
        inventory.SetActiveLoadout(abilities.Skip(2).ToList());
        Assert.Equal(new[] { abilities[2] }, inventory.activeLoadout);

        inventory.Reset();
        Assert.Empty(inventory.unlockedAbilities);
        Assert.Empty(inventory.activeLoadout);
    }

    [Fact]
    public void LoadoutApplierSkipsBrokenDefinitionsWithAWarningAndAddsTheRest()
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<PlayerEntity>();
        var abilities = Definitions(3);
        // The three definitions cover three cases: no prefab, a prefab with no AbilityBase, and an
        // inactive prefab that does carry ClawsAbility.
        abilities[1].abilityPrefab = new GameObject("Empty prefab");
        abilities[2].abilityPrefab = new GameObject("Claws prefab");
        abilities[2].abilityPrefab.SetActive(false);
        abilities[2].abilityPrefab.AddComponent<ClawsAbility>();
        var inventory = ScriptableObject.CreateInstance<PlayerAbilityInventory>();
        inventory.activeLoadout = abilities;
        var applier = new GameObject("Battle Manager").AddComponent<PlayerLoadoutApplier>();
        // Engine.Set gives the applier its inventory through the field named playerInventory.
        StandIn.Engine.Set(applier, "playerInventory", inventory);

        applier.ApplyLoadoutToPlayer();

        Assert.Contains("У способности 'Ability 1' не назначен префаб!", Log);
        Assert.Contains("На префабе способности 'Ability 2' не найден компонент, унаследованный от AbilityBase!", Log);
        // Only the Claws from the inactive prefab reaches the player, so an inactive prefab is
        // still used.
        Assert.Single(player.GetComponents<AbilityBase>());
        Assert.NotNull(player.GetComponent<ClawsAbility>());
    }
}
