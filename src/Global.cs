using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// On the main camera: the characters' sprites and bases, indexed by CurrentChar minus one, and
/// the score.
/// </summary>
public class Global : MonoBehaviour
{
    public Text LockText;
    public Text ScoreText;
    public List<Sprite> EyeOpened = new List<Sprite>();
    public List<Sprite> EyeClosed = new List<Sprite>();
    public List<Sprite> EyeHappy = new List<Sprite>();
    public List<Sprite> Tail = new List<Sprite>();
    public List<GameObject> Space = new List<GameObject>();
    public int CurrentScore;
    // Tails banked by the team in TEAM.
    public static int Alliance;

    public void ScoreUpdate()
    {
        ScoreText.text = CurrentScore.ToString();
    }
}
