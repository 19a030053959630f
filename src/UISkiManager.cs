using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Score of the ski run: validated gates / passed gates.
/// </summary>
public class UISkiManager : MonoBehaviour
{
    public static UISkiManager instance = null;

    [Tooltip("Text showing the score")]
    public Text ScoreText;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SetScore();
    }

    public void SetScore()
    {
        ScoreText.text = GameManager.GatesValidated + " / " + GameManager.GatesTotal;
    }
}
