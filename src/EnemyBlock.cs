/*
 * Each enemy block reports player-block collisions to its parent Enemy and hides itself when a
 * GameOver event arrives.
 */
using Solretor.Events;
using UnityEngine;

public class EnemyBlock : MonoBehaviour,EventListener<GameEvent>
{
    private GameObject enemyGo;
    private Enemy enemy;

    private void Start()
    {
        enemyGo = transform.parent.gameObject;
        enemy = enemyGo.GetComponent<Enemy>();
        EventRegister.EventStartListening<GameEvent>(this);
    }

    private void OnDestroy()
    {
        EventRegister.EventStopListening<GameEvent>(this);
    }

    private void OnCollisionEnter(Collision c)
    {
        var block = c.gameObject;
        // Tags only need to contain both words, so several player block tags match.
        if (block.tag.Contains("Player") && block.tag.Contains("Block"))
            enemy.Detected = true;
    }

    private void destroyBlock()
    {
        // Unity's null check is true for destroyed objects, so a late event does nothing.
        if (this == null || !gameObject) return;
        gameObject.SetActive(false);
    }

    public void OnEvent(GameEvent e)
    {
        if (e.type == GameEvent.Type.GameOver) destroyBlock();
    }
}
