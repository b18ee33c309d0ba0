/*
 * A bullet that fills in PlayerGO from Player.Instance if none was set and deactivates itself
 * whenever any game event arrives.
 */
using Solretor;
using Solretor.Events;
using UnityEngine;

/// <summary>
/// Bullet is a projectile that directly flies towards the player
/// </summary>
public class Bullet : NonPlayerObject, EventListener<GameEvent>
{
    public GameObject Aiming;
    void Start()
    {
        EventRegister.EventStartListening(this);
        if (!PlayerGO)
        {
            PlayerGO = Player.Instance;
        }
    }

    void OnDestroy()
    {
        EventRegister.EventStopListening(this);
    }

    private void destroyBullet()
    {
        gameObject.SetActive(false);
        Debug.Log("destroy bullet, current high score: " + GameDataBase<GameData>.current.playerData.highScore);
    }

    /// <summary>
    /// Every GameEvent type clears the bullet, with no check of e.type.
    /// </summary>
    public void OnEvent(GameEvent e)
    {
        destroyBullet();
    }
}
