using DG.Tweening;
using UnityEngine;
using UltEvents;

/// <summary>
/// Конкретный класс игрока.
/// Реализует ручное управление: атака по LMB, защита по RMB.
/// </summary>
public class PlayerEntity : CombatEntity
{
    [Header("Атака игрока")]
    [SerializeField]
    private float _attackRange = 100f;
    [SerializeField] 
    private float _holdThreshold = 0.4f;

    [Header("Визуал при получении урона")]
    [SerializeField] 
    private SpriteRenderer _spriteRenderer;
    [SerializeField] 
    private float _animationDuration = 0.15f;
    [SerializeField] 
    private Vector3 _punchScale = new Vector3(0.1f, 0.1f, 0f);

    [Header("События (UltEvents)")]
    [SerializeField] 
    private UltEvent _onLightAttackEvent;
    [SerializeField] 
    private UltEvent _onHeavyAttackEvent;
    [SerializeField] 
    private UltEvent _onDefendEvent;

    /// <summary>
    /// -1 means no press is being tracked; a release without a press during this turn is ignored.
    /// </summary>
    private float _mouseDownTime = -1f;
    private bool _isMyTurn = false;
    private Animator _animator;

    // Состояние игрока в текущем ходу
    public bool IsBlocking { get; private set; } = false;

    protected override void Awake()
    {
        base.Awake();

        IsPlayerControlled = true;
        if (string.IsNullOrEmpty(EntityName))
        {
            EntityName = "Игрок";
        }
        _animator = GetComponentInChildren<Animator>();

        if (_spriteRenderer == null)
        {
            _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
    }

    #region Base
    public override void StartTurn()
    {
        base.StartTurn();
        // Block is reset only when the player's turn starts, so a block made in this turn stays
        // active through the enemy's following attack.
        IsBlocking = false;
        _isMyTurn = true;
        _mouseDownTime = -1f;      
    }

    private void Update()
    {
        // Выходим, если ход не наш
        if (!_isMyTurn)
            return;

        // Right click is read first; a block ends the turn, so on that frame the left click is
        // not read and no attack follows it.
        HandleRightClick();

        if (_isMyTurn)
            HandleLeftClick();

        if (IsBlocking)
        {
            _animator.SetBool("isDefending", true);
        }
        else
        {
            _animator.SetBool("isDefending", false);
        }
    }

    private void HandleRightClick()
    {
        if (Input.GetMouseButtonDown(1))
        {
            IsBlocking = true;
            _onDefendEvent?.Invoke();
            CommitAction(); 
        }
    }

    private void HandleLeftClick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _mouseDownTime = Time.time;
        }

        if (Input.GetMouseButtonUp(0) && _mouseDownTime >= 0f)
        {
            float holdDuration = Time.time - _mouseDownTime;
            // Hold of at least 0.4 seconds is heavy; time counts from the press, so a press before
            // the turn began is not counted.
            bool isHeavy = holdDuration >= _holdThreshold;

            TryAttack(isHeavy);

            _mouseDownTime = -1f;
        }
    }

    // Пытаемся нанести урон врагу при нажатии ЛКМ 
    private void TryAttack(bool isHeavy)
    {
        // Uses a 3D raycast, so the enemy needs a 3D collider within _attackRange of the camera.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out RaycastHit hit, _attackRange))
        {
            CombatEntity target = hit.collider.GetComponent<CombatEntity>();

            // Проверяем, попали ли в цель и является ли она врагом (не Player)
            if (target != null && !target.IsPlayerControlled)
            {
                // Reads fields directly, so the value includes the flat boosts applied at start.
                int damage = isHeavy ? _heavyDamage : _baseDamage;

                Debug.Log(isHeavy
                    ? $"Игрок: Тяжёлый удар! {damage}"
                    : $"Игрок: Удар! {damage}");
                if (isHeavy)
                {
                    _animator.Play("strong_attack");
                    _onHeavyAttackEvent?.Invoke();
                }    
                else
                {
                    _animator.Play("attack");
                    _onLightAttackEvent?.Invoke();
                }
                    
              
                DealDamage(target, damage);

                // Only a hit on an enemy ends the turn; a miss lets the player try again.
                CommitAction();
            }
        }
        else
        {
            Debug.Log("Мимо.");
        }
    }

    // Завершаем ход, так как действие (атака или блок) выполнено.
    private void CommitAction()
    {
        _isMyTurn = false;
        EndTurn();
    }
    #endregion

    #region Метод защиты
    // Переопределяем метод защиты, чтобы учесть блок и накопление BlockMitigation
    protected override int ApplyDefenses(int damage)
    {
        if (IsBlocking)
        {
            // Применяем переменный BlockMitigation (который может быть изменен Когтями)
            damage = Mathf.RoundToInt(damage * (1f - BlockMitigation));
            Debug.Log($"[Блок] Урон снижен до {damage}!");
        }
        return damage;
    }

    // Переопределяем метод получения урона, чтобы добавить эффект анимации.
    public override int TakeDamage(int damage)
    {
        int actualDamageTaken = base.TakeDamage(damage);

        // The hurt animation is skipped while blocking, even if some damage gets through.
        if (!IsBlocking && actualDamageTaken > 0)
        {
            _animator.Play("damage");
        }

        // No tween after a killing blow, as the object is being destroyed.
        if (_spriteRenderer != null && _health > 0)
        {
            // Останавливаем предыдущую анимацию, чтобы они не накладывались
            transform.DOKill();
            _spriteRenderer.DOKill(true);

            // Создаем последовательность анимаций
            Sequence damageSequence = DOTween.Sequence();

            // Добавляем анимации в последовательность
            damageSequence.Append(_spriteRenderer.DOColor(Color.red, _animationDuration));
            damageSequence.Join(transform.DOPunchScale(-_punchScale, _animationDuration * 2, 2, 0.5f));
            damageSequence.Append(_spriteRenderer.DOColor(Color.white, _animationDuration));

            // Запускаем
            damageSequence.Play();
        }

        return actualDamageTaken;
    }


    #endregion
}
