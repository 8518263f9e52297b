/*
 * Connects Unity to an Android activity for paid message points. Create builds one persistent
 * GameObject holding a platform-specific subclass, gives the activity its name, and sizes a
 * per-point success counter that is loaded from PlayerPrefs. SendMessage marks a request as in
 * flight, records thisMsgId and passes it to the subclass, to the activity, or to an immediate
 * success on the free and editor platforms. The result comes back through SuccessCallBack,
 * FailCallBack or CancelCallBack. Each of these resumes play, reports through the abstract hooks,
 * clears the in-flight flag and runs one stored one-shot Action.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// 连接器，初始化Android的主类。用于和安卓进行交互
/// </summary>
public abstract class AndroidLinker : MonoBehaviour
{
    /// <summary>
    /// Platform codes stored in platform. SendMessage treats PF_FREE and PF_EDITOR as instant
    /// success and sends any other value, PF_ANDROID included, to the activity.
    /// </summary>
    public const byte PF_FREE = 253;
    public const byte PF_EDITOR = 254;
    public const byte PF_ANDROID = 255;
    public static AndroidLinker me;//主类的实例，由android物体挂载，能使用mono的所有功能
    private static GameObject android;
    public static byte platform;
    protected static int[] sendCount;//发送请求的计数
    /// <summary>
    /// These static initializers fetch the activity reference when the class is first used, before
    /// Create or any other member runs.
    /// </summary>
    private static AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    public static AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
    public static bool isFocus = true;//当前应用是否获取了焦点
    private static string objectName = "Android";//这个是这个主类的名字
    public Action onSuccess, onFail, onCancel;//用于特殊处理
    public bool isPay;
    /// <summary>
    /// Stays true from SendMessage until a result callback calls FreeSend. While it is true,
    /// SendMessage refuses new requests, so thisMsgId cannot change under a pending callback.
    /// </summary>
    private static bool isSend = false;//当前是否发送请求状态
    public static int thisMsgId; //当前发送未处理的msgId
    void Awake()
    {
        // Unity runs Awake during AddComponent in Create, so me is already set when Create goes on
        // to use the activity.
        me = this;
    }
    public static void Create<T>(byte platform) where T : AndroidLinker//创建
    {
        // Unity's null check on the GameObject turns repeat calls into no-ops while the object
        // exists.
        if (android) return;
        AndroidLinker.platform = platform;
        android = new GameObject(objectName);//名字可以更改
        android.AddComponent<T>();//具体不同平台的类
        DontDestroyOnLoad(android);
        activity.Call("setLinker", objectName);//将名字传递给安卓
        // The length comes from the activity and bounds every msgId. CanSendAgain and the
        // callbacks index this array directly, so ids at or beyond its length throw
        // IndexOutOfRangeException.
        sendCount = new int[activity.Call<int>("getMessageLen")];//传递索引，建议数量20
        // A length of zero from the activity is replaced with 20 slots.
        if (sendCount.Length < 1)
        {
            sendCount = new int[20];
            Debug.Log("Init message error !!! a missed method of the activity >> getMessageLen");
        }
        // Fills every slot from PlayerPrefs. For example, with 3 slots it reads paypoint0,
        // paypoint1 and paypoint2, each defaulting to 0.
        ReadSendCount();
    }
    public static bool IsSend()//判断有没有线程正在交互
    {
        return isSend;
    }
    public static bool CanSendMessage(int msgId)//是否可以发送请求
    {
        return CanSendAgain(msgId) && !IsSend();
    }
    public void SendMessage(int msgId)//发送请求
    {
        OnPayPause();
        UI.me.msg();
        Debug.Log("AndroidLinker SendMessage = " + msgId);
        if (isSend)
        {
            Debug.Log("AndroidLinker isSend");
            return;
        }
        SetSend();
        thisMsgId = msgId;
        // The subclass gets the first chance to send. Only when it returns false does the switch
        // run: free and editor builds succeed at once, and other platforms call sendSDKMessage on
        // the activity.
        if (!me.SendMessageByOtherPlatform(platform, msgId))
            switch (platform)
            {
                case PF_FREE:
                case PF_EDITOR: me.SuccessCallBack(); break;
                default: activity.Call("sendSDKMessage", msgId); break;
            }
    }
    public static bool IsActiveMessage(int msgId)//判断这个计费点是不是激活付费点
    {
        // True for point 0 itself, or for any point once point 0 can no longer be sent. For
        // example, msgId 5 with sendCount[0] == 1 and point 0 not repeatable gives true.
        return msgId == 0 || !CanSendAgain(0);
    }
    public static bool CanSendAgain(int msgId)//是否可以在发送
    {
        // Repeatable points can always be sent again. Other points can be sent only while their
        // success count is 0 or less, that is, before their first success.
        if (me.IsRepeat(msgId)) {
            return true;
        }else{
            return sendCount[msgId] <= 0;
        }
    }
    /// <summary>
    /// By default this asks the activity on every call; a subclass may override it to answer
    /// locally.
    /// </summary>
    public virtual bool IsRepeat(int msgId){
        return activity.Call<bool>("isRepeatMessage",msgId);
    }
    private static void SetSend()
    {
        isSend = true;
    }
    private static void FreeSend()
    {
        isSend = false;
    }
    private void SaveSendCount()//保存计费点计数
    {
        // Writes every slot, not just the one that changed.
        for (int i = 0; i < sendCount.Length; i++)
            PlayerPrefs.SetInt("paypoint" + i, sendCount[i]);
    }
    public static void ReadSendCount()//读取计费点计数
    {
        for (int i = 0; i < sendCount.Length; i++)
            sendCount[i] = PlayerPrefs.GetInt("paypoint" + i, 0);
    }
    public IEnumerator WaitForSecondsDoSomething(float time, Action action)
    {
        // WaitForSeconds counts scaled time, so the wait does not progress while Time.timeScale is
        // 0.
        yield return new WaitForSeconds(time);
        action();
    }
    public void SuccessCallBack()//成功回调，下面程序复杂是为了处理一下特殊情况
    {
        // In these scene states the result is applied at once; in any other state it is applied by
        // a 0.5 s coroutine on this component. thisMsgId is read when the body runs, which holds
        // because isSend blocks new requests until FreeSend.
        if (Scene.IsState(3) || (Scene.LastState == 4 && Scene.IsState(22))
            || Scene.IsState(4) || Scene.IsState(40))
        {
            print("@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@2 immdediatly successcallback");
            OnPayResume();
            SendSuccess(thisMsgId);
            // Only success increments the count, which is what makes a non-repeatable point
            // unsendable through CanSendAgain. The count is saved before FreeSend.
            sendCount[thisMsgId]++;
            SaveSendCount();
            FreeSend();
            // onSuccess is cleared after it runs and the other two are dropped, so each stored
            // callback fires at most once and never carries over to the next request.
            if (onSuccess != null)
            {
                onSuccess();
                onSuccess = null;
            }
            onFail = onCancel = null;
        }
        else
        {
            StartCoroutine(WaitForSecondsDoSomething(0.5f, () =>
            {
                print("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&  delay sucesscallback");
                OnPayResume();
                SendSuccess(thisMsgId);
                sendCount[thisMsgId]++;
                SaveSendCount();
                FreeSend();
                if (onSuccess != null)
                {
                    onSuccess();
                    onSuccess = null;
                }
                onFail = onCancel = null;
            }));
        }
    }
    public void FailCallBack()//失败回调
    {
        // Uses the same immediate-or-delayed rule as success, but records no count.
        if (Scene.IsState(3) || (Scene.LastState == 4 && Scene.IsState(22)) || Scene.IsState(4) || Scene.IsState(40))
        {
            OnPayResume();
            SendFaild(thisMsgId);
            FreeSend();
            if (onFail != null)
            {
                onFail();
                onFail = null;
            }
            onSuccess = onCancel = null;
        }
        else
        {
            StartCoroutine(WaitForSecondsDoSomething(0.5f, () =>
            {
                OnPayResume();
                SendFaild(thisMsgId);
                FreeSend();
                if (onFail != null)
                {
                    onFail();
                    onFail = null;
                }
                onSuccess = onCancel = null;
            }));
        }

    }
    public void CancelCallBack()//取消计费回调，下面复杂程度是为了处理特殊情况
    {
        Debug.Log("CancelCallBack msgId = " + thisMsgId);
        // State 40 is not in this immediate list, unlike success and failure, so a cancellation in
        // that state is delayed.
        if (Scene.IsState(3) || (Scene.LastState == 4 && Scene.IsState(22)) || Scene.IsState(4))
        {
            OnPayResume();
            SendCancel(thisMsgId);
            FreeSend();
            if (onCancel != null)
            {
                onCancel();
                onCancel = null;
            }
            onSuccess = onFail = null;
        }
        else
        {
            StartCoroutine(WaitForSecondsDoSomething(0.5f, () =>
            {
                OnPayResume();
                SendCancel(thisMsgId);
                FreeSend();
                if (onCancel != null)
                {
                    onCancel();
                    onCancel = null;
                }
                onSuccess = onFail = null;
            }));
        }
    }
    /// <summary>
    /// Pause and resume notifications forward to the subclass's GameResume and GamePause, kept
    /// apart from the OnPayPause and OnPayResume pair.
    /// </summary>
    internal void OnResume()
    {
        GameResume();
        Debug.Log("OnResume");
    }
    internal void OnPause()
    {
        GamePause();
        Debug.Log("OnPause");
    }
    public static void MoreGame()//调用安卓函数-显示游戏列表
    {
        activity.Call("moreGame");
    }
    internal abstract void OnPayPause();//支付暂停游戏
    internal abstract void OnPayResume();//支付之后，继续游戏
    /// <summary>
    /// Returns true when the subclass has handled the send itself; false lets SendMessage fall back
    /// to its platform switch.
    /// </summary>
    internal abstract bool SendMessageByOtherPlatform(byte platform, int msgId);//根据不同的平台具体发计费的类
    internal abstract void SendSuccess(int msgId);//发送给安卓具体的信息
    internal abstract void SendFaild(int msgId);
    internal abstract void SendCancel(int msgId);
    internal abstract void GameResume();//当不是通过安卓的接口恢复游戏，发送该信息
    internal abstract void GamePause();

}
