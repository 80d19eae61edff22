/*
 * Drives the Host with the same text commands as standard input and checks the game's objects,
 * PlayerPrefs, static values and the recorded activity calls. The constructor clears the static
 * state each test would otherwise inherit, since the scene, saved values and statics outlive a
 * test. The helpers reach parts of the scene by the child positions that Host builds: the player's
 * head at child 0 and the face sprite below it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// One class, so that the tests, which share the engine's static state, run one at a time.
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each gets a new Host with its own prefabs and
    /// sprite lists; only the static state needs resetting.
    /// </summary>
    readonly Host host = new Host();

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        AndroidJavaObject.Calls.Clear();
        Global.Alliance = 0;
        // With UnityEditor false the activity calls are made and recorded; 99 is a marker, so the
        // video tests can tell whether order_num1 reads 99 or the number passed to CallVideo.
        Service.UnityEditor = false;
        Service.order_num1 = 99;
    }

    void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            host.Run(line);
        }
    }

    PlayerController Controller => host.Player.GetComponent<PlayerController>();
    string HeadSprite => host.Head.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name;
    string MenuSprite => host.Menu.GetComponent<SpriteRenderer>().sprite.name;
    /// <summary>
    /// Single fails the test unless exactly one active AI has that name.
    /// </summary>
    static GameObject Ai(string name) => GameObject.FindGameObjectsWithTag("Ai").Single(o => o.name == name);

    [Fact]
    public void WakeLoadsTheRecordsAndAsksForTheButtonCounts()
    {
        // Zeroed first, so that the 1 checked below shows that loading the menu set it.
        Time.timeScale = 0;
        // The record at index 3 is saved under TheRecordNumber3, the key-plus-index scheme of
        // PlayerPrefsExtend; the others read their default, 0.
        Run("set TheRecordNumber3 40", "load MainMenu");
        Assert.Equal(new[] { 0, 0, 0, 40, 0, 0, 0, 0, 0, 0 }, GlobalValue.TheRecordNumber);
        Assert.Equal(1, Time.timeScale);
        // Calls are recorded as method name and arguments in brackets, in order.
        Assert.Equal(new[] { "get_Show_Video_Button()", "get_Show_Cm_Button()" }, AndroidJavaObject.Calls);
    }

    [Fact]
    public void UnityEditorSkipsTheWakeCalls()
    {
        Service.UnityEditor = true;
        Run("load MainMenu");
        Assert.Empty(AndroidJavaObject.Calls);
    }

    [Fact]
    public void ButtonCountsComeFromTheActivity()
    {
        // The third word reaches the callbacks as a string and is converted to their parameter
        // type.
        Run("load MainMenu", "send GetValueOfVideoCallback 5", "send GetValueOfCommentCallback 2");
        Assert.Equal((5, 2), (GlobalValue.VideoAppear, GlobalValue.CommentAppear));
    }

    [Fact]
    public void RewardedVideoUnlocksTheCurrentCharacter()
    {
        Run("set CurrentChar 2", "load MainMenu", "send CallVideo 3", "send GetVideoCallback true");
        Assert.Contains("show_Inter_Video_Ad(3)", AndroidJavaObject.Calls);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentCharlock2"));
        Assert.False(host.Global.LockText.gameObject.activeSelf);
        // A true answer is expected to leave order_num1 at the marker.
        Assert.Equal(99, Service.order_num1);
    }

    [Fact]
    public void VideoAnswersThatUnlockNothing()
    {
        // "yes" is not a bool, so the conversion throws FormatException; Engine.Call prints it and
        // the line still counts as received.
        Run("set CurrentChar 2", "load MainMenu", "send CallVideo 3", "send GetVideoCallback false", "send GetVideoCallback yes");
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentCharlock2"));
        Assert.Equal(3, Service.order_num1);
        // A true answer while character 1 is current is expected to unlock nothing and leave
        // LockText on.
        Run("set CurrentChar 1", "send GetVideoCallback true");
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentCharlock1"));
        Assert.True(host.Global.LockText.gameObject.activeSelf);
        Assert.Equal(99, Service.order_num1);
    }

    [Fact]
    public void CommentPromptIsAskedOfTheActivity()
    {
        Run("load MainMenu", "send CallComment 1");
        Assert.Contains("show_Cm_Dialog(1)", AndroidJavaObject.Calls);
    }

    [Fact]
    public void ExitIsPassedOnFromTheMenuOnly()
    {
        // In SampleScene a GameExit is expected to reach no activity call.
        Run("load SampleScene", "send GameExit");
        Assert.DoesNotContain("gameExit()", AndroidJavaObject.Calls);
        Run("load MainMenu", "send GameExit");
        Assert.Contains("gameExit()", AndroidJavaObject.Calls);
    }

    [Fact]
    public void MenuEyesBlinkAndFollowTheCharacter()
    {
        Run("load MainMenu");
        Assert.Equal("eyeClosed1", MenuSprite);
        // The clock stands at 0.2 s after this; the 31 samples below are taken at 0.3 to 3.3 s,
        // the first 19 covering 0.3 to 2.1 s, when the eyes must stay open, and a blink must come
        // in the rest.
        Run("wait 0.2");
        string[] seen = Enumerable.Range(0, 31).Select(_ => { Run("wait 0.1"); return MenuSprite; }).ToArray();
        Assert.All(seen.Take(19), sprite => Assert.Equal("eyeOpened1", sprite));
        Assert.Contains("eyeClosed1", seen);
        // CharChanged goes to every object; the eyes are expected to switch to character 3's open
        // sprite at once.
        Run("set CurrentChar 3", "send CharChanged");
        Assert.Equal("eyeOpened3", MenuSprite);
    }

    [Fact]
    public void SoloStartTakesTheCharacterAndSpawnsItsBase()
    {
        Run("set CurrentChar 2", "load SampleScene");
        // The spawned base is a clone of the second prefab, placed as the player's child 1.
        Assert.Equal("base2(Clone)", host.Player.transform.GetChild(1).name);
        Assert.Equal("eyeClosed2", HeadSprite);
        Run("wait 0.2");
        Assert.Equal("eyeOpened2", HeadSprite);
    }

    [Fact]
    public void TeamStartSharesOneBaseWithTheFriends()
    {
        Run("load TEAM");
        GameObject teamBase = Controller.TeamBase;
        // In TEAM the player and Friend share one base of SpaceType 1, while Rival gets none.
        Assert.Equal(1, teamBase.GetComponent<SpaceType>().type);
        Assert.Same(teamBase, Ai("Friend").GetComponent<AiControl>().TeamBase);
        Assert.Null(Ai("Rival").GetComponent<AiControl>().TeamBase);
        TailCollectingAi ally = Ai("Friend").transform.GetChild(0).GetComponent<TailCollectingAi>();
        // The ally is marked enemy 1 and takes character 1's sprites; its eyes start closed and
        // open after 0.2 s.
        Assert.Equal((1, "tail1", "eyeClosed1"), (ally.enemy, ally.MyTail.name, ally.MyHeadSpriteRendreer.sprite.name));
        Assert.Equal(0, Ai("Rival").transform.GetChild(0).GetComponent<TailCollectingAi>().enemy);
        Run("wait 0.2");
        Assert.Equal("eyeOpened1", ally.MyHeadSpriteRendreer.sprite.name);
    }

    [Fact]
    public void PickingUpALooseTailJoinsItToTheChain()
    {
        Run("load SampleScene", "tail");
        // The picked-up tail becomes the player's child 2, after Head and base, and turns from
        // grey looseTail to white tail1.
        Transform tail = host.Player.transform.GetChild(2);
        SpriteRenderer look = tail.GetChild(0).GetComponent<SpriteRenderer>();
        Assert.Equal(("tail1", Color.white), (look.sprite.name, look.color));
        Assert.Equal(new[] { host.Head.transform, tail }, Controller.BodyParts);
        // Speed rises from 8 to 8.15 with one tail, checked to three decimals.
        Assert.Equal(8.15f, Controller.SpeedOfBigCube, 3);
        Assert.Equal("eyeHappy1", HeadSprite);
        Assert.True(host.Head.GetComponent<AudioSource>().isPlaying);
        Assert.Contains(SceneManager.GetActiveScene().GetRootGameObjects(), o => o.name == "psCollecting(Clone)");
        Assert.Equal((false, true), (host.Image1.activeSelf, host.Image2.activeSelf));
        // The happy eyes are expected gone within 1.5 s.
        Run("wait 1.5");
        Assert.NotEqual("eyeHappy1", HeadSprite);
    }

    [Fact]
    public void StealingTakesATailFromTheRival()
    {
        // The Rival's last tail moves over: its BodyParts shrink from three to two.
        Run("load SampleScene", "steal Rival");
        Transform stolen = host.Player.transform.GetChild(2);
        Assert.Equal(2, Ai("Rival").GetComponent<AiControl>().BodyParts.Count);
        Assert.DoesNotContain(stolen, Ai("Rival").GetComponent<AiControl>().BodyParts);
        Assert.Contains(stolen, Controller.BodyParts);
        Assert.Equal("tail1", stolen.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void BankingAtTheOwnBaseScoresTheTails()
    {
        // Two tails banked at the own base show "+2" and the speed drops back to 8 at once.
        Run("load SampleScene", "tail", "tail", "base");
        Assert.Equal((true, "+2"), (host.Su.activeSelf, host.Su.GetComponent<Text>().text));
        Assert.Equal(8, Controller.SpeedOfBigCube);
        // After 0.6 s the base's scale is above 1.04 and by 1 s it settles at 1.04; with the TEAM
        // test this fits a growth of 0.02 a banked tail from 1.
        Run("wait 0.6");
        Assert.True(host.Player.transform.GetChild(1).localScale.x > 1.04f);
        Run("wait 0.4");
        Assert.Equal(("2", 2), (host.Global.ScoreText.text, host.Global.CurrentScore));
        Assert.Equal(2, host.Head.transform.GetChild(0).GetComponent<HeadBehaviour>().MyTailSaved);
        // The banked tails have left the player: only Head and base remain.
        Assert.Equal(2, host.Player.transform.childCount);
        Assert.Equal(new[] { host.Head.transform }, Controller.BodyParts);
        Assert.Equal(1.04f, host.Player.transform.GetChild(1).localScale.x, 3);
        Assert.Equal((false, 1), (host.Image2.activeSelf, PlayerPrefs.GetInt("FirstGame")));
        Run("wait 1");
        Assert.False(host.Su.activeSelf);
    }

    [Fact]
    public void BankingAtTheTeamBaseAddsToTheAlliance()
    {
        // Three tails, one loose, one stolen, one loose, banked at the team base count to both the
        // score and Alliance; in TEAM the base is no child, so only Head remains.
        Run("load TEAM", "tail", "steal Rival", "tail", "base", "wait 1");
        Assert.Equal((3, 3), (host.Global.CurrentScore, Global.Alliance));
        Assert.Equal(1, host.Player.transform.childCount);
        Assert.Equal(1.06f, Controller.TeamBase.transform.localScale.x, 3);
    }

    [Fact]
    public void FacingFollowsTheMotionAlongX()
    {
        // "move 0" plays one frame with no motion; the face is expected to start facing right, at
        // positive x.
        Run("load SampleScene", "move 0");
        Transform face = host.Head.transform.GetChild(0);
        Assert.True(face.localScale.x > 0);
        Run("move -1");
        Assert.True(face.localScale.x < 0);
        // No motion keeps the last facing.
        Run("move 0");
        Assert.True(face.localScale.x < 0);
        Run("move 1");
        Assert.True(face.localScale.x > 0);
    }

    [Fact]
    public void SoloBanksOnlyAtTheOwnBaseWithATail()
    {
        // Touching the base with no tail banks nothing.
        Run("load SampleScene", "base");
        Assert.False(host.Su.activeSelf);
        Run("tail");
        // A copy of the second prefab is not the base of character 1, so touching it must leave
        // the tail in place: Head, base and tail make three children.
        GameObject other = Object.Instantiate(host.Global.Space[1], new Vector3(), new Quaternion());
        host.Head.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
        Assert.False(host.Su.activeSelf);
        Assert.Equal(3, host.Player.transform.childCount);
    }

    [Fact]
    public void NoPickupWhileBanking()
    {
        // While the first bank runs, neither a loose tail nor a steal adds to the chain, so the
        // children stay at three with the banked tail still there.
        Run("load SampleScene", "tail", "base", "tail", "steal Rival");
        Assert.Equal(3, host.Player.transform.childCount);
        // After the bank finishes its tail is gone, and a new pickup brings the count back to
        // three.
        Run("wait 1", "tail");
        Assert.Equal(3, host.Player.transform.childCount);
    }

    [Fact]
    public void TeamLeavesTheAlliesAloneAndBanksOnlyAtATypeOneBaseWithATail()
    {
        // A steal from the allied Friend takes nothing, and the base touched without a tail banks
        // nothing.
        Run("load TEAM", "steal Friend", "base");
        Assert.Equal(3, Ai("Friend").GetComponent<AiControl>().BodyParts.Count);
        Assert.False(host.Su.activeSelf);
        Run("tail");
        // A copy of the first prefab, not the shared team base, is expected not to bank either.
        GameObject other = Object.Instantiate(host.Global.Space[0], new Vector3(), new Quaternion());
        host.Head.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
        Assert.False(host.Su.activeSelf);
        Run("base", "wait 1");
        // Only the shared base banks the single tail, to the score and Alliance.
        Assert.Equal((1, 1, 1), (host.Global.CurrentScore, Global.Alliance, host.Player.transform.childCount));
    }

    [Fact]
    public void TheTutorialHintsSwitchOnlyInTheFirstGame()
    {
        // With FirstGame already 1 the hints stay as they were after a pickup: Image1 on, Image2
        // off, unlike the switch the pickup test expects in a first game.
        Run("set FirstGame 1", "load SampleScene", "tail");
        Assert.Equal((true, false), (host.Image1.activeSelf, host.Image2.activeSelf));
    }
}
