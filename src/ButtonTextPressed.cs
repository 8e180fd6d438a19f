/*
 * Gives a button's label a pressed look: a press while the button is interactable shifts the label
 * by PressedOffset, and the release shifts it back, with _pressed making sure each shift is undone
 * just once. Refresh sets the label colour from interactable; it runs in Awake and must be called
 * again whenever interactable changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Moves a button's label down while the button is held, and greys it while the button is not
/// interactable.
/// </summary>
public class ButtonTextPressed : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Text Label;
    public Vector3 PressedOffset = new Vector3(0f, -4f, 0f);
    public Color NormalColor = Color.white;
    public Color DisabledColor = Color.gray;

    private Button _button;
    private bool _pressed;

    void Awake()
    {
        _button = GetComponent<Button>();
        Refresh();
    }

    public void Refresh()
    {
        if (Label != null)
        {
            // With no Button on the object, the label keeps NormalColor.
            Label.color = (_button == null || _button.interactable) ? NormalColor : DisabledColor;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Label != null && !_pressed && (_button == null || _button.interactable))
        {
            _pressed = true;
            Label.transform.localPosition += PressedOffset;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Label != null && _pressed)
        {
            _pressed = false;
            Label.transform.localPosition -= PressedOffset;
        }
    }
}
