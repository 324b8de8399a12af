/*
 * Writes numbers as text into assigned UI labels; Awake stores this component in a static field,
 * so callers need Awake to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopPanel : MonoBehaviour
{
    public static TopPanel Instance;
    public Text ScoreLabel;
    public Text ChallengeScoreLabel;
    public Text StarLabel;
    public Image StarIcon;

    void Awake()
    {
        // With several panels, whichever wakes last replaces the others.
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void SetScore(long value)
    {
        ScoreLabel.text = value.ToString();
    }
    
    
    public void SetChallengeScore(int value)
    {
        ChallengeScoreLabel.text = value.ToString();
    }
    public void SetStar(int value)
    {
        StarLabel.text = value.ToString();
    }
}
