/*
 * A component with an empty constructor and an empty DestroyCharacter method.
 */
using UnityEngine;

/// <summary>
/// This is not currently being used.
/// </summary>
public class Character : MonoBehaviour
{

    public Character()
    {

    }

    public void DestroyCharacter()
    {

    }
}
