/*
 * Ends the game when a player block enters this trigger, at most once per second.
 */
using UnityEngine;

public class Boundary : MonoBehaviour {
    private float lastTriggerTime = 0;
    private float reloadThreshold = 1;

    void OnTriggerEnter(Collider other)
    {      
        if (other.tag == "PlayerArmorBlock" || other.tag == "PlayerCoreBlock")
        {
            // Several player blocks can enter in the same instant; the one-second gap keeps that
            // from calling GameOver more than once.
            if (Time.time - lastTriggerTime > reloadThreshold)
            {
                lastTriggerTime = Time.time;
                Debug.Log("collission with player");
                Singleton<GameManager>.Instance.GameOver();
            }
            
        }

    }
}
