using UnityEngine;

// Этот файл абстрактный базовый класс для ВСЕХ способностей в игре.
// Он не может быть на объекте напрямую, только его наследники.
// Родительский класс для всех способностей игрока


/// Все способности наследуются от этого класса. 
/// 
[RequireComponent(typeof(CombatEntity))]
public abstract class AbilityBase : MonoBehaviour
{
    /// <summary>
    /// Set once in Awake from the required CombatEntity; subclasses read it only after Awake has
    /// run.
    /// </summary>
    protected CombatEntity Owner { get; private set; }

    protected virtual void Awake()
    {
        Owner = GetComponent<CombatEntity>();
    }
    protected virtual void OnEnable()
    {
        // An ability added at runtime can get OnEnable before Owner is known; skipping avoids
        // subscribing to a null owner.
        if (Owner == null) { return; }
        SubscribeToEvents();
    }

    protected virtual void OnDisable()
    {
        if (Owner == null) { return; }
        UnsubscribeFromEvents();
    }

    // Метод, который должен быть в каждой способности, чтобы предоставить свои бусты
    public virtual StatBoosts GetBoosts()
    {
        // Default is all zeros, so an ability that only reacts to events adds nothing to the
        // summed boosts.
        return new StatBoosts();
    }

    /// <summary>
    /// Переопределяется в наследнике для подписки на события
    /// </summary>
    protected virtual void SubscribeToEvents() { }

    /// <summary>
    /// Переопределяется в наследнике для отписки от событий
    /// </summary>
    protected virtual void UnsubscribeFromEvents() { }
}
