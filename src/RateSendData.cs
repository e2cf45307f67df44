/*
 * Closes the rating dialog and logs the typed text and chosen star count with the current level
 * number; enabling resets the form to one star and empty text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateSendData : MonoBehaviour
{
    public InputField RatingText;
    public StarsRate StarsRate;
    public MessageBox MessageBox;

    public void SendData()
    {
        Singleton<MessageBoxFactory>.Instance.Close(MessageBox);

        Debug.LogError(string.Format("Level: {0}  Rating: {1}  Stars: {2}", Singleton<LevelManager>.Instance.CurrentLevelData.Number.ToString(), RatingText.text,
            StarsRate.Rating));
        var info = string.Format("Text: {0}  Rating: {1}", RatingText.text, StarsRate.Rating);
        Singleton<GameManager>.Instance.LogEvent("RateData", Singleton<LevelManager>.Instance.CurrentLevelData.Number.ToString(), info, StarsRate.Rating);
    }

    public void OnEnable()
    {
        // Runs each time the dialog is shown, so every showing starts from a fresh form.
        StarsRate.SetRating(1);
        RatingText.text = string.Empty;
    }
}
