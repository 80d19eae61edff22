using UnityEngine;
using System.Collections;

/// <summary>
/// On an AI root's child 0. enemy is 1 for an ally of the player in TEAM.
/// </summary>
public class TailCollectingAi : MonoBehaviour
{
    public int enemy;
    public Sprite MyEyeOpened;
    public Sprite MyEyeClosed;
    public Sprite MyEyeHappy;
    public Sprite MyTail;
    public SpriteRenderer MyHeadSpriteRendreer;

    public void triggercloseandopen()
    {
        StartCoroutine("CloseAndOpen");
    }
    private IEnumerator CloseAndOpen()
    {
        MyHeadSpriteRendreer.sprite = MyEyeClosed;
        yield return new WaitForSecondsRealtime(0.2f);
        MyHeadSpriteRendreer.sprite = MyEyeOpened;
        yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(2.0f, 3.0f));
        StartCoroutine("CloseAndOpen");
    }
}
