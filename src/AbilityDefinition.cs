using UnityEngine;

/// <summary>
/// Это просто описание абилки. По сути, просто json наша абилка
/// </summary> 
[CreateAssetMenu(fileName = "New Ability Definition", menuName = "Abilities/Ability Definition")]
public class AbilityDefinition : ScriptableObject
{
    /// <summary>
    /// Название абилки
    /// </summary>
    [Tooltip("Название, которое видит игрок")]
    public string displayName;

    /// <summary>
    /// Описание абилки
    /// </summary>
    [Tooltip("Описание для игрока")]
    [TextArea(3, 5)]
    public string description;

    /// <summary>
    /// Иконка. Пришлось добавить, потому что выглядит не очень, если без нее
    /// </summary>
    [Tooltip("Иконка, которая будет отображаться в UI")]
    public Sprite icon;

    /// <summary>
    /// Префаб. Тут абилка создается 
    /// </summary>
    [Tooltip("Префаб с компонентом нужной способности (например, пустой GameObject с прикрепленным скриптом 'ExtraStrengthAbility')")]
    public GameObject abilityPrefab;
}
