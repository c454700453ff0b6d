/*
 * Shows one ability's name, description and icon on a card and, when the card's button is clicked,
 * hands that ability back to the controller that filled it. Until Setup has run, both stored
 * references are null and clicks are ignored.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Скрипт для отображения карточки способности игроку
/// </summary>
public class AbilityCardUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private Image iconImage;
    [SerializeField] private Button selectButton;

    private AbilityDefinition _currentAbility;
    private AbilityRewardController _controller;

    private void Awake()
    {
        // The listener is added once here, so later Setup calls reuse it without stacking extra
        // handlers.
        selectButton.onClick.AddListener(OnCardSelected);
    }
    /// <summary>
    /// Заполняет карточку способности
    /// </summary>
    public void Setup(AbilityDefinition abilityDef, AbilityRewardController controller)
    {
        _currentAbility = abilityDef;
        _controller = controller;

        nameText.text = _currentAbility.displayName;
        descriptionText.text = _currentAbility.description;
        iconImage.sprite = _currentAbility.icon;
    }

    private void OnCardSelected()
    {
        if (_currentAbility != null && _controller != null)
        {
            _controller.SelectAbility(_currentAbility);
        }
    }
}
