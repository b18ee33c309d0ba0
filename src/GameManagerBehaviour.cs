/*
 * Thin component that forwards each public call to GameManager.Instance, letting scene objects
 * reach the singleton through a regular MonoBehaviour. Only the delayed QuitApplication overload
 * is exposed here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManagerBehaviour : MonoBehaviour
{
    public void StartGame()
    {
        GameManager.Instance.StartGame();
    }

    public void RestartGame()
    {
        GameManager.Instance.RestartGame();
    }

    public void PauseGame()
    {
        GameManager.Instance.PauseGame();
    }

    public void ResumeGame()
    {
        GameManager.Instance.ResumeGame();
    }

    public void GameOver()
    {
        GameManager.Instance.GameOver();
    }

    public void QuitGame()
    {
        GameManager.Instance.QuitGame();
    }

    public void QuitApplication(float delay)
    {
        GameManager.Instance.QuitApplication(delay);
    }
}
