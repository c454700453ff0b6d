using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Центральный контроллер боя.
/// 1. Спавнит игрока с инвентаря
/// 2. Собирает всех участников боя.
/// 3. Применяет стартовые бусты от способностей.
/// 4. Запускает TurnManager.
/// 5. Следит за условиями победы/поражения.
/// </summary>
[RequireComponent(typeof(TurnManager))] // Этот компонент обязан быть на объекте для боя
public class BattleManager : MonoBehaviour
{
    [Header("UI Settings")]
    [SerializeField] 
    private GameObject _pauseCanvas;

    // Ссылки на ключевые компоненты
    private PlayerLoadoutApplier _loadoutApplier;
    private TurnManager _turnManager;

    // Состояние боя
    private bool _isPaused = false;

    private void Awake()
    {
        // Кэшируем ссылки на компоненты, чтобы не использовать GetComponent в Update()
        _loadoutApplier = GetComponent<PlayerLoadoutApplier>();
        // TurnManager is required on this object, but PlayerLoadoutApplier is not; without it
        // InitializeBattle fails on the first line.
        _turnManager = GetComponent<TurnManager>();

        // Подписываемся на событие смерти, чтобы знать, когда нужно проверять победу/поражение
        _turnManager.OnCombatantDied.AddListener(CheckWinLoseConditions);

        // Скрываем UI паузы, если он был включен в редакторе
        if (_pauseCanvas != null)
        {
            _pauseCanvas.SetActive(false);
        }
    }

    private void Update()
    {
        // Проверяем нажатие клавиши Esc для паузы/возобновления
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Pause is toggled here even while paused, since Update still runs when timeScale is
            // 0.
            TogglePause();
        }
    }

    private void Start()
    {
        // Runs in Start so every CombatEntity has finished Awake and set its base stats before
        // boosts are applied.
        InitializeBattle();
    }

    private void InitializeBattle()
    {
        // Abilities must be added before entities are collected and boosts summed, or the new
        // abilities give no boosts.
        _loadoutApplier.ApplyLoadoutToPlayer();

        // 1. Собираем всех участников боя со сцены
        List<CombatEntity> combatants = FindObjectsOfType<CombatEntity>().ToList();

        // With nobody on the scene, TurnManager is never started.
        if (combatants.Count == 0)
        {
            Debug.LogError("На сцене нет участников! Бой отменен.");
            return;
        }

        // 2. Применяем стартовые бусты от способностей и снаряжения.
        BoosterManager.CalculateAndApplyBoosters(combatants);

        Debug.Log("--- Бой начался ---");

        // 3. Запускаем менеджер очередности ходов (он сам установит инициативу и начнет первый ход)
        _turnManager.StartTurns(combatants);
    }

    // <summary>
    // Проходит по списку и применяет бусты
    // </summary>
    private void ApplyAllStartBoosters(List<CombatEntity> combatants)
    {
        // Same summing as BoosterManager; the two must not both run, or boosts are applied twice.
        foreach (var entity in combatants)
        {
            var abilities = entity.GetComponents<AbilityBase>();
            StatBoosts finalBoosts = new StatBoosts();

            foreach (var ability in abilities)
            {
                finalBoosts += ability.GetBoosts();
            }

            // Also resets health to the new maximum, so this must run before any damage is taken.
            entity.ApplyFinalBoosts(finalBoosts);
        }
    }

    // <summary>
    // Вызывается при смерти любой сущности для проверки итогов боя.
    // </summary>
    private void CheckWinLoseConditions(CombatEntity deadEntity)
    {
        // Получаем актуальный список живых бойцов из менеджера очередности
        List<CombatEntity> alivePlayers = _turnManager.AliveCombatants
            .Where(e => e.IsPlayerControlled)
            .ToList();

        // Reads TurnManager's list at death time; the dead entity must already be removed from it
        // for the counts to be right.
        List<CombatEntity> aliveEnemies = _turnManager.AliveCombatants
            .Where(e => !e.IsPlayerControlled)
            .ToList();

        // Проверяем условия ПОРАЖЕНИЯ И ПОБЕДЫ
        if (alivePlayers.Count == 0)
        {
            // Loss is checked first, so if both sides end up empty the result is a defeat.
            EndBattle("ПОРАЖЕНИЕ!");
        }
        else if (aliveEnemies.Count == 0)
        {
            EndBattle("ПОБЕДА!");
        }
    }

    private void EndBattle(string resultMessage)
    {
        // Only logs the result; turns are not stopped here.
        Debug.Log($"<color=yellow>{resultMessage}</color>");
    }

    /// <summary>
    ///  Переключает состояние паузы
    /// </summary>
    public void TogglePause()
    {
        // timeScale 0 stops WaitForSeconds in coroutines and tweens using scaled time, but Input
        // still reaches Update.
        _isPaused = !_isPaused;
        UpdatePauseState();
    }

    /// <summary>
    /// Обновляет TimeScale и показывает/скрывает UI паузы
    /// </summary>
    private void UpdatePauseState()
    {
        if (_isPaused)
        {
            // Замораживаем игровое время
            Time.timeScale = 0f; 
            Debug.Log("--- ИГРА НА ПАУЗЕ ---");
            if (_pauseCanvas != null)
            {
                _pauseCanvas.SetActive(true);
            }
        }
        else
        {
            // Возобновляем игровое время
            Time.timeScale = 1f;
            Debug.Log("--- ИГРА ВОЗОБНОВЛЕНА ---");
            if (_pauseCanvas != null)
            {
                _pauseCanvas.SetActive(false);
            }
        }
    }
}
