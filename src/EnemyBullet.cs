/*
 * Touching the player core raises GameOver, and touching player armor adds one to the saved high
 * score.
 */
using UnityEngine;
using Solretor.Events;
using Solretor;

public class EnemyBullet : Bullet
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "PlayerCoreBlock")
        {
            EventManager.TriggerEvent(new GameEvent(GameEvent.Type.GameOver));
        }
        else if (other.tag == "PlayerArmorBlock")
        {
            GameData.current.playerData.highScore++;
            Debug.Log("highscore increase: " + GameData.current.playerData.highScore);
        }
    }
}
