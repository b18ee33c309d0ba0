/*
 * Steps a TextMeshPro label through a list of strings, one per call to ChangeToNextText. It asks
 * GameManager to quit when a call is made after the list is used up.
 */
using TMPro;
using UnityEngine;

public class TextSwitcher : MonoBehaviour
{
    private TextMeshProUGUI tmPro;

    public string[] texts;
    int textIndex = 0;

    private void Start()
    {
        // Looks on this object first, then falls back to its children.
        tmPro = GetComponent<TextMeshProUGUI>();
        if (!tmPro)
            tmPro = GetComponentInChildren<TextMeshProUGUI>();
    }

    /// <summary>
    /// This method is used to change the text on a button, since is must have a void return type manually
    /// changing the inspector's button text would not be possible.
    /// </summary>
    public void ChangeText(string text)
    {
        if (tmPro)
            tmPro.text = text;

        // Example with two texts: the first two calls show texts[0] and texts[1]; the third call
        // keeps the old text, finds textIndex equal to 2 and quits.
        if (textIndex == texts.Length)
            Singleton<GameManager>.Instance.QuitGame();

    }
    /// <summary>
    /// Change the text of a button.
    /// </summary>
    public void ChangeToNextText()
    {
        var oldText = tmPro != null ? tmPro.text : System.String.Empty;
        var text = textIndex < texts.Length ? texts[textIndex] : oldText;
        ChangeText(text);
        ++textIndex;
    }
}
