using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Управляет анимациями врага и игрока при наведении курсора.
/// Вешается на объекта, размер которого покрывают объекты, которые нужно анимировать.
/// </summary>
public class HoverAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Animator _dragon;
    // Игрок задается через Инспектор, даже если он находится в другой иерархии
    [SerializeField] private Animator _player;

    private void Start()
    {
        // Takes the first Animator in children, so the enemy's animator must be under this object.
        _dragon = GetComponentInChildren<Animator>();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        _dragon.SetBool("isHovered", true);
        if (_player != null)
        {
            _player.SetBool("isHovered", true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _dragon.SetBool("isHovered", false);
        if (_player != null)
        {
            _player.SetBool("isHovered", false);
        }
    }   
}
