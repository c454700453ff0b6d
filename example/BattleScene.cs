// The engine's part of the start: builds in code what the battle scene and the asset files would
// hold, its serialized fields set before Awake as a scene load does.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using TMPro;
using UltEvents;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the built scene's objects so that BattleCommands can drive and read them; Build is the
/// only code that fills these fields.
/// </summary>
public class BattleScene
{
    /// <summary>Screen points: the dragon's middle, and a spot where nothing is.</summary>
    public static readonly Vector3 DragonPoint = new Vector3(400, 300, 0), EmptyPoint = new Vector3(50, 50, 0);

    public AbilityDatabase Database;
    public PlayerAbilityInventory Inventory;
    public TurnManager Turns;
    public PlayerEntity Player;
    public Enemy Dragon;
    public Animator PlayerAnimator, DragonAnimator;
    public TextMeshProUGUI PlayerHealth, PlayerDamage, DragonHealth, DragonDamage;
    public GameObject PauseCanvas, RewardScreen;
    public TextMeshProUGUI[] CardNames = new TextMeshProUGUI[3];
    public Button[] CardButtons = new Button[3];

    /// <summary>Unloads the scene before, builds this one and loads it; the abilities named become
    /// the player's active loadout.</summary>
    public static BattleScene Build(params string[] loadout)
    {
        // Objects, coroutines, tweens and time are static in Engine, so without Unload the objects
        // of an earlier Build would stay and still get frames. From BeginLoad until EndLoad, no
        // script gets Awake, so the Engine.Set calls below fill fields before any Awake reads
        // them.
        Engine.Unload();
        Engine.BeginLoad();
        var scene = new BattleScene();

        // These assets are not GameObjects, so they are not in Engine.Objects and Unload leaves
        // them alone; each Build makes new ones.
        scene.Database = ScriptableObject.CreateInstance<AbilityDatabase>();
        scene.Database.allAbilities = new[]
        {
            Ability<ClawsAbility>("Когти", "+3 к базовой и тяжелой атаке, но -20% к эффективности блока."),
            Ability<ScalesAbility>("Весы", "Входящий урон уменьшается на 10% (перед применением любых остальных модификаторов)."),
            Ability<VampirismAbility>("Вампиризм", "Лечит владельца на 10% от нанесённого урона после атаки."),
        }.ToList();
        scene.Inventory = ScriptableObject.CreateInstance<PlayerAbilityInventory>();
        // Both lists start empty, so the inventory holds only what SetActiveLoadout is given from
        // the names below.
        scene.Inventory.unlockedAbilities = new();
        scene.Inventory.activeLoadout = new();
        var chosen = new List<AbilityDefinition>();
        foreach (string name in loadout)
        {
            // The match is exact on displayName, so a command-line name must equal one of the
            // three strings above. A name given twice is added to chosen twice, and no names give
            // an empty loadout.
            var ability = scene.Database.allAbilities.Find(a => a.displayName == name);
            if (ability == null) { Console.WriteLine($"No ability named {name}: skipped."); }
            else { chosen.Add(ability); }
        }
        scene.Inventory.SetActiveLoadout(chosen);

        // Camera.main looks for this tag, and PointerEvents needs Camera.main to cast a ray.
        // Placing the camera at z -10 puts the ray's start in front of the dragon's box, which
        // spans z -0.5 to 0.5.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();

        var player = new GameObject("Player") { tag = "Player" };
        scene.Player = player.AddComponent<PlayerEntity>();
        scene.Player.Initiative = 10;
        // The same three event objects are put into the player and given the dragon's rage methods
        // below, so an invoke on a player event calls straight into that EnemyRage. The light and
        // heavy events share ReducingRage.
        UltEvent lightAttack = new UltEvent(), heavyAttack = new UltEvent(), defend = new UltEvent();
        Engine.Set(scene.Player, "_onLightAttackEvent", lightAttack);
        Engine.Set(scene.Player, "_onHeavyAttackEvent", heavyAttack);
        Engine.Set(scene.Player, "_onDefendEvent", defend);
        // The animator sits on a child named Look, not on the player object itself.
        scene.PlayerAnimator = Look(player);

        // The dragon is a child of this object. PointerEvents sends enter and exit to the hit
        // object and to each of its parents, so this HoverAnimation hears the pointer whenever the
        // ray hits the dragon's collider.
        var hoverArea = new GameObject("Hover Area");
        Engine.Set(hoverArea.AddComponent<HoverAnimation>(), "_player", scene.PlayerAnimator);
        var dragon = new GameObject("Dragon");
        dragon.transform.SetParent(hoverArea.transform);
        dragon.transform.position = DragonPoint;
        scene.Dragon = dragon.AddComponent<Enemy>();
        var rage = dragon.AddComponent<EnemyRage>();
        // The box spans x 300 to 500 and y 200 to 400 around DragonPoint (400, 300). A screen
        // point of (400, 300) becomes a ray from (400, 300, -10) along +z and hits the box, while
        // EmptyPoint (50, 50) falls outside it and hits nothing.
        dragon.AddComponent<BoxCollider>().size = new Vector3(200, 200, 1);
        scene.DragonAnimator = Look(dragon);
        defend.AddPersistentCall(rage.IncreasingRage);
        lightAttack.AddPersistentCall(rage.ReducingRage);
        heavyAttack.AddPersistentCall(rage.ReducingRage);

        // Each stat gets its own object, with an EntityStatsUI that points at the fighter and at
        // this text; Status reads the returned text.
        scene.PlayerHealth = StatText(scene.Player, EntityStatsUI.StatType.Health);
        scene.PlayerDamage = StatText(scene.Player, EntityStatsUI.StatType.Damage);
        scene.DragonHealth = StatText(scene.Dragon, EntityStatsUI.StatType.Health);
        scene.DragonDamage = StatText(scene.Dragon, EntityStatsUI.StatType.Damage);

        scene.PauseCanvas = new GameObject("Pause Canvas");

        scene.RewardScreen = new GameObject("Reward Screen");
        var cards = new AbilityCardUI[3];
        for (int i = 0; i < cards.Length; i++)
        {
            // Each card gets Name, Select, Description and Icon children. The Name text and the
            // Select button are also kept in the scene's arrays at index i, which is card i + 1,
            // for Status and the pick command.
            cards[i] = Child<AbilityCardUI>(scene.RewardScreen, $"Card {i + 1}");
            scene.CardNames[i] = Child<TextMeshProUGUI>(cards[i].gameObject, "Name");
            scene.CardButtons[i] = Child<Button>(cards[i].gameObject, "Select");
            Engine.Set(cards[i], "nameText", scene.CardNames[i]);
            Engine.Set(cards[i], "descriptionText", Child<TextMeshProUGUI>(cards[i].gameObject, "Description"));
            Engine.Set(cards[i], "iconImage", Child<Image>(cards[i].gameObject, "Icon"));
            Engine.Set(cards[i], "selectButton", scene.CardButtons[i]);
        }
        var rewards = scene.RewardScreen.AddComponent<AbilityRewardController>();
        Engine.Set(rewards, "abilityDatabase", scene.Database);
        Engine.Set(rewards, "playerInventory", scene.Inventory);
        Engine.Set(rewards, "abilityCards", cards);
        // This runs while still loading, so SetActive only clears activeSelf. EndLoad then skips
        // the whole reward subtree, and its scripts first get Awake and OnEnable when Settle
        // activates it after a won battle.
        scene.RewardScreen.SetActive(false);

        // Last, so that the fighters and the stat texts have started when the battle starts.
        var manager = new GameObject("Battle Manager") { tag = "battleManager" };
        scene.Turns = manager.AddComponent<TurnManager>();
        // The listener is added at build time; nothing calls it before the manager's scripts run.
        scene.Turns.OnRoundStarted.AddListener(rage.ApplyPendingRage);
        // A misspelt field name makes Engine.Set throw MissingFieldException, which ends Build.
        Engine.Set(manager.AddComponent<PlayerLoadoutApplier>(), "playerInventory", scene.Inventory);
        Engine.Set(manager.AddComponent<BattleManager>(), "_pauseCanvas", scene.PauseCanvas);

        // Awake and OnEnable now run for every active component, in the order the objects were
        // made. Start waits for the first Engine.Frame.
        Engine.EndLoad();
        return scene;
    }

