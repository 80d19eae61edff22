/*
 * Makes a character blink: a self-restarting coroutine shows the closed-eye sprite for 0.2 real
 * seconds, then the open one for a random 2 to 3 seconds. Both lists are indexed by the saved
 * CurrentChar minus one, so character 1 uses entry 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpriteChanger : MonoBehaviour
{


    public List<Sprite> EyeOpened = new List<Sprite>();
    public List<Sprite> EyeClosed = new List<Sprite>();

    // Use this for initialization
    void Start()
    {

        StartCoroutine("CloseAndOpen");
    }
    private IEnumerator CloseAndOpen()
    {
        this.GetComponent<SpriteRenderer>().sprite = EyeClosed[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
        yield return new WaitForSecondsRealtime(0.2f);
        this.GetComponent<SpriteRenderer>().sprite = EyeOpened[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
        yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(2.0f, 3.0f));
        StartCoroutine("CloseAndOpen");
    }

    /// <summary>
    /// Shows the newly chosen character's open eyes at once instead of waiting for the next blink.
    /// </summary>
    public void CharChanged()
    {
        GetComponent<SpriteRenderer>().sprite = EyeOpened[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
    }
}
