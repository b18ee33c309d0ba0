/*
 * Sits on each player block and reports contacts to Player. Enemy bullets within one unit are
 * disabled and take this block with them. Touching enemy shapes are queued for Player's next
 * Update, and a GameOver event removes the block.
 */
using UnityEngine;
using Solretor.Events;

public class PlayerBlock : MonoBehaviour, EventListener<GameEvent> {
    GameObject playerGo;
    Player player;
    void Start() {
        player = Player.Instance;
        playerGo = player.gameObject;
        this.EventStartListening();
    }
    void OnDestroy() {
        this.EventStopListening();
    }
    void destroyBlock(){
        // The block's position comes from Player's BlockGo map. A block missing from it, or a core
        // block that RemoveBlock rejects, is left alone.
        if (this != null && player.BlockGo.ContainsKey(this.gameObject)){
            player.RemoveBlockFloat(player.BlockGo[this.gameObject]);
        }
    }
    private void OnTriggerStay(Collider other) {
        if (other.tag == "EnemyBullet"){
            GameObject bullet = other.gameObject;
            Vector3 pos = bullet.transform.position;
            Debug.DrawLine(pos, transform.position, Color.magenta);
            Debug.DrawLine(pos, pos+new Vector3(0, 1000, 0), Color.magenta);
            Debug.DrawLine(transform.position, transform.position+new Vector3(0, 1000, 0), Color.magenta);
            // The trigger reports overlap, but a hit needs the bullet within 1 unit of this
            // block's centre. Refresh then drops any blocks left disconnected.
            if (Vector3.Distance(pos, transform.position) < 1){
                bullet.SetActive(false);
                if (player.BlockGo.ContainsKey(this.gameObject)){
                    player.RemoveBlockFloat(player.BlockGo[this.gameObject]);
                }
                player.Refresh();
            }
        }
        if (other.tag == "EnemyBlock" && player){
            // Enemy block colliders are children of the enemy object, and it is that parent, when
            // tagged Enemy, that gets queued.
            GameObject block = other.gameObject.transform.parent.gameObject;
            // make sure that it's the parent not a created object
            if (block.tag != "Enemy"){
                Debug.Log("incorrect hiearchy: ", block);
            }
            else{
                player.AddToCollisionQueue(block);
            }
        }
    }
    public void OnEvent(GameEvent e){
        if (e.type == GameEvent.Type.GameOver){
            destroyBlock();
        }
    }
}
