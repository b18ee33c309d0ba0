/*
 * At start, links this component's data with the saved GameData. It fills an empty saved record
 * from the component or else adopts the saved one, and zeroes the score on GameRetry.
 */
using UnityEngine;
using Solretor;
using Solretor.Events;

public class PlayerDataBehaviour : MonoBehaviour, EventListener<GameEvent> {
	public PlayerData data;
	void Start() {
		if (GameDataBase<GameData>.current != null) {
			if (GameDataBase<GameData>.current.playerData == null) {
				Debug.Log("playerData is null");
				GameDataBase<GameData>.current.playerData = data;
			}
			else {
				Debug.Log("playerdata is not null");
				data = GameDataBase<GameData>.current.playerData;
			}
		}
		this.EventStartListening();
	}

	void OnDestroy() {
		this.EventStopListening();
	}

	public void OnEvent(GameEvent e){
		if (e.type == GameEvent.Type.GameRetry){
			data.highScore = 0;
		}
	}
}
