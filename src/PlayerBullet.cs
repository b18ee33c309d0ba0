/*
 * Adds a point and disables the enemy block whenever this bullet's trigger enters one.
 */
using UnityEngine;
using Solretor;

public class PlayerBullet : Bullet {
    private void OnTriggerEnter(Collider other) {
		if (other.tag == "EnemyBlock")
		{
            Debug.Log("Destroy enemy block");
            GameDataBase<GameData>.current.playerData.highScore++;
            other.gameObject.SetActive(false);
      
		}
    }
}
