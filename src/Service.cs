/*
 * Connects the game to its Android host activity. Each Call method gets the current activity
 * through UnityPlayer and invokes a named Java method, and the host answers with strings passed to
 * the matching Get callbacks. Awake loads saved records, resets the time scale and, unless
 * UnityEditor is set, asks the host for the video and comment button counts. A video request
 * stores its order number, which GetVideoCallback reads to pick the reward.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class Service : MonoBehaviour
{
    private static int order_num = 99;
    /// <summary>
    /// Order numbers of the pending video and comment requests; 99 means none, the value
    /// GetVideoCallback restores after a successful video.
    /// </summary>
    public static int order_num1 = 99;
    public static int order_num2 = 99;
    //for video callback
    public static Service instance;
    /// <summary>
    /// When true, Awake makes no Java calls; being static, it has to be set before this component
    /// wakes.
    /// </summary>
    public static bool UnityEditor;
    private int _Coin;


    // Use this for initialization
    void Awake()
    {
        GlobalValue.TheRecordNumber = PlayerPrefsExtend.GetIntArray("TheRecordNumber", 0, 10);
        // Time.timeScale survives scene loads, so a pause left by an earlier scene would otherwise
        // carry over here.
        Time.timeScale = 1;
        if (!UnityEditor)
        {
            CallVideoAppeared();
            CallCommentAppeared();
        }
    }

    void Start()
    {

    }
    void Update()
    {

    }

    public void CallVideo(int num)
    {
        using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = up.GetStatic<AndroidJavaObject>("currentActivity");
        // Stored before the Java call so the later callback can tell which reward was asked for.
        order_num1 = num;
        jo.Call("show_Inter_Video_Ad", order_num1);
    }

    //获取Java广告回调
    public void GetVideoCallback(string str)
    {
        // bool.Parse throws on anything other than "true" or "false", ignoring case.
        bool isSuccess = bool.Parse(str);
        // A false result leaves order_num1 as it was, so the pending number is cleared only on
        // success.
        if (isSuccess)
        {
            if (order_num1 == 1)
            {

            }
            else if (order_num1 == 2)
            {

            }
            else if (order_num1 == 3)
            {
                // Order 3 unlocks the current character, whose key is "CurrentCharlock" plus its
                // number, e.g. character 3 reads "CurrentCharlock3"; character 1 is never written,
                // and LockText on the Global beside this component is hidden.
                if (PlayerPrefs.GetInt("CurrentCharlock" + PlayerPrefs.GetInt("CurrentChar", 1)) == 0)
                {
                    if (PlayerPrefs.GetInt("CurrentChar", 1) != 1)
                    {
                        PlayerPrefs.SetInt("CurrentCharlock" + PlayerPrefs.GetInt("CurrentChar", 1), 1);
                        transform.GetComponent<Global>().LockText.gameObject.SetActive(false);
                    }

                    
                }

            }
            order_num1 = 99;
        }
    }
    public void CallComment(int num)
    {
        using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = up.GetStatic<AndroidJavaObject>("currentActivity");
        order_num2 = num;
        jo.Call("show_Cm_Dialog", order_num2);
    }

    //返回广告可播放点击量
    public void CallVideoAppeared()
    {
        using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = up.GetStatic<AndroidJavaObject>("currentActivity");
        // The count comes back later through GetValueOfVideoCallback.
        jo.Call("get_Show_Video_Button");
    }

    //获取Java回调的允许视频播放点击量
    public void GetValueOfVideoCallback(string str)
    {
        // int.Parse throws if the host sends a string that is not a number.
        GlobalValue.VideoAppear = int.Parse(str);
    }

    //返回咪咕按钮可播放点击量
    public void CallCommentAppeared()
    {
        using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject jo = up.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("get_Show_Cm_Button");
    }

    //获取Java回调的允许咪咕显示点击量
    public void GetValueOfCommentCallback(string str)
    {
        // Same string-to-int handoff as the video count, stored in CommentAppear.
        GlobalValue.CommentAppear = int.Parse(str);
    }

    //执行退出
    public void GameExit()
    {
        // The host exit is requested only from the MainMenu scene; elsewhere the call does
        // nothing.
        if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            using AndroidJavaObject jo = up.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("gameExit");
        }
    }
}
