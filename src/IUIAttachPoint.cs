/*
 * Supplies the GameObjects that serve as attach points for popups, screens and the screen
 * darkener.
 */
using UnityEngine;

public interface IUIAttachPoint
{
    GameObject GetPopupAttachPoint();
    GameObject GetScreenAttachPoint();
    GameObject GetScreenDarkenerAttachPoint();
}
