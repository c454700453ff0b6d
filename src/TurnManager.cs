using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Центральный класс, управляющий ходами в режиме TBS. 
/// Определяет, кто находится на поле боя (список проигрывателей и ботов), 
/// сортирует их по Initiative и пускает в бой по одному за раз. 
/// Все ходы происходят строго по очереди!
/// </summary>
public class TurnManager : MonoBehaviour
{
    public enum TurnState
    {
        ActiveTurn,
        Busy,
        Stopped
    }

    [SerializeField] private TurnState _currentState = TurnState.Stopped;

    /// <summary> Все участники боя. </summary>
    [Header("Участники сражения")]
    [SerializeField] private List<CombatEntity> _allCombatants = new List<CombatEntity>();

    private CombatEntity _currentEntity;

    /// <summary>Очередь ходов текущего раунда</summary>
    private List<CombatEntity> _turnQueue = new List<CombatEntity>();

    /// <summary>
    /// Событие начала нового раунда. 
    /// </summary>
    public UnityEvent OnRoundStarted = new UnityEvent();

    /// <summary>
    /// Событие, которое происходит, когда кто-то погибает.
    /// </summary>
    public UnityEvent<CombatEntity> OnCombatantDied = new UnityEvent<CombatEntity>();

    /// <summary>
    /// Событие о старте хода. Например, чтобы отображать, чей тейрн
    /// </summary>
    [Header("События")]
    [SerializeField] private UnityEvent<CombatEntity> _onTurnStarted;

    /// <summary>
    /// Сейчас ход игрока...
    /// </summary>
    public bool IsPlayerTurn => _currentEntity != null && _currentEntity.IsPlayerControlled && _currentState == TurnState.ActiveTurn;

    /// <summary>
    /// Все живые участники боя
    /// </summary>
    public List<CombatEntity> AliveCombatants => _allCombatants;

    #region Стартуем ходы
    /// <summary>
    /// Запуск раундов
    /// </summary>
    /// <param name="combatants">Все участники, которые могут ходить</param>
    public void StartTurns(List<CombatEntity> combatants)
    {
        // The list is copied so later removals on death do not change the caller's list.
        _allCombatants = new List<CombatEntity>(combatants);
        _currentState = TurnState.Busy;
        StartNewRound();
    }

    /// <summary>
    /// Новый раунд. Очередь формируется заново, в порядке инициативы
    /// </summary>
    private void StartNewRound()
    {
        OnRoundStarted?.Invoke();
        // Each round rebuilds the queue from the survivors, so anyone removed from _allCombatants
        // never gets another turn.
        _turnQueue = new List<CombatEntity>(_allCombatants);
        SortQueue();
        Debug.Log("--- Начало нового раунда ---");
        NextTurn();
    }

    /// <summary>
    /// Даем ход следующему участнику. Если он последний, то переходим на новый раунд.
    /// </summary>
    private void NextTurn()
    {
        // An empty queue ends the round; with no combatants left the manager stops instead of
        // looping through empty rounds forever.
        if (_turnQueue.Count == 0)
        {
            if (_allCombatants.Count > 0)
                StartNewRound();
            else
                _currentState = TurnState.Stopped;
            return;
        }

        // The head of the queue is taken and removed before StartTurn runs, so a reentrant
        // FinishCurrentTurn or death inside StartTurn sees the next entity, not this one.
        _currentEntity = _turnQueue[0];
        _turnQueue.RemoveAt(0);

        _currentState = TurnState.ActiveTurn;

        _currentEntity.StartTurn();
        _onTurnStarted?.Invoke(_currentEntity);
    }
    public void FinishCurrentTurn()
    {
        // Only an active turn can be finished; calls while Busy or Stopped are ignored, so a
        // double finish cannot skip a fighter.
        if (_currentState != TurnState.ActiveTurn)
            return;
        Debug.Log($"[{_currentEntity.EntityName}] завершил ход.");
        // Busy is set before NextTurn so calls made while the next turn is being handed out are
        // ignored.
        _currentState = TurnState.Busy;
        NextTurn();
    }

    /// <summary>
    /// Обработка смерти действующего лица.
    /// </summary>
    /// <param name="entity">Сдоха</param>
    public void HandleEntityDeath(CombatEntity entity)
    {
        if (_allCombatants.Contains(entity))
        {
            _allCombatants.Remove(entity);
        }

        if (_turnQueue.Contains(entity))
        {
            _turnQueue.Remove(entity);
        }

        // Death of the acting fighter passes the turn on; death of anyone else only removes them
        // from the queue and the list.
        if (_currentEntity == entity && _currentState == TurnState.ActiveTurn)
        {
            Debug.Log($"Текущий участник [{entity.EntityName}] погиб во время своего хода!");
            _currentState = TurnState.Busy;
            NextTurn();
        }

        OnCombatantDied?.Invoke(entity);
    }
    #endregion

    #region Для изменения инициативы
    /// <summary>
    /// Сортировка очереди по инициативе.
    /// </summary>
    public void SortQueue()
    {
        // OrderByDescending is a stable sort, so fighters with equal initiative keep their current
        // relative order.
        _turnQueue = _turnQueue.OrderByDescending(entity => entity.Initiative).ToList();
    }
    /// <summary>
    /// Способность, например, изменить инициативу действующего лица.
    /// </summary>
    public void AlterEntityInitiative(CombatEntity entity, int newInitiative)
    {
        entity.Initiative = newInitiative;
        // Only a fighter still waiting this round forces a resort; otherwise the new value applies
        // when the next round rebuilds the queue.
        if(_turnQueue.Contains(entity))
        {
            SortQueue();
        }
    }
    #endregion
}
