using System;
using UnityEngine;

/// <summary>
/// Базовый класс для всех боевых единиц: игрока и врагов.
/// </summary>
public class CombatEntity : MonoBehaviour
{
    #region Поля
    [Header("Здоровье")]
    [SerializeField] 
    protected int _maxHealth = 100;

    [Header("Урон")]
    [SerializeField] 
    protected int _baseDamage = 25;
    [SerializeField] 
    protected int _heavyDamage = 45;

    [Tooltip("Какую долю урона поглощает блок (0.5 = 50%)")]
    [SerializeField] 
    protected float _baseBlockMitigation = 0.5f;
    [SerializeField]
    protected TurnManager _turnManager;

    protected int _health;
    #endregion
    #region Свойства
    [field: SerializeField] 
    public string EntityName { get; protected set; }
    [field: SerializeField] 
    public int Initiative { get; set; }
    [field: SerializeField]  
    public bool IsPlayerControlled { get; protected set; }
    /// <summary>
    /// Fraction of damage removed while blocking; starts from _baseBlockMitigation and is changed
    /// by boosts.
    /// </summary>
    public float BlockMitigation { get; set; }

    public int BaseDamage => _baseDamage;
    public int HeavyDamage => _heavyDamage;
    public int Health => _health;
    #endregion
    #region События        
    public event Action<int, int> OnHealthChanged;
    public event Action<int> OnDamageChanged;
    /// <summary>
    /// Handlers get the damage by ref and may change it before defenses; all subscribers run in
    /// subscription order.
    /// </summary>
    public event RefIntModifier OnBeforeTakeDamage; // для снижения урона
    public event Action<int> OnAfterDealDamage;     // для вампиризма       
    #endregion

    protected virtual void Awake()
    {
        // Health starts full; ApplyFinalBoosts later sets it again to the boosted maximum.
        _health = _maxHealth;
        BlockMitigation = _baseBlockMitigation;
    }

    protected virtual void Start()
    {
        if (_turnManager == null)
        {
            // Looks up the turn manager by tag when not set in the inspector; if absent, death and
            // end of turn are not reported.
            var managerObj = GameObject.FindWithTag("battleManager");
            _turnManager = managerObj?.GetComponent<TurnManager>();
        }
        UpdateHealthUI();
        NotifyDamageChanged(_baseDamage); 
    }

    //Должно быть переопределено в наследнике.
    public virtual void StartTurn() { }

    //Нанести урон цели и отправить события об успешном ударе заданной цели (для лечения).
    public void DealDamage(CombatEntity target, int damage)
    {
        // Vampirism triggers only on damage actually taken after all reductions, not on the
        // requested amount.
        int actualDamageDealt = target.TakeDamage(damage);
        if (actualDamageDealt > 0)
        {
            OnAfterDealDamage?.Invoke(actualDamageDealt);
        }
    }

    // Получить и обработать урон
    public virtual int TakeDamage(int damage)
    {
        //Позволяет другим системам (например, ScalesAbility) модифицировать урон
        OnBeforeTakeDamage?.Invoke(ref damage);

        // В CombatEntity этот метод пуст, но он будет переопределен в PlayerEntity для учета BlockMitigation.
        damage = ApplyDefenses(damage);

        // Clamped so a negative value never heals.
        damage = Mathf.Max(0, damage);

        _health = Mathf.Max(0, _health - damage);
        UpdateHealthUI();

        // Reached again on each hit at 0 health, so Die could be called more than once if the
        // object is still alive.
        if (_health <= 0)
        {
            Die();
        }
        // Returns damage after modifiers, not the health actually lost, so overkill counts in
        // full.
        return damage;
    }

    //Модификатор защиты
    protected virtual int ApplyDefenses(int damage)
    {
        return damage;
    }

    // Исцеление
    public virtual void Heal(int amount)
    {
        // The dead are not healed; negative amounts are ignored.
        if (_health <= 0 || amount <= 0) { return; }

        _health = Mathf.Min(_maxHealth, _health + amount);
        UpdateHealthUI();
        Debug.Log($"[{EntityName}] исцелен на {amount}. Текущее здоровье: {_health}");
    }

    /// <summary>
    /// Устанавливает все финальные бусты, рассчитанные менеджером.
    /// </summary>
    public void ApplyFinalBoosts(StatBoosts totalBoosts)
    {
        // 1. Аддитивные бусты 
        _maxHealth += totalBoosts.MaxHealthBonus;
        // Health is refilled to the new maximum, so a boost mid-battle also fully heals.
        _health = _maxHealth;
        _baseDamage += totalBoosts.BaseDamageBonus;
        _heavyDamage += totalBoosts.HeavyDamageBonus;

        // 2. Мультипликативные бусты
        BlockMitigation = Mathf.Max(0, BlockMitigation + totalBoosts.BlockMitigationBonus);

        Debug.Log($"[{EntityName}] Бусты применены! ХП: {_maxHealth}, Урон: {_baseDamage}, Блок: {BlockMitigation * 100}%");

        // Обновляем UI, так как максимальное ХП и урон изменились
        UpdateHealthUI();
        NotifyDamageChanged(_baseDamage); 
    }
    #region Закрытые методы  
    protected void NotifyDamageChanged(int newDamage)
    {
        OnDamageChanged?.Invoke(newDamage);
    }

    /// <summary>
    /// Обновляет полоску здоровья через событие
    /// </summary>
    protected void UpdateHealthUI()
    {
        OnHealthChanged?.Invoke(_health, _maxHealth);
    }

    /// <summary>
    /// Вызывается, когда ХП <= 0. 
    /// </summary>
    protected virtual void Die()
    {
        // Нужно уведомить менеджер очередности о смерти сущности
        if (_turnManager != null)
        {
            // The turn manager is told before the object is destroyed so it can still use the
            // reference.
            _turnManager.HandleEntityDeath(this);
        }

        // Destroy takes effect at frame end, so code after TakeDamage still runs on this object.
        Destroy(gameObject);
    }

    /// <summary>
    /// Уведомляет менеджер очередности о завершении хода.
    /// </summary>
    protected void EndTurn()
    {
        if (_turnManager != null)
        {
            _turnManager.FinishCurrentTurn();
        }
    }
    #endregion
}
