/*
 * Console button type that the Mitaro controller fetches when releasing its buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArduboyButton4Mitaro : ArduboyButton
{
    private bool wasEverPressed = false;
}
