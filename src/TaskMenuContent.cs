/*
 * Base menu page whose Init stores the owning MultiTaskMenu for subclasses to use.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskMenuContent : MonoBehaviour
{
    public RectTransform ContentTransform;
    protected MultiTaskMenu _multiTaskMenu;

    public virtual void Init(MultiTaskMenu menu)
    {
        _multiTaskMenu = menu;
    }
}
