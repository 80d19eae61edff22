/*
 * Drives the player's head: at start it takes the current character's sprites and a base object
 * from the lists on the main camera's Global, then blinks. On trigger contact it collects "Tail"
 * objects, loose or taken from AI snakes, by reparenting them under the player and handing them to
 * PlayerController. Touching its own base with tails in tow starts a deposit coroutine that pulls
 * the tails into the base, destroys them, adds their count to the score and grows the base. The
 * scene name picks the mode: "SampleScene" plays solo, "TEAM" shares one base with AI objects
 * named "Friend".
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class TailCollecting : MonoBehaviour
{
    /// <summary>
    /// Shown in turn while PlayerPrefs "FirstGame" is 0: the first loose tail swaps Image1 for
    /// Image2, and the first solo deposit hides Image2 and sets FirstGame to 1.
    /// </summary>
    public GameObject Image1;
    public GameObject Image2;


    public Sprite MyEyeOpened;
    public Sprite MyEyeClosed;
    public Sprite MyEyeHappy;
    public Sprite MyTail;
    /// <summary>
    /// Change in x since the previous frame, in world units per frame rather than per second.
    /// </summary>
    float velocityx;
    private float lastPos;

    /// <summary>
    /// True while the head sprite is mirrored after leftward motion; it keeps each flip from being
    /// reapplied every frame.
    /// </summary>
    bool doneRight;
    SpriteRenderer MyHeadSpriteRendreer;
    /// <summary>
    /// Set when a deposit starts and cleared once its tails are destroyed; while set, every trigger
    /// contact is ignored.
    /// </summary>
    bool preventadding;
    public GameObject SizeUp;
    /// <summary>
    /// Su is the text that shows "+N" for a deposit; SizeUp is the sprite that fades in with it.
    /// </summary>
    public GameObject Su;

    public ParticleSystem psCollecting;

    /// <summary>
    /// DOKill drops any running fade first, so a deposit arriving mid-message restarts it from the
    /// current alpha; the message stays for 2 real seconds.
    /// </summary>
    IEnumerator sizeupMsg()
    {
        Su.SetActive(true);
        SizeUp.GetComponent<SpriteRenderer>().DOKill(false);
        SizeUp.GetComponent<SpriteRenderer>().DOFade(1, 0.3f);
        yield return new WaitForSecondsRealtime(2);
        SizeUp.GetComponent<SpriteRenderer>().DOFade(0, 0.2f);
        Su.SetActive(false);
    }



    // Use this for initialization
    void Start()
    {
        if (SceneManager.GetActiveScene().name == "SampleScene")
        {
            // All lists are indexed by saved CurrentChar minus one, default 1, so character 1
            // takes entry 0.
            MyEyeOpened = Camera.main.GetComponent<Global>().EyeOpened[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
            MyEyeClosed = Camera.main.GetComponent<Global>().EyeClosed[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
            MyEyeHappy = Camera.main.GetComponent<Global>().EyeHappy[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
            MyTail = Camera.main.GetComponent<Global>().Tail[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
            // The head sprite lives on this object's first child.
            MyHeadSpriteRendreer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            MyHeadSpriteRendreer.sprite = MyEyeOpened;
            StartCoroutine("CloseAndOpen");
            // The base is spawned at the head, turned 90 degrees on X, and parented to the player;
            // the solo deposit treats the player's child 1 as this base and children from 2 on as
            // tails.
            var instant = Instantiate(Camera.main.GetComponent<Global>().Space[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1], this.transform.position, Quaternion.Euler(90, 0, 0));
            instant.transform.parent = this.transform.parent;
        }
        else if (SceneManager.GetActiveScene().name == "TEAM")
        {
            MyEyeOpened = Camera.main.GetComponent<Global>().EyeOpened[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
            MyEyeClosed = Camera.main.GetComponent<Global>().EyeClosed[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
            MyEyeHappy = Camera.main.GetComponent<Global>().EyeHappy[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
            MyTail = Camera.main.GetComponent<Global>().Tail[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1];
            MyHeadSpriteRendreer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            MyHeadSpriteRendreer.sprite = MyEyeOpened;
            StartCoroutine("CloseAndOpen");
            // In TEAM the base is not parented to the player but kept as
            // PlayerController.TeamBase, so every player child after index 0 counts as a tail.
            var instant = Instantiate(Camera.main.GetComponent<Global>().Space[(PlayerPrefs.GetInt("CurrentChar", 1)) - 1], this.transform.position, Quaternion.Euler(90, 0, 0));
            transform.parent.GetComponent<PlayerController>().TeamBase = instant;
            var ai = GameObject.FindGameObjectsWithTag("Ai");
            foreach (GameObject temp in ai)
            {
                // Each AI whose name contains "Friend" joins the player's team: enemy set to 1,
                // the same base, the player's sprites, and a restarted blink so its new eyes show
                // at once.
                if (temp.gameObject.name.Contains("Friend"))
                {
                    temp.gameObject.transform.GetChild(0).GetComponent<TailCollectingAi>().enemy = 1;
                    temp.gameObject.GetComponent<AiControl>().TeamBase = instant;
                    temp.gameObject.transform.GetChild(0).GetComponent<TailCollectingAi>().MyEyeOpened = MyEyeOpened;
                    temp.gameObject.transform.GetChild(0).GetComponent<TailCollectingAi>().MyEyeHappy = MyEyeHappy;
                    temp.gameObject.transform.GetChild(0).GetComponent<TailCollectingAi>().MyEyeClosed = MyEyeClosed;
                    temp.gameObject.transform.GetChild(0).GetComponent<TailCollectingAi>().MyTail = MyTail;
                    temp.gameObject.transform.GetChild(0).GetComponent<TailCollectingAi>().MyHeadSpriteRendreer = temp.gameObject.transform.GetChild(0).transform.GetChild(0).GetComponent<SpriteRenderer>();
                    temp.gameObject.transform.GetChild(0).GetComponent<TailCollectingAi>().MyHeadSpriteRendreer.sprite = MyEyeOpened;
                    temp.gameObject.transform.GetChild(0).GetComponent<TailCollectingAi>().triggercloseandopen();
                }

            }
            // Type 1 marks the team base; in TEAM only a Spaces object with type 1 starts a
            // deposit.
            instant.GetComponent<SpaceType>().type = 1;
        }
    }

    /// <summary>
    /// Each run starts a fresh copy of itself by name, so the blink repeats, e.g. closed 0.2 s,
    /// open 2.6 s, closed again.
    /// </summary>
    private IEnumerator CloseAndOpen()
    {
        MyHeadSpriteRendreer.sprite = MyEyeClosed;
        yield return new WaitForSecondsRealtime(0.2f);
        MyHeadSpriteRendreer.sprite = MyEyeOpened;
        yield return new WaitForSecondsRealtime(UnityEngine.Random.Range(2.0f, 3.0f));
        StartCoroutine("CloseAndOpen");
    }
    /// <summary>
    /// A blink during these 1.5 seconds can overwrite the happy sprite early.
    /// </summary>
    private IEnumerator HappyForAmoment()
    {
        MyHeadSpriteRendreer.sprite = MyEyeHappy;
        yield return new WaitForSecondsRealtime(1.5f);
        MyHeadSpriteRendreer.sprite = MyEyeOpened;
    }

    /// <summary>
    /// Solo deposit; speed returns to 8, undoing the 0.15 added per collected tail.
    /// </summary>
    private IEnumerator killsmallcubeOnSpace()
    {
        transform.parent.GetComponent<PlayerController>().startParticleForAmoment();
        int killedcounter = 0;
        transform.parent.GetComponent<PlayerController>().SpeedOfBigCube = 8;
        // Base scale read before any tween, so growth is measured from the size before this
        // deposit.
        var currentScale = transform.parent.gameObject.transform.GetChild(1).transform.localScale.x;
        // Children from index 2 are tails; with 5 of them, killedcounter ends at 5. Colliders go
        // off so moving tails raise no more triggers.
        for (int i = 2; i < transform.parent.gameObject.transform.childCount; i++)
        {
            killedcounter++;
            transform.parent.gameObject.transform.GetChild(i).GetComponent<BoxCollider>().enabled = false;
            transform.parent.gameObject.GetComponent<PlayerController>().BodyParts.Clear();
            transform.parent.gameObject.transform.GetChild(i).gameObject.transform.DOMove(transform.parent.gameObject.transform.GetChild(1).transform.position, 0.4f);
            transform.parent.gameObject.transform.GetChild(i).gameObject.transform.DOScale(0.2f, 0.4f);
        }
        Su.GetComponent<Text>().text = "+" + killedcounter;
        StopCoroutine("sizeupMsg");
        StartCoroutine("sizeupMsg");
        // Half a second outlasts the 0.4 s move and shrink, so tails reach the base before they
        // are removed.
        yield return new WaitForSecondsRealtime(0.5f);
        // Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        // through this loop.
        for (int i = 2; i < transform.parent.gameObject.transform.childCount; i++)
        {
            GameObject.Destroy(transform.parent.gameObject.transform.GetChild(i).gameObject);
        }
        // The saved count is kept on HeadBehaviour of this object's first child.
        transform.GetChild(0).GetComponent<HeadBehaviour>().MyTailSaved += killedcounter;
        Camera.main.GetComponent<Global>().CurrentScore += killedcounter;
        Camera.main.GetComponent<Global>().ScoreUpdate();
        // BodyParts restarts holding only the player's child 0.
        transform.parent.gameObject.GetComponent<PlayerController>().BodyParts.Add(transform.parent.gameObject.transform.GetChild(0));
        // Collection resumes here, before the base finishes its size tweens.
        preventadding = false;
        // Base grows with a short overshoot: scale 1.0 with 5 tails goes to 1.18 in 0.2 s, then
        // settles at 1.10.
        transform.parent.gameObject.transform.GetChild(1).transform.DOScale(currentScale + killedcounter * .02f + .08f, .2f);
        yield return new WaitForSecondsRealtime(0.2f);
        transform.parent.gameObject.transform.GetChild(1).transform.DOScale(currentScale + killedcounter * .02f, .1f);

    }
    /// <summary>
    /// Team deposit: like the solo one, but tails start at child 1, they fly to TeamBase, its scale
    /// grows, and the count is also added to the static Global.Alliance.
    /// </summary>
    private IEnumerator killsmallcubeOnSpaceTeam()
    {
        transform.parent.GetComponent<PlayerController>().SpeedOfBigCube = 8;
        transform.parent.GetComponent<PlayerController>().startParticleForAmoment();
        int killedcounter = 0;
        // E.g. TeamBase at 2.0 with 3 tails overshoots to 2.14, then settles at 2.06.
        var currentScale = transform.parent.GetComponent<PlayerController>().TeamBase.transform.localScale.x;
        for (int i = 1; i < transform.parent.gameObject.transform.childCount; i++)
        {
            killedcounter++;
            transform.parent.gameObject.transform.GetChild(i).GetComponent<BoxCollider>().enabled = false;
            transform.parent.gameObject.GetComponent<PlayerController>().BodyParts.Clear();
            transform.parent.gameObject.transform.GetChild(i).gameObject.transform.DOMove(transform.parent.GetComponent<PlayerController>().TeamBase.transform.position, 0.4f);
            transform.parent.gameObject.transform.GetChild(i).gameObject.transform.DOScale(0.2f, 0.4f);
        }
        Su.GetComponent<Text>().text = "+" + killedcounter;
        StopCoroutine("sizeupMsg");
        StartCoroutine("sizeupMsg");
        yield return new WaitForSecondsRealtime(0.5f);
        for (int i = 1; i < transform.parent.gameObject.transform.childCount; i++)
        {
            GameObject.Destroy(transform.parent.gameObject.transform.GetChild(i).gameObject);
        }
        transform.GetChild(0).GetComponent<HeadBehaviour>().MyTailSaved += killedcounter;
        Camera.main.GetComponent<Global>().CurrentScore += killedcounter;
        Global.Alliance += killedcounter;
        Camera.main.GetComponent<Global>().ScoreUpdate();
        transform.parent.gameObject.GetComponent<PlayerController>().BodyParts.Add(transform.parent.gameObject.transform.GetChild(0));
        preventadding = false;
        transform.parent.gameObject.GetComponent<PlayerController>().TeamBase.transform.DOScale(currentScale + killedcounter * .02f + .08f, .2f);
        yield return new WaitForSecondsRealtime(0.2f);
        transform.parent.gameObject.GetComponent<PlayerController>().TeamBase.transform.DOScale(currentScale + killedcounter * .02f, .1f);
    }

    void OnTriggerEnter(Collider Col)
    {
        if (SceneManager.GetActiveScene().name == "SampleScene")
        {
            if (!preventadding)
            {
                // Tail handling comes first; Spaces handling runs only for objects not tagged
                // "Tail".
                if (Col.gameObject.tag == "Tail")
                {
                    // A tail with no parent is loose and always joins the player.
                    if (Col.gameObject.transform.parent == null)
                    {
                        if (PlayerPrefs.GetInt("FirstGame") == 0)
                        {
                            Image1.SetActive(false);
                            Image2.SetActive(true);
                        }
                        Col.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = MyTail;
                        Col.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().color = Color.white;
                        StartCoroutine("HappyForAmoment");
                        // Each tail adds 0.15 to the speed until the next deposit resets it to 8.
                        transform.parent.GetComponent<PlayerController>().SpeedOfBigCube += 0.15f;
                        Instantiate(psCollecting, Col.transform.position, Quaternion.Euler(-90, 0, 0));
                        // Reparenting must come first: the next line reaches PlayerController
                        // through the tail's new parent.
                        Col.gameObject.transform.parent = transform.parent.gameObject.transform;
                        Col.gameObject.transform.parent.gameObject.GetComponent<PlayerController>().AddBodyPart(Col.gameObject.transform);
                        transform.GetComponent<AudioSource>().Play();
                    }
                    else if (Col.gameObject.transform.parent.gameObject != transform.parent.gameObject)
                    {
                        // Tails under another parent are taken only from objects tagged "Ai";
                        // tails already on this player are left alone.
                        if (Col.gameObject.transform.parent.gameObject.tag == "Ai")
                        {
                            // The scan starts at index 1, so entry 0 of the AI's BodyParts is
                            // never removed.
                            for (int i = 1; i < Col.gameObject.transform.parent.gameObject.GetComponent<AiControl>().BodyParts.Count; i++)
                            {
                                if (Col.gameObject.transform == Col.gameObject.transform.parent.gameObject.GetComponent<AiControl>().BodyParts[i])
                                {
                                    Col.gameObject.transform.parent.gameObject.GetComponent<AiControl>().BodyParts.RemoveAt(i);
                                }
                            }
                            Col.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = MyTail;
                            Col.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().color = Color.white;
                            Col.gameObject.transform.parent = transform.parent.gameObject.transform;
                            transform.parent.GetComponent<PlayerController>().SpeedOfBigCube += 0.15f;
                            Instantiate(psCollecting, Col.transform.position, Quaternion.Euler(-90, 0, 0));
                            Col.gameObject.transform.parent.gameObject.GetComponent<PlayerController>().AddBodyPart(Col.gameObject.transform);
                            transform.GetComponent<AudioSource>().Play();
                        }
                    }
                }
                else if (Col.gameObject.tag == "Spaces")
                {
                    // A deposit needs the touched base to be this player's own child and more than
                    // two children, i.e. head, base and at least one tail.
                    if (Col.gameObject.transform.parent == transform.parent && transform.parent.gameObject.transform.childCount > 2)
                    {
                        if (PlayerPrefs.GetInt("FirstGame") == 0)
                        {
                            Image2.SetActive(false);
                            PlayerPrefs.SetInt("FirstGame", 1);
                        }
                        preventadding = true;
                        StartCoroutine("killsmallcubeOnSpace");
                    }
                }
            }
        }
        else if (SceneManager.GetActiveScene().name == "TEAM")
        {
            if (!preventadding)
            {
                if (Col.gameObject.tag == "Tail")
                {
                    if (Col.gameObject.transform.parent == null)
                    {
                        Col.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = MyTail;
                        Col.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().color = Color.white;
                        StartCoroutine("HappyForAmoment");
                        Col.gameObject.transform.parent = transform.parent.gameObject.transform;
                        transform.parent.GetComponent<PlayerController>().SpeedOfBigCube += 0.15f;
                        Instantiate(psCollecting, Col.transform.position, Quaternion.Euler(-90, 0, 0));
                        Col.gameObject.transform.parent.gameObject.GetComponent<PlayerController>().AddBodyPart(Col.gameObject.transform);
                        transform.GetComponent<AudioSource>().Play();
                    }
                    else if (Col.gameObject.transform.parent.gameObject != transform.parent.gameObject)
                    {
                        // In TEAM, tails are taken only from AIs whose enemy is not 1, so team
                        // friends keep theirs.
                        if (Col.gameObject.transform.parent.gameObject.tag == "Ai" && Col.gameObject.transform.parent.transform.GetChild(0).GetComponent<TailCollectingAi>().enemy != 1)
                        {
                            for (int i = 1; i < Col.gameObject.transform.parent.gameObject.GetComponent<AiControl>().BodyParts.Count; i++)
                            {
                                if (Col.gameObject.transform == Col.gameObject.transform.parent.gameObject.GetComponent<AiControl>().BodyParts[i])
                                {
                                    Col.gameObject.transform.parent.gameObject.GetComponent<AiControl>().BodyParts.RemoveAt(i);
                                }
                            }
                            Col.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite = MyTail;
                            Col.gameObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().color = Color.white;
                            transform.parent.GetComponent<PlayerController>().SpeedOfBigCube += 0.15f;
                            Instantiate(psCollecting, Col.transform.position, Quaternion.Euler(-90, 0, 0));
                            Col.gameObject.transform.parent = transform.parent.gameObject.transform;
                            Col.gameObject.transform.parent.gameObject.GetComponent<PlayerController>().AddBodyPart(Col.gameObject.transform);
                            transform.GetComponent<AudioSource>().Play();
                        }
                    }
                }
                else if (Col.gameObject.tag == "Spaces")
                {
                    if (SceneManager.GetActiveScene().name == "SampleScene")
                    {
                        if (Col.gameObject.transform.parent == transform.parent && transform.parent.gameObject.transform.childCount > 2)
                        {
                            preventadding = true;
                            StartCoroutine("killsmallcubeOnSpace");
                        }
                    }
                    else if (SceneManager.GetActiveScene().name == "TEAM")
                    {
                        // The touched object must carry SpaceType; childCount above 1 means at
                        // least one tail, since TeamBase is not a child.
                        if (Col.gameObject.GetComponent<SpaceType>().type == 1 && transform.parent.gameObject.transform.childCount > 1 )
                        {
                            preventadding = true;
                            StartCoroutine("killsmallcubeOnSpaceTeam");
                        }
                    }
                }
            }

        }
    }
    /// <summary>
    /// Seeding lastPos keeps the first frame's velocity from equalling the whole x position.
    /// </summary>
    void Awake() { lastPos = transform.position.x; }


    void Update()
    {
        // Zero movement changes neither branch, so the head keeps facing its last direction.
        velocityx = transform.position.x - lastPos;
        lastPos = transform.position.x;
        if (velocityx > 0 && doneRight)
        {
            doneRight = false;
            // Sets the head sprite's x scale positive and keeps its magnitude; Abs gives the same
            // result however often it runs. The leftward branch below sets it negative.
            transform.parent.gameObject.transform.GetChild(0).transform.GetChild(0).transform.localScale = new Vector3(Mathf.Abs(transform.parent.gameObject.transform.GetChild(0).transform.GetChild(0).transform.localScale.x), transform.parent.gameObject.transform.GetChild(0).transform.GetChild(0).transform.localScale.y, transform.parent.gameObject.transform.GetChild(0).transform.GetChild(0).transform.localScale.z);
        }
        else if (velocityx < 0 && !doneRight)
        {
            doneRight = true;
            transform.parent.gameObject.transform.GetChild(0).transform.GetChild(0).transform.localScale = new Vector3(-Mathf.Abs(transform.parent.gameObject.transform.GetChild(0).transform.GetChild(0).transform.localScale.x), transform.parent.gameObject.transform.GetChild(0).transform.GetChild(0).transform.localScale.y, transform.parent.gameObject.transform.GetChild(0).transform.GetChild(0).transform.localScale.z);
        }
    }

}
