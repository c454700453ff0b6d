/*
 * Animates a text label toward the latest health or damage value of a chosen combat entity. Start
 * subscribes to the event matching the chosen stat, and OnDestroy removes that same handler.
 * Health events carry current and max values, and only the current value is shown. Each change
 * stops the running tween on the label and starts a new one from the value now on screen.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public delegate void RefIntModifier(ref int value);

/// <summary>
/// Компонент, который отображает текстовую информацию о статах сущности
/// </summary>
public class EntityStatsUI : MonoBehaviour
{
    [Header("Что отображаем")]
    [SerializeField] private CombatEntity _target;
    [SerializeField] private StatType _statType;

    [Header("Текст")]
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private float _animDuration = 0.4f;

    public enum StatType { Health, Damage }

    /// <summary>
    /// Starts at 0, so a first health value of 100 counts up 0 to 100 over the animation duration.
    /// </summary>
    private int _displayedValue;

    private void Start()
    {
        if (_target == null)
        {
            Debug.LogError($"[EntityStatsUI] на {gameObject.name} не указан target!");
            return;
        }

        switch (_statType)
        {
            case StatType.Health:
                _target.OnHealthChanged += OnHealthChanged;
                break;
            case StatType.Damage:
                _target.OnDamageChanged += OnValueChanged;
                break;
        }
    }

    private void OnDestroy()
    {
        if (_target == null) return;

        switch (_statType)
        {
            case StatType.Health:
                _target.OnHealthChanged -= OnHealthChanged;
                break;
            case StatType.Damage:
                _target.OnDamageChanged -= OnValueChanged;
                break;
        }
    }

    private void OnHealthChanged(int current, int max)
    {
        OnValueChanged(current);
    }

    private void OnValueChanged(int newValue)
    {
        // The tween is tagged with SetTarget(_text), so this kills it mid-way. _displayedValue
        // keeps the partial value, and the next tween continues from there.
        _text.DOKill();

        DOTween.To(
            () => _displayedValue,
            x =>
            {
                _displayedValue = x;
                _text.text = x.ToString();
            },
            newValue,
            _animDuration
        ).SetEase(Ease.OutCubic).SetTarget(_text);
    }
}
