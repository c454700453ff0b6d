/*
 * An enemy combatant that picks a light or heavy attack when each round starts and carries it out
 * against the player on its own turn. Start finds the player and hooks AnnounceIntent to the turn
 * manager's round-start event, and OnDestroy removes that listener. StartTurn runs a coroutine
 * that waits, attacks, waits again and then ends the turn. Taking damage plays a
 * shrink-and-red-tint tween while the enemy is still alive.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Конкретный класс врага.
/// Реализует простое поведение ИИ: всегда атакует игрока.
/// </summary>
public class Enemy : CombatEntity
{
    public enum IntentType { LightAttack, HeavyAttack }

    [Header("Настройки ИИ")]
    [SerializeField] 
    private float _actionDelay = 1f;
    [SerializeField, Range(0, 1)] 
    private float _lightAttackChance = 0.6f;

    [Header("Визуал при получении урона")]
    [SerializeField] 
    private SpriteRenderer _spriteRenderer;
    [SerializeField] 
    private float _animationDuration = 0.15f;
    [SerializeField] 
    private Vector3 _punchScale = new Vector3(0.2f, 0.2f, 0f);

    private PlayerEntity _player;
    public IntentType CurrentIntent { get; private set; }
    private Animator _animator;

    #region Unity Lifecycle & Initialization

    protected override void Awake()
    {
        base.Awake();

        // Set after base.Awake; a false value is what BattleManager counts as an enemy in its win
        // check and what the player's attack accepts as a target.
        IsPlayerControlled = false;
        if (string.IsNullOrEmpty(EntityName))
        {
            EntityName = "Дракон";
        }
        _animator = GetComponentInChildren<Animator>();

        if (_spriteRenderer == null)
        {
            _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
    }

    protected override void Start()
    {
        base.Start();

        _player = FindObjectOfType<PlayerEntity>();

        // Подписываемся на событие начала нового раунда
        if (_turnManager != null)
        {
            _turnManager.OnRoundStarted.AddListener(AnnounceIntent);
        }
    }
    /// <summary>
    /// Объявляет новое намерение врага
    /// </summary>
    private void AnnounceIntent()
    {
        // With _lightAttackChance 0.6, a roll of 0.45 gives LightAttack and a roll of 0.6 or more
        // gives HeavyAttack; before any round starts, CurrentIntent keeps its default,
        // LightAttack.
        CurrentIntent = (Random.value < _lightAttackChance) ? IntentType.LightAttack: IntentType.HeavyAttack;

        Debug.Log($"[{EntityName}] намерен: {CurrentIntent}");
    }
    #endregion
    #region Базовые механики боя 

    public override void StartTurn()
    {
        base.StartTurn();
        StartCoroutine(ExecuteIntentRoutine());
    }

    private IEnumerator ExecuteIntentRoutine()
    {
        yield return new WaitForSeconds(_actionDelay);

        // If no player was found in Start, or it has since been destroyed, the turn is still ended
        // so the turn manager moves on.
        if (_player == null)
        {
            Debug.LogWarning("[Enemy] Игрок не найден!");
            EndTurn();
            yield break;
        }

        switch (CurrentIntent)
        {
            case IntentType.LightAttack:
                _animator.Play("attack");
                DealDamage(_player, BaseDamage);
                break;

            case IntentType.HeavyAttack:
                _animator.Play("strong_attack");
                DealDamage(_player, HeavyDamage);
                break;
        }

        yield return new WaitForSeconds(1.0f);
        EndTurn();
    }

    /// <summary>
    /// Вызывается менеджером ярости для обновления базового урона.
    /// </summary>
    public void SetRageDamage(int newBaseDamage)
    {
        // The caller passes the complete new value, which replaces the current base damage
        // outright; OnDamageChanged listeners then receive it.
        _baseDamage = newBaseDamage;
        NotifyDamageChanged(_baseDamage); 
    }

    /// <summary>
    /// Переопределяем метод получения урона, чтобы добавить эффект анимации.
    /// </summary>
    public override int TakeDamage(int damage)
    {
        int actualDamageTaken = base.TakeDamage(damage);

        // Skipped at zero health, because base.TakeDamage has already called Die and destroyed
        // this object.
        if (_spriteRenderer != null && _health > 0)
        {
            // Stops earlier tweens; completing the sprite's colour tweens first leaves it at its
            // final colour instead of mid-tint. The punch then lasts twice as long as each colour
            // step.
            transform.DOKill();
            _spriteRenderer.DOKill(true);

            Sequence damageSequence = DOTween.Sequence();
            damageSequence.Append(transform.DOPunchScale(-_punchScale, _animationDuration * 2, 5, 0.1f));
            damageSequence.Join(_spriteRenderer.DOColor(Color.red, _animationDuration));
            damageSequence.Append(_spriteRenderer.DOColor(Color.white, _animationDuration));
            damageSequence.Play();
        }

        return actualDamageTaken;
    }

    // Отписываемся от события
    private void OnDestroy()
    {
        if (_turnManager != null)
        {
            _turnManager.OnRoundStarted.RemoveListener(AnnounceIntent);
        }
    }
    #endregion
}
