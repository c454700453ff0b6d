using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Контроллер для экрана награждения игрока. назначает способности игроку.
/// показывает несколько случайных карточек с способностями, когда игрок выигрывает
/// </summary>
public class AbilityRewardController : MonoBehaviour
{
    [Header("Ссылки на данные")]
    [SerializeField] private AbilityDatabase abilityDatabase;
    [SerializeField] private PlayerAbilityInventory playerInventory;

    [Header("UI Элементы")]
    [Tooltip("Массив из 3 объектов, отображающих карточки способностей")]
    [SerializeField] private AbilityCardUI[] abilityCards;

    /// <summary>
    /// Способности, которые сейчас предложены игроку на выбор
    /// </summary>
    private List<AbilityDefinition> currentChoices;

    /// <summary>
    /// Offers are rolled once on Start; showing the screen again reuses them unless ShowNewRewards
    /// is called.
    /// </summary>
    private void Start()
    {
        ShowNewRewards();
    }

    /// <summary>
    /// Метод, чтобы показать новые способности игроку
    /// </summary>
    public void ShowNewRewards()
    {
        // One ability is requested per card, so the number of cards sets how many choices are
        // offered.
        currentChoices = abilityDatabase.GetRandomAbilities(abilityCards.Length);

        for (int i = 0; i < abilityCards.Length; i++)
        {
            // Cards beyond the returned choices are hidden, e.g. 3 cards and a database of 2 hide
            // the third card.
            if (i < currentChoices.Count)
            {
                abilityCards[i].Setup(currentChoices[i], this);
                abilityCards[i].gameObject.SetActive(true);
            }
            else
            {
                abilityCards[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Метод для того, чтобы добавить способность игроку
    /// </summary>
    public void SelectAbility(AbilityDefinition chosenAbility)
    {
        Debug.Log("Игрок выбрал способность: " + chosenAbility.displayName);

        // Добавляем его в инвентарь игрока
        playerInventory.AddUnlockedAbility(chosenAbility);

        // Скрываем весь экран наград
        gameObject.SetActive(false);
    }
}
