using DG.Tweening;
using UnityEngine;
using UltEvents;

/// <summary>
/// Заведует системой ярости врага.
/// Управляет значениями урона в зависимости от того, чем закончился раунд (блок или атака)
/// Вязывается к префабу врага с компонентом Enemy. 
/// </summary>
[RequireComponent(typeof(Enemy))]
public class EnemyRage : MonoBehaviour
{
    /// <summary>
    /// Rage is clamped between these bounds; each step changes damage by _damagePerRage and scale
    /// by _scalePerRage.
    /// </summary>
    [SerializeField] 
    private int _minRage = -3;
    [SerializeField] 
    private int _maxRage = 3;
    
    [Space]
    [SerializeField] 
    private int _rageOnBlock = 1;
    [SerializeField] 
    private int _rageOnAttack = -1;
    [SerializeField] 
    private int _damagePerRage = 5; 
    /// <summary>
    /// Not serialized; filled in Start from the enemy's base damage.
    /// </summary>
    [Header("Параметры ярости")]
    [Tooltip("Стартовый базовый урон врага (без ярости)")] 
    private int _baseDamage = 0;

    [Header("Анимация размера")]
    [SerializeField] 
    private Vector3 _baseScale = Vector3.one;
    [SerializeField] 
    private float _scalePerRage = 0.08f;
    [SerializeField] 
    private float _scaleDuration = 0.5f;
    [SerializeField] 
    private float _pulseDuration = 0.2f;
    [SerializeField] 
    private float _pulseStrength = 0.25f;

    [Header("События (UltEvents)")]
    [Tooltip("Вызывается, когда ярость изменилась (например, обновить UI)")]
    [SerializeField] 
    private UltEvent _onRageChangedEvent;

    private int _currentRage = 0;
    /// <summary>
    /// Sum of rage changes gathered during a round, applied once by ApplyPendingRage.
    /// </summary>
    private int _pendingRageDelta;
    private Enemy _enemy;

    private void Awake()
    {
        _enemy = GetComponent<Enemy>();
    }

    private void Start()
    {
        transform.localScale = _baseScale;
        // Read in Start; if this runs before boosts are applied, rage scales from the unboosted
        // damage.
        _baseDamage = _enemy.BaseDamage;

    }

    #region Механика ярости

    // Отложенное изменение ярости на положительное значение.
    // Вызывается при ошибке игрока (блокировке).
    public void IncreasingRage()
    {
        _pendingRageDelta += _rageOnBlock;
    }

    // Отложенное изменение ярости на отрицательное значение.
    // Вызывается при ошибке врага (атаке).
    public void ReducingRage()
    {
        _pendingRageDelta += _rageOnAttack;
    }

    // Применение любых отложенных изменений ярости. 
    // Вызывается в конце каждого раунда слушателем
    public void ApplyPendingRage()
    {
        // Also skips updates when block and attack changes cancel out within a round.
        if (_pendingRageDelta == 0) { return; }

        int previousRage = _currentRage;
        _currentRage = Mathf.Clamp(_currentRage + _pendingRageDelta, _minRage, _maxRage);
        _pendingRageDelta = 0;

        // At a bound the clamp can leave rage unchanged, and then no damage update, pulse or event
        // happens.
        if (_currentRage != previousRage)
        {
            UpdateEnemyDamage();
            PlayPulseAnimation();
            _onRageChangedEvent?.Invoke();
        }
    }
    // Обновляет базовый урон врага в зависимости от текущего уровня ярости.
    private void UpdateEnemyDamage()
    {
        // At least 1; with base 25, rage -3 and 5 per rage gives 10, rage 3 gives 40.
        int newBaseDamage = Mathf.Max(1, _baseDamage + _currentRage * _damagePerRage);
        _enemy.SetRageDamage(newBaseDamage);
    }

    // Плавное изменение размера врага + пульс при активации ярости.
    private void PlayPulseAnimation()
    {
        // Stops the hit punch from Enemy too, so scale tweens do not fight over the transform.
        transform.DOKill();

        // Uniform growth: rage 3 at 0.08 gives base scale plus 0.24 on each axis, rage -3 minus
        // 0.24.
        Vector3 targetScale = _baseScale + Vector3.one * (_currentRage * _scalePerRage);

        Sequence scaleSequence = DOTween.Sequence();
        scaleSequence.Append(transform.DOPunchScale(
            Vector3.one * _pulseStrength, _pulseDuration, 3, 0.5f));
        scaleSequence.Append(transform.DOScale(targetScale, _scaleDuration)
        .SetEase(Ease.OutBack));
        scaleSequence.Play();
    }
    #endregion
}
