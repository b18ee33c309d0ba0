/*
 * Shows cursorTex, with its hotspot at the texture's top-left, while the pointer is over this
 * object's collider, and restores the default cursor on exit.
 */
using UnityEngine;

public class CursorSwitcher : MonoBehaviour
{
    public Texture2D cursorTex;
    public CursorMode cursorMode = CursorMode.Auto;
    Vector2 hotSpot = Vector2.zero;

    void OnMouseEnter()
    {
        Cursor.SetCursor(cursorTex, hotSpot, cursorMode);
    }

    void OnMouseExit()
    {
        Cursor.SetCursor(null, Vector2.zero, cursorMode);
    }

}
