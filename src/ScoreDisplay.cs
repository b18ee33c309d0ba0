/*
 * Counts the shown score up from zero to the player's high score as the effect plays. Play is
 * called on GAME_OVER, and a tick sound plays whenever the shown number changes, with a pitch
 * argument that grows with progress.
 */
using Solretor;
using Solretor.Events;
using TMPro;
using UnityEngine;

public class ScoreDisplay : Effect, EventListener<GameEvent>
{
    [SerializeField]
    private TextMeshProUGUI scoreText;

    [SerializeField]
    private AudioClip textClip;
    private int previousScore;

    [SerializeField]
    private float pitchIncreaseOverTime = 0.4f;

    private void Start()
    {
        this.EventStartListening<GameEvent>();
    }

    private void OnDestroy()
    {
        this.EventStopListening<GameEvent>();
    }

    public override void OnPlaying()
    {
        base.OnPlaying();
        // Score is highScore times the elapsed fraction, e.g. 200 at half of Duration shows 100;
        // the int cast rounds down.
        var score = (int)(GameDataBase<GameData>.current.playerData.highScore * (GetTime() / Duration));
        scoreText.text = score.ToString();
        // Comparing with the last frame's value plays one tick per distinct number, not one per
        // frame.
        if(score != previousScore) {
            Singleton<AudioManager>.Instance.PlayClip(textClip, pitchIncreaseOverTime * (GetTime() / Duration));
        }
        previousScore = score;
    }

    public void OnEvent(GameEvent e)
    {
        if (e.type == GameEvent.Type.GAME_OVER)
        {
            Play();
        }
    }
}
