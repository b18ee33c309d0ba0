/*
 * Serializable save data: GameData holds the player's record, and PlayerData stores a name, a
 * current score and a best score.
 */
using System;

using UnityEngine;

using Solretor;

[Serializable]
public class GameData : GameDataBase<GameData>
{
    public PlayerData playerData;
}

[Serializable]
public class PlayerData : CharacterData
{
    public string name;
    public int highScore;
    public int bestScore;
    public PlayerData()
    {
        name = string.Empty;
        highScore = 0;
        bestScore = 0;
    }
    public PlayerData(string name, int highScore){
        // Both scores start equal, so a record created with 50 also has best 50.
        this.name = name;
        this.highScore = highScore;
        this.bestScore = highScore;
    }
    public PlayerData(int highScore){
        this.name = string.Empty;
        this.highScore = highScore;
        this.bestScore = highScore;
    }
}