    /// <summary>An ability's asset, its prefab an inactive object that holds the ability.</summary>
    static AbilityDefinition Ability<T>(string name, string description) where T : AbilityBase
    {
        // The prefab is made inactive, so EndLoad and FindObjectsOfType skip it and its ability
        // script never wakes.
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        prefab.AddComponent<T>();
        var definition = ScriptableObject.CreateInstance<AbilityDefinition>();
        definition.displayName = name;
        definition.description = description;
        definition.icon = new Sprite();
        definition.abilityPrefab = prefab;
        return definition;
    }

    /// <summary>The child that shows a fighter: its animator and sprite.</summary>
    static Animator Look(GameObject fighter)
    {
        var look = Child<SpriteRenderer>(fighter, "Look").gameObject;
        return look.AddComponent<Animator>();
    }

    static TextMeshProUGUI StatText(CombatEntity target, EntityStatsUI.StatType statType)
    {
        var text = new GameObject($"{statType} text").AddComponent<TextMeshProUGUI>();
        var stats = text.gameObject.AddComponent<EntityStatsUI>();
        Engine.Set(stats, "_target", target);
        Engine.Set(stats, "_statType", statType);
        Engine.Set(stats, "_text", text);
        return text;
    }

    /// <summary>
    /// The child is active and parented at once, so its activeInHierarchy follows the parent's.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }
}
