/*
 * Drives the UI singleton's frame lifecycle and screen-state machine. Awake works out scale
 * factors from the screen size, loads text, textures and UI objects, and then applies the starting
 * scene state. InitState runs the setup for each state and then attaches OnButtonClick to every
 * UIEventListener. OnGUI draws the immediate-mode screens (splash, payment, eye fades) inside a
 * shaking group. Modal tips share several pieces of state: openTips (the back-key stack), isTip,
 * and the keyBack/clickScreen input locks. InitTip, keyBackPressed and the FreeTip overloads set
 * and clear that state, so each opened tip needs a matching free.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class UI : GameContraler
{
#region 生命周期回调函数
    void Awake()
    {
        // The platform byte is read once here and then checked by DrawSP. Only platform 1 shows
        // the splash screen; every other value jumps straight to ST_CP.
        platform = GlobalSettings.Instance[GlobalSettings.SettingTypeEnum.Platform].byteValue;
		Application.targetFrameRate = 24;
        if (Camera.main)
        {
            Camera.main.backgroundColor = Color.black;
        }
        // The static methods below (InitTip, FreeTip, ShowPaypoint and others) reach instance
        // state through me. They depend on Awake having run first.
        me = this;
        Sound.Create();
        AndroidLinker.Create<Android>(platform);
        Record.FirstLoad();
        Scene.SetScenes();
        // Both factors map the fixed plan resolution onto the real screen. For example, a screen
        // twice as wide as planWidth gives autoScaleWidth 2. OnGUI applies autoScale as a matrix,
        // and the splash/cp insets below are multiplied by the same factors.
        UI.autoScaleWidth = Screen.width / planWidth;
        UI.autoScaleHeight = Screen.height / planHeight;
        UI.autoScale = new Vector3(autoScaleWidth, autoScaleHeight, 1);
        // Only the texture for the current state (sp or cp) is found and rescaled. Each of the
        // four inset components is multiplied by the matching axis factor, so the image keeps its
        // share of the screen.
        if (Scene.IsState(Scene.ST_SP))
        {
            GameObject sp = GameObject.Find("sp");
            if (sp)
            {
                GUITexture spCP = sp.GetComponent<GUITexture>();
                float x = spCP.pixelInset.x * UI.autoScaleWidth;
                float y = spCP.pixelInset.y * UI.autoScaleHeight;
                float width = spCP.pixelInset.width * UI.autoScaleWidth;
                float height = spCP.pixelInset.height * UI.autoScaleHeight;
                spCP.pixelInset = new Rect(x, y, width, height);
            }
        }
        else if (Scene.IsState(Scene.ST_CP))
        {
            GameObject cp = GameObject.Find("cp");
            if (cp)
            {
                GUITexture cpCP = cp.GetComponent<GUITexture>();
                float x = cpCP.pixelInset.x * UI.autoScaleWidth;
                float y = cpCP.pixelInset.y * UI.autoScaleHeight;
                float width = cpCP.pixelInset.width * UI.autoScaleWidth;
                float height = cpCP.pixelInset.height * UI.autoScaleHeight;
                cpCP.pixelInset = new Rect(x, y, width, height);
            }
        }
        // LoadGameText returns at once if gameText already exists. The two other loaders register
        // every child of their root object under the child's name, which is how
        // uiObjects["Loading"] is later found.
        LoadGameText();
        LoadGUITexure();
        LoadUIObjects();
        // Coming from the splash state, or when Scene.IsLoad() is true, the state stored in
        // Scene.nextState is entered from the current one. Otherwise the current state is simply
        // re-applied.
        if (Scene.IsState(Scene.ST_SP) || Scene.IsLoad())
        {
            Scene.SetState(Scene.GetCurrentState(), Scene.nextState);
        }
        else
        {
            Scene.ApplyState();
        }
        // This starts the fade-in. DrawOpenEyes in OnGUI fades the black overlay out and clears
        // the utility state once its Index reaches its end.
        Scene.SetUtilState(Scene.ST_UTIL_OPENEYES);
    }
    private void Start()
    {
		GameTouch.OnStart ();
    }

    /// <summary>
    /// keyBack and clickScreen are the input locks. keyBackPressed ignores the back key while
    /// either of them is true, so every path that sets one must eventually call this or clear them
    /// another way.
    /// </summary>
    public void resetLock()
    {
        keyBack = false;
        clickScreen = false;
    }

    public void msg()
    {
        print(">>>> state:" + Scene.state + "   >>>> keyBack:" + keyBack + "  clickScreen:" + clickScreen + "  istip:" + isTip + " MainScript.speedLevel:" + MainScript.speedLevel);
        print("=========================  isLottery:" + me.isLottery + " isUpgrade:" + isUpgrade + " isTextip:" + me.isTextTip + " ispay:" + AndroidLinker.me.isPay);
    }

    void Update()
    {
		GameTouch.OnUpdate ();
        OnTouch();
        // These are debug keys. GetKey reports a held key, so A prints every frame while held, and
        // Q/W call AndroidLinker's OnPause/OnResume each frame.
        if(Input.GetKey(KeyCode.A))
        {
            print(">>>> state:" + Scene.state + "   >>>> keyBack:" + keyBack + "  clickScreen:" + clickScreen+"  istip:"+isTip+ " ispay:" + AndroidLinker.me.isPay);
            msg();
        }
        if(Input.GetKey(KeyCode.Q))
        {
            AndroidLinker.me.OnPause();
        }
        else if(Input.GetKey(KeyCode.W))
        {
            AndroidLinker.me.OnResume();
        }
    }

    /// <summary>
    /// Back-key handling. An open tip is closed first; if none is open, the action depends on the
    /// scene state. keyBack is set to block repeated presses until the chosen handler releases it.
    /// </summary>
    public void keyBackPressed()
    {
        if (!keyBack && !clickScreen)
        {
            // Only enabled listeners named "X" or "Rank" under "UI Root (3D)" are collected, in
            // the order GetComponentsInChildren returns them.
            List<UIEventListener> closeButtons = new List<UIEventListener>();
            GameObject obj = GameObject.Find("UI Root (3D)");

            if (obj)
            {
                UIEventListener[] listeners = obj.GetComponentsInChildren<UIEventListener>();
                //第一步, 判断关闭按钮
                foreach (var item in listeners)
                {
                    if(item.enabled)
                    {
                        if(item.name == "X" || item.name == "Rank")
                        {
                            closeButtons.Add(item);
                        }
                    }
                }
            }

            //优先级最高 tip 
            if (openTips != null && openTips.Count > 0)
            {
                print(">>>> 多个X state:" + Scene.state + "   >>>> keyBack:" + keyBack + "  clickScreen:" + clickScreen + "  istip:" + isTip);
                keyBack = true;
                // The newest tip, the last entry of openTips, picks the handler. That handler
                // receives the last collected close button, as if that button had been touched.
                switch (openTips[openTips.Count - 1])
                {
                    case FixedTip.TipType.BuyRelivePackage:
                        TouchTipOfBuyRelivePackage(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.BuyRelive:
                        TouchTipOfBuyRelive(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.BuyGold:
                        TouchTipOfBuyGold(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.UnlockWing:
                        TouchTipOfUnlockWing(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.FullUpgradePlane:
                        TouchTipOfFullUpgrade(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.UnlockPlaneByRMB:
                        TouchTipOfUnlockPlaneByRMB(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.UnlockPlane:
                        TouchTipOfUnlockPlane(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.Quit:
                        TouchTipOfQuit(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.BuySkill:
                        TouchTipOfBuySkill(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    case FixedTip.TipType.BuyShield:
                        TouchTipOfBuyShield(closeButtons[closeButtons.Count - 1].gameObject);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                print(">>>>没有tip state:" + Scene.state + "   >>>> keyBack:" + keyBack + "  clickScreen:" + clickScreen + "  istip:" + isTip + "    xbt.Count:" + closeButtons.Count);
                keyBack = true;
                if (Scene.IsState(Scene.ST_MENU))
                {
                    // The lock is released before quitting, so keyBack is not left set if the quit
                    // is cancelled.
                    resetLock();
                    Android.doQuit();
                }
                else if (Scene.IsState(Scene.ST_PLAY))
                {
                    showGameMenu();
                }
                else if (Scene.IsState(Scene.ST_MIDMENU))
                {
                    // Leaving the mid menu closes it, gives control back to the player and goes
                    // through the ST_321GO countdown instead of resuming at once.
                    FreeMidmenu();
                    Player.IsControl = true;
                    Scene.SetNextState(Scene.ST_321GO);
                }
                else if (Scene.IsState(Scene.ST_RECORD))
                {
                    // In the record screen, back slides the Record panel out and the Statistics
                    // panel in, then moves to ST_STATISTICS.
                    GameObject rec = LoadUI("Record");
                    UI.UIEffect(rec, UI.PanelEffectType.OutStage4, false);
                    GameObject sta = LoadUI("Statistics");
                    UI.UIEffect(sta, UI.PanelEffectType.InStage4, true);
                    Scene.SetNextState(Scene.ST_STATISTICS);
                }
                else if (Scene.IsState(Scene.ST_DAILY))
                {
					// On the daily screen the back key does nothing, so the lock is released
					// straight away.
					keyBack = false;
                }
				else if(Scene.IsState(Scene.ST_EQUIPMENT))
				{
					FreeEquipment();
					Scene.SetNextState(Scene.ST_RANK);
					isTip = false;
                }
                else if (Scene.IsState(Scene.ST_ABOUT))
                {

                    TouchAbout();
                    resetLock();
                }
                else if (Scene.IsState(Scene.ST_SHOCK))
                {
                    resetLock();
                }
                else if(closeButtons.Count > 0)
                {
                    RouteButtonClick(closeButtons[0].gameObject);
                }
            }
        }
    }

    void  FixedUpdate()
    {
        // ST_SHOP, ST_LOTTERY and ST_RANK fall through to the same UpdateRank call. ST_PLAY and
        // ST_MENU have no fixed-step work here.
        switch (Scene.state)
        {
            case Scene.ST_PLAY:
                break;
            case Scene.ST_SHOP:
            case Scene.ST_LOTTERY:
            case Scene.ST_RANK:
                UpdateRank();
                break;
            case Scene.ST_FLASHSALE:
                UpdateRank();
                UpdateFlashsale();
                break;
            case Scene.ST_MENU:
                break;
            case Scene.ST_READY:
                UpdateReady();
                break;
            case Scene.ST_CHOOSEPLANE:
            case Scene.ST_CHOOSEWING:
                UpdateRank();
                UpdateChoosePlane();
                break;
            case Scene.ST_UPGRADE:
                UpdateRank();
                UpdateChoosePlane();
                break;
            case Scene.ST_WIN:
                UpdateWin();
                break;
        }
    }

    public void InitState(byte state)
    {
        // ST_RANK, ST_CHOOSEPLANE, ST_CHOOSEWING and ST_UPGRADE share InitChoose. ST_LOAD also
        // starts the asynchronous scene load right after its setup.
        switch (state)
        {
            case Scene.ST_LOAD:
                InitLoad();
                Scene.LoadSceneAsync();
                break;
            case Scene.ST_DAILY:
                InitDaily();
                break;
            case Scene.ST_RANK:
            case Scene.ST_CHOOSEPLANE:
            case Scene.ST_CHOOSEWING:
            case Scene.ST_UPGRADE:
                InitChoose();
                break;
            case Scene.ST_SHOP:
                InitShop();
                break;
            case Scene.ST_GIFT_FIRST:
                InitFirstGift();
                break;
            case Scene.ST_LOTTERY:
                InitLottery();
                break;
            case Scene.ST_MENU:
                InitMenu();
                break;
            case Scene.ST_PLAY:
                InitPlay();
                break;
            case Scene.ST_MIDMENU:
                InitMidmenu();
                break;
            case Scene.ST_321GO:
                Init321Go();
                break;
            case Scene.ST_TREASURE:
                InitTreasure();
                break;
            case Scene.ST_EVEMENTTIP:
                InitEvementtip();
                break;
			case Scene.ST_RECORD:
				InitRecord();
				break;
			case Scene.ST_STATISTICS:
				InitStatistics();
				break;
			case Scene.ST_PAYPOINT:
				InitPaypoint();
				break;
            case Scene.ST_WIN:
                InitWin();
                break;
            case Scene.ST_READY:
                InitReady();
                break;
        }
        // Buttons created by the state setup exist only after the switch above. That is why
        // listeners are wired last.
        SetButtonListener();
    }

    /// <summary>
    /// Plain assignment replaces any onClick already on each listener, so every button under the UI
    /// root ends up routed through OnButtonClick. If the root is missing, nothing is wired.
    /// </summary>
    void SetButtonListener()
    {
        GameObject root = GameObject.Find("UI Root (3D)");
        if (!root) { return; }
        UIEventListener[] listeners = root.GetComponentsInChildren<UIEventListener>();
        foreach (var item in listeners)
        {
            UIEventListener.Get(item.gameObject).onClick = OnButtonClick;
        }
    }

    void ClickGuideButton(Course.CourseName courseName)
    {
    }
    /// <summary>
    /// Returns whether a tutorial course may begin. Anger needs Player.Anger exactly 100.
    /// ChangeWeapon, Shield and Skill wait for EnemyRunner.Runtime to pass 21, 50 and 95. Wing2Rank
    /// is false while PlaneDat is null. Courses not listed return false.
    /// </summary>
    bool CheckTeachStart(Course.CourseName courseName)
    {
        switch (courseName)
        {
            case Course.CourseName.Anger:
                return Player.Anger == 100;
			case Course.CourseName.ChangeWeapon:
				return EnemyRunner.Runtime > 21;
            case Course.CourseName.SlowMode:
                return Player.isSlow;
            case Course.CourseName.Shield:
                return EnemyRunner.Runtime > 50;
            case Course.CourseName.Skill:
                return EnemyRunner.Runtime > 95;
            case Course.CourseName.Win:
                return MainScript.me.IsRankEnd();
            case Course.CourseName.ChoosePlane:
                return indexs[UI_Stage].IsBusy();
            case Course.CourseName.ChooseWing:
                return indexs[UI_Stage].IsBusy() && !Camera.main.GetComponent<iTween>();
			case Course.CourseName.UpgradeFrame:
				return true;
            case Course.CourseName.Wing2Rank:
                if (Player.PlaneDat == null)
                {
                    return false;
                }
                else
                {
                    return Player.PlaneDat.Upgrade != 0;
                }
            case Course.CourseName.ChoosePlaneEnd:
            case Course.CourseName.ChooseWingEnd:
                return dragWindow != null && dragWindow.Index.focus == 1;
            
        }
        return false;
    }
    void TeachGUI(Course course) 
    {
        // Only three courses draw an overlay; any other course draws nothing.
        switch (course.courseName)
        {
            case Course.CourseName.ChoosePlane: 
                {
                    Texture t = course.textures["shouzhi"];
                    // The finger's x offset is (PpTime - 0.5) * 180, so it swings between -90 and
                    // +90. For example, time 1.2 gives PingPong 0.8 and an offset of 54. PpTime is
                    // updated after drawing, so each frame shows the previous frame's value.
                    Rect r = Element.GetRect(317, 321,0 + (shouzhi.PpTime - 0.5f) * 180, 0, planWidth, planHeight);
                    GUI.DrawTexture(r, t);
                    shouzhi.PpTime = Mathf.PingPong(shouzhi.time, 1);
                    // The time advances by a fixed 0.005 per call rather than by deltaTime, so the
                    // swing speed depends on how often this GUI code runs.
                    shouzhi.time += 0.005f;
                } break;
            case Course.CourseName.ChooseWing:
                {
                    Texture t = course.textures["kuang"];
                    Rect r = Element.GetRect(0, 902, planWidth, 166);
                    GUI.DrawTexture(r, t);

                } break;
			case Course.CourseName.UpgradeFrame:
                {
                    Texture t = course.textures["kuang"];
                    Rect r = Element.GetRect(0, 768, planWidth, 155);
                    GUI.DrawTexture(r, t);
                } break;
        }
    }

    /// <summary>
    /// Returns whether a running tutorial course is finished. ChoosePlane ends when the drag
    /// window's focus index reaches 1, and UpgradeFrame ends once the plane has any upgrade. Every
    /// other course returns false.
    /// </summary>
    bool CheckTeachEnd(Course.CourseName courseName)
    {
        switch (courseName)
        {
            case Course.CourseName.ChoosePlane:
                return dragWindow != null && dragWindow.Index.focus == 1;
            case Course.CourseName.UpgradeFrame:
                return Player.PlaneDat.Upgrade != 0;
            
        }
        return false;
    }
#endregion

#region InitState
    /// <summary>
    /// Dispatches setup for the utility overlay states that are drawn on top of the scene.
    /// </summary>
    public static void InitUtilState(byte state)
    {
        switch (state)
        {
            case Scene.ST_UTIL_OPENEYES:
                InitOpenEyes();
                break;
            case Scene.ST_UTIL_CLOSEEYES:
                InitCloseEyes();
                break;
            case Scene.ST_UTIL_CLOSE_ANIMATION:
                InitAnmtCloseEyes();
                break;
        }
    }
    void LoadGameText()
    {
        if (gameText != null) { return; }
        // The text asset is only needed while parsing. It is unloaded right after gameText.Load
        // has read it.
        TextAsset t = Resources.Load("Text/GameText") as TextAsset;
        gameText = new GameText();
        gameText.Load(t);
        Resources.UnloadAsset(t);
    }
    void LoadGUITexure()
    {
        GameObject guiTxRoot = GameObject.Find("GUI Textures");
        if (!guiTxRoot)
        {
            return;
        }
        for (int i = 0; i < guiTxRoot.transform.childCount; i++)
        {
            GUITexture gt = guiTxRoot.transform.GetChild(i).GetComponent<GUITexture>();
            this.guiTxs.Add(gt.name, gt);
        }
    }
    void LoadUIObjects()
    {
        GameObject uiObjRoot = GameObject.Find("UI Objects");
        if (!uiObjRoot)
        {
            return;
        }
        for (int i = 0; i < uiObjRoot.transform.childCount; i++)
        {
            GameObject go = uiObjRoot.transform.GetChild(i).gameObject;
            this.uiObjects.Add(go.name, go);
        }
    }
#endregion

#region GUI
    /// <summary>
    /// isGUI works as a two-step counter. Starting from 0, a call raises it to 1 and draws; the
    /// next call raises it to 2, resets it to 0 and returns. So only every other OnGUI call draws
    /// anything.
    /// </summary>
    void OnGUI()
    {
        //初始化
        if ((isGUI += 1) > 1)
        {
            isGUI = 0;
            return;
        }
        // From here on, all GUI rects are given in plan coordinates and scaled to the screen by
        // autoScale.
        GUI.matrix *= Matrix4x4.Scale(autoScale);
        // The state screens are drawn inside the shake group and move with shockOffset. The
        // eye-fade overlays come after ShockEnd, so they stay still.
        ShockBegin();

        // If no skin is assigned, the state drawing is skipped entirely, but the shake group and
        // the fade overlays still run.
        if (skin.Length > 0)
        {
            GUI.skin = skin[0];
            switch (Scene.state)
            {
                case Scene.ST_SP:
                    DrawSP();
                    break;
                case Scene.ST_CP:
                    DrawCP();
                    break;
                case Scene.ST_PLAY:
                    DrawPlay();
                    break;
                case Scene.ST_MIDMENU:
                    break;
                case Scene.ST_EVEMENTTIP:
                    DrawEvementtip();
                    break;
				case Scene.ST_ABOUT:
					break;
				case Scene.ST_PAYPOINT:
					DrawPaypoint();
					break;
                default:
                    GUI.skin = skin[0];
                    break;
            }
        }
        ShockEnd();
        switch (Scene.utilState)
        {
            case Scene.ST_UTIL_OPENEYES:
                DrawOpenEyes();
                break;
            case Scene.ST_UTIL_CLOSEEYES:
                DrawCloseEyes();
                break;
        }
	}

    /// <summary>
    /// Starts a screen shake. shockTime is the remaining duration, and shockRange is the largest
    /// offset in either direction.
    /// </summary>
    private void SetShock(float shockTime, float shockRange)
    {
        this.shockTime = shockTime;
        this.shockRange = shockRange;
    }
    void ShockBegin()
    {
        UpdateShock();
        shockRect.x = shockOffset.x;
        shockRect.y = shockOffset.y;
        GUI.BeginGroup(shockRect);
    }
    void ShockEnd()
    {
        GUI.EndGroup();
    }
    /// <summary>
    /// Each drawing call takes deltaTime off shockTime and picks a random offset in [-range, range]
    /// on each axis. For example, range 4 and Random.value 0.25 give -2. Once the time runs out,
    /// the offset snaps back to zero.
    /// </summary>
    void UpdateShock()
    {
        if (shockTime <= 0)
        {
            shockOffset = Vector2.zero;
            return;
        }
        shockTime -= Time.deltaTime;
            shockOffset.x = UnityEngine.Random.value * shockRange * 2 - shockRange;
            shockOffset.y = UnityEngine.Random.value * shockRange * 2 - shockRange;
    }
#endregion

#region Sp Cp
    void DrawSP()
    {
        // The splash timer is created lazily on the first draw as an Index over 1.5.
        if (indexs == null)
        {
            indexs = new Index[1];
            indexs[0] = new Index(0, 1.5f, true);
        }
        Index index = indexs[0];
        if (index == null)
        {
            return;
        }
        #region SDK渠道
        // On any platform other than 1, the splash is skipped. indexs is cleared so that DrawCP
        // creates its own timer.
        switch (platform)
        {
            case 1:
                break;
            default:
                Scene.SetNextState(Scene.ST_CP);
                indexs = null;
                return;
        }
        #endregion
        // When the timer finishes, ST_CP is requested, the timer is ended, and indexs is cleared
        // for the next screen.
        if (index.IsEnd())
        {
            Scene.SetNextState(Scene.ST_CP);
            index.End();
			indexs = null;
            return;
        }
        index.ToMax(Time.deltaTime);
    }
    /// <summary>
    /// Works like DrawSP but with a 0.5 timer. When the timer finishes, it requests ST_DAILY
    /// through SetNextStateAfterLoading and leaves indexs in place.
    /// </summary>
    void DrawCP()
    {
        if (indexs == null)
        {
            indexs = new Index[1];
            indexs[0] = new Index(0, 0.5f, true);
        }
		Index index = indexs[0];
        if (index == null)
        {
            return;
        }
        #region SDK渠道
        switch (platform)
        {
            default:
                break;
        }
        #endregion
        if (index.IsEnd())
        {
            Scene.SetNextStateAfterLoading(Scene.ST_DAILY);
            index.End();
            return;
        }
        index.ToMax(Time.deltaTime);
    }
#endregion

#region Paypoint
	//支付
	public static void ShowPaypoint(int msgId)
	{
		// The message id is stored on AndroidLinker because DrawPaypoint and the
		// SendMessage/SendFaild calls read it from there. The state is set directly rather than
		// through SetNextState.
		AndroidLinker.thisMsgId = msgId;
		Scene.SetState(Scene.ST_PAYPOINT);
	}
	static void InitPaypoint()
	{

	}
	/// <summary>
	/// Closes the payment screen. The last state is restored only if the payment state is still
	/// current. The speed goes back to normal unless the mid menu is showing. The tip textures
	/// cached under Prefabs/UI/Tip/ are then freed.
	/// </summary>
	public static void FreePaypoint()
	{
		if (Scene.IsState(Scene.ST_PAYPOINT))
		{
			Scene.state = Scene.LastState;
		}
		if (MainScript.speedLevel != MainScript.GS_NORMAL && Scene.state != Scene.ST_MIDMENU)
		{
			MainScript.SetGameSpeed(MainScript.GS_NORMAL);
		}
		resourceLoader.Free("Prefabs/UI/Tip/");
	}
	/// <summary>
	/// Draws the full-screen payment page with two invisible buttons in fixed places. Their
	/// textures are drawn only when the message id is 0, but both buttons respond to clicks for any
	/// id.
	/// </summary>
	void DrawPaypoint()
	{
		if (!Scene.IsState(Scene.ST_PAYPOINT))
		{
			return;
		}
        GUI.BeginGroup(Element.GetRect(0, 0, planWidth, planHeight));
        DrawPayScreen(AndroidLinker.thisMsgId);
        bool drawButtons = AndroidLinker.thisMsgId == 0;
        tempRect = Element.GetRect(49, 1144, 271, 98);
        // The left button reports failure, the right one confirms. Both close the payment screen
        // and give the UI_Stage slot a fresh 0.5 Index before notifying AndroidLinker.
        if (GUI.Button(tempRect, "", "None"))
        {
			FreePaypoint();
			indexs[UI_Stage] = new Index(0,0.5f);
			AndroidLinker.me.SendFaild(AndroidLinker.thisMsgId);
        }
        Texture2D t;
        if (drawButtons)
        {
		    // The left label is continueGame when MainScript.gameRank is 0, and leaveGame
		    // otherwise.
		    t = resourceLoader.Load<Texture2D>("Prefabs/UI/Tip/", MainScript.gameRank == 0 ? "continueGame" : "leaveGame");
            GUI.DrawTexture(tempRect, t);
        }
        tempRect = Element.GetRect(414, 1144, 271, 98);
        if (GUI.Button(tempRect, "", "None"))
        {
			FreePaypoint();
			indexs[UI_Stage] = new Index(0, 0.5f);
			AndroidLinker.me.SendMessage(AndroidLinker.thisMsgId);
        }
        if (drawButtons)
        {
		    t = resourceLoader.Load<Texture2D>("Prefabs/UI/Tip/", "payGame");
            GUI.DrawTexture(tempRect, t);
        }
		GUI.EndGroup();
    }
	void DrawPayScreen(int payId)
	{
		// The page texture is chosen by id, so "pay" plus 3 loads the texture named pay3.
		Texture2D t = resourceLoader.Load<Texture2D>("Prefabs/UI/Tip/", "pay" + payId);
		GUI.DrawTexture(Element.fullRect, t);
	}
	/// <summary>
	/// A dialog-style version of the payment prompt. It layers TipBG and the id's texture in one
	/// rect, places Confirm and Cancel 162 units below that rect's top, and sends either the
	/// message or a cancel.
	/// </summary>
	void DrawPayDialog(int payId)
	{
		Texture2D t = resourceLoader.Load<Texture2D>("Prefabs/UI/Tip/", "TipBG");
		tempRect = Element.GetRect(574, 267, 0, 0, planWidth, planHeight);
		GUI.DrawTexture(tempRect, t);
        t = resourceLoader.Load<Texture2D>("Prefabs/UI/Tip/", "pay" + payId);
        GUI.DrawTexture(tempRect, t);
        t = resourceLoader.Load<Texture2D>("Prefabs/UI/Tip/", "Confirm");
        Rect r = Element.GetRect(tempRect.x + 9, tempRect.y + 162, 200, 84);
        GUI.DrawTexture(r, t);
        if (GUI.Button(r, "", "None"))
		{
			FreePaypoint();
			AndroidLinker.me.SendMessage(AndroidLinker.thisMsgId);
		}
		
		t = resourceLoader.Load<Texture2D>("Prefabs/UI/Tip/", "Cancel");
		Rect xr = Element.GetRect(tempRect.x + 365, tempRect.y + 162, 200, 84);
		GUI.DrawTexture(xr, t);
		if (GUI.Button(xr, "", "None"))
		{
            FreePaypoint();
			AndroidLinker.me.SendCancel(AndroidLinker.thisMsgId);
        }
	}
#endregion

#region About
    void DrawHelp()
    {
        // The help background fills the screen. Its button returns to the menu with the button
        // sound.
        GUI.Box(Element.fullRect, "", "HelpInfo");
        tempRect = Element.GetRect(461, 1148, 239, 112);
        if (GUI.Button(tempRect, "", "Button"))
        {
            Sound.PlaySound(Sound.BUTTON);
            Scene.SetNextState(Scene.ST_MENU);
        }
        tempRect = Element.GetRect(211, 68, tempRect);
        GUI.Box(tempRect, "", "Back");
    }
    /// <summary>
    /// This About screen has a single back button, drawn in a raw Rect rather than one from
    /// Element.GetRect.
    /// </summary>
    void DrawAbout()
    {
        if (GUI.Button(new Rect(0, 1200, 187, 74), "", "Back"))
        {
            Sound.PlaySound("button");
            Scene.SetNextState(Scene.ST_MENU);
        }
    }

#endregion

#region Util
    static void InitLoad()
    {

    }
    /// <summary>
    /// Sets up two one-second Indexes for the closing animation and switches the Loading object's
    /// Loader to Show.
    /// </summary>
    static void InitAnmtCloseEyes()
    {
        eyesIndex = new Index(0f, 1f);//1s
        eyesIndex.SetLastDirection(true);
        eyesIndex2 = new Index(0f, 1f);
        eyesIndex2.SetLastDirection(true);
		me.uiObjects["Loading"].GetComponent<Loader>().SetState(Loader.LoaderState.Show);
    }
    void DrawAnmtCloseEyes()
    {
    }
    /// <summary>
    /// The 1x1 texture is what DrawColor stretches over the whole screen as the fade overlay.
    /// </summary>
    static void InitCloseEyes()
    {
        eyesIndex = new Index(0f, 1f);//1s
        eyesIndex.SetLastDirection(true);
        colorTexture = new Texture2D(1, 1);
    }
    void DrawCloseEyes()
    {
        // The overlay's alpha comes from the Index's LackTime. When the Index reaches its end, the
        // scene is loaded and the Index is ended.
        DrawColor(new Color(0, 0, 0, eyesIndex.LackTime()));
        if (eyesIndex.IsEnd())
        {
            Scene.LoadScene();
            eyesIndex.End();
        }
        eyesIndex.ToMax(Time.deltaTime);
    }
    /// <summary>
    /// Fills every pixel of the overlay texture. It is 1x1 when created by the Init methods here,
    /// so this is one SetPixel followed by an Apply upload.
    /// </summary>
    public void SetColor(Color color)
    {
        for (int i = 0; i < colorTexture.width; i++)
        {
            for (int j = 0; j < colorTexture.height; j++)
            {
                colorTexture.SetPixel(i, j, color);
            }
        }
        colorTexture.Apply();
    }
    public void DrawColor()
    {
        GUI.DrawTexture(Element.fullRect, colorTexture);
    }
    /// <summary>
    /// Recolours the overlay and draws it in one call. Apply runs on every call, so each fade frame
    /// uploads the texture again.
    /// </summary>
    public void DrawColor(Color color)
    {
        for (int i = 0; i < colorTexture.width; i++)
        {
            for (int j = 0; j < colorTexture.height; j++)
            {
                colorTexture.SetPixel(i, j, color);
            }
        }
        colorTexture.Apply();
        GUI.DrawTexture(Element.fullRect, colorTexture);
    }
    static void InitOpenEyes()
    {
        // The open-eyes fade starts the Index at its 2-second maximum and runs it down with ToMin
        // in DrawOpenEyes.
        eyesIndex = new Index(2f, 2f);//2s
        eyesIndex.SetLastDirection(false);
        colorTexture = new Texture2D(1, 1);
    }
    void DrawOpenEyes()
    {
        DrawColor(new Color(0, 0, 0, eyesIndex.LackTime()));
        // When the fade-in finishes, the utility state goes to 0, so OnGUI stops drawing any
        // overlay.
        if (eyesIndex.IsEnd())
        {
            Scene.SetUtilState(0);
            eyesIndex.End();
        }
        eyesIndex.ToMin(Time.deltaTime);
    }
#endregion
    
    /// <summary>
    /// Undoes the pause a tip may have caused. It does nothing when player is null. Control is
    /// returned everywhere except the 3-2-1 countdown.
    /// </summary>
    internal static void FreeTip()
    {
        if (player == null) { return; }
        // Speed is reset only from GS_PAUSE, and not in the mid menu or the countdown, where speed is
        // set elsewhere.
        if (MainScript.speedLevel == MainScript.GS_PAUSE && !Scene.IsState(Scene.ST_MIDMENU) && !Scene.IsState(Scene.ST_321GO))
        {
            MainScript.SetGameSpeed(MainScript.GS_NORMAL);
        }
        if (!Scene.IsState(Scene.ST_321GO))
        {
            Player.CanControl = true;
        }
    }

    /// <summary>
    /// 若系统自动调用 则是不可点击 !only 6x
    /// </summary>
    public static FixedTip InitTimedTip(FixedTip.TipType type, System.Action<GameObject> listener, float time)
    {
        // Timed tips are not pushed onto openTips, so the back key does not pick them as the top
        // tip.
        FixedTip tip = FixedTip.AddFixedTip(type, listener);
        UITweener uie = UI.UIEffect(tip.GO, PanelEffectType.NumFadeIn, true, true);
        // Both callbacks are added as one-shot, so each runs once. After the fade-in, a TweenTime
        // lasting time seconds starts and clickScreen is locked. When it ends, the tip is freed,
        // isTextTip is cleared, and a pending flash-sale gift is finished.
        EventDelegate.Add(uie.onFinished, () => {
            TweenTime tw = NGUITools.AddMissingComponent<TweenTime>(FixedTip.GetTip(type).GO);
            tw.duration = time; tw.PlayForward();
            UI.me.clickScreen = true;
            EventDelegate.Add(tw.onFinished, () => 
            {
                UI.FreeTip(type);
                UI.me.isTextTip = false;
                if (UI.me.unlockFlashSale)
                {
                    UI.me.unlockFlashSale = false;
                    UI.me.finishFlashGift();
                }
            },true);
        },true);
        return tip;
    }

    public void InitTextTip(float time, string text)
    {
        print(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> inittexttip 2 params");
        // Both of these overloads only ask the Android side to show the text. The input locks are
        // released unless a lottery or upgrade is in progress.
        Android.showTextTip(text);
        if (!UI.me.isLottery && !UI.me.isUpgrade)
        { UI.me.resetLock(); }
    }

    public static void InitTextTip(FixedTip.TipType type, float time, string text)
    {
        print(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> inittexttip 3 params");
        Android.showTextTip(text);
        if (!UI.me.isLottery && !UI.me.isUpgrade)
        { UI.me.resetLock(); }
    }

    public static void InitTextTip(float time, string text,int c)
    {
        // Forwards to the four-argument overload with the TextTip type. The last argument, -1,
        // does not change anything there.
        InitTextTip(FixedTip.TipType.TextTip, time, text,-1);
    }

    public static void InitTextTip(FixedTip.TipType type, float time, string text,int c)
    {
        me.isTextTip = true;
		// The displayed duration is always 1.5, whatever time is passed in.
		time = 1.5f;
		FixedTip tip = InitTimedTip(type, null, time); 
        tip[FixedTip.TextStyle.Info].text = text;
    }

    //创建 永久显示的 公告板，tiptype 如果以前没有已经存在 则使用原来 否则创建
    internal static FixedTip InitTip(FixedTip.TipType type,System.Action<GameObject> listener)
    {
        // Pushing the type onto openTips lets the back key close this tip first; every InitTip must be
        // matched by a FreeTip of the same type.
        me.openTips.Add(type);
        // The tip is looked up or created by type, isTip is set, and the panel fades in with
        // NumFadeIn.
        FixedTip tip = FixedTip.AddFixedTip(type, listener);
        me.isTip = true;
        UI.UIEffect(tip.GO, PanelEffectType.NumFadeIn, true, true);
        return tip;
    }

    //buyedlifepackage 进行重写 
    internal static FixedTip InitTipRelive(FixedTip.TipType type, System.Action<GameObject> listener)
    {
        // Same bookkeeping as InitTip, but the panel fades in with the BuyFadeIn effect.
        me.openTips.Add(type);
        FixedTip tip = FixedTip.AddFixedTip(type, listener);
        me.isTip = true;
        UI.UIEffect(tip.GO, PanelEffectType.BuyFadeIn, true, true);
        return tip;
    }

    /// <summary>
    /// !0
    /// </summary>
    private FixedTip CoverTip(FixedTip oldTip, FixedTip.TipType newTipType, System.Action<GameObject> listener, System.Action onDestroy)
    {
        // Swaps oldTip for a new tip. When the new tip is destroyed, the old tip is reopened with
        // its original listener first, and onDestroy runs after that, because handlers run in the
        // order they were added.
        FreeTip(oldTip);
        InitTip(newTipType, listener);
        FixedTip tip = FixedTip.GetTip(newTipType);
        tip.onDestroy += () => 
        {
            InitTip(oldTip.FixedTipType, oldTip.Listener);
        };
        tip.onDestroy += onDestroy;
        return tip;
    }

    //设置了参数 success， 子类不再destory tip， 这里移交到 success中 处理
    public static UITweener FreeTip(FixedTip.TipType type, System.Action success)
    {
        // Only the first entry of this type leaves openTips, so a type added twice needs two frees.
        if (me.openTips != null && me.openTips.Count > 0)
        { me.openTips.Remove(type); }
        // The tip is found by its type's name. If there is no such tip, null is returned and none
        // of the fade, destroy or lock release happens.
        FixedTip tip;
        if (Tip.GetTip<FixedTip>(type.ToString(), out tip))
        {
            return FreeTip(tip, success);
        } else return null;
    }

    //创建永久tip中的一种
    private static UITweener FreeTip(FixedTip.TipType type)
    {
        // Like the overload above, but it frees through FreeTip(Tip), which does not clear keyBack
        // or clickScreen.
        if (me.openTips != null && me.openTips.Count > 0)
        { me.openTips.Remove(type); }
        FixedTip tip;
        if (Tip.GetTip<FixedTip>(type.ToString(), out tip))
        {
            return FreeTip(tip);
        }
        else return null;
    }

    //buyedlifepackage 进行重写 
    private static UITweener FreeTipRelive(FixedTip.TipType type)
    {
        // Removes the type from openTips and frees the tip with the relive fade-out.
        if (me.openTips != null && me.openTips.Count > 0)
        { me.openTips.Remove(type); }
        FixedTip tip;
        if (Tip.GetTip<FixedTip>(type.ToString(), out tip))
        {
            return FreeTipRelive(tip);
        }
        else return null;
    }
    //delegate参数 子类销毁时将该tip getnew出失效clone 在此设置有效begetNew为 true 销毁clone
    static UITweener FreeTip(Tip tip, System.Action success)
    {
        // Once the fade-out finishes, success is attached to the tip's onDestroy and the tip is
        // destroyed, so success runs as part of that destruction. The second handler clears
        // keyBack and clickScreen; no other FreeTip overload here releases those locks.
        UITweener rut = UIEffect(tip.GO, UI.PanelEffectType.NumFadeOut, false, true);
        EventDelegate.Add(rut.onFinished, () =>
        {
            UI.me.isTip = false;
            tip.onDestroy += success;
            tip.Destory(); 
        });
		EventDelegate.Add(rut.onFinished,()=>
			{
                UI.me.keyBack = false;
                UI.me.clickScreen = false;
			});
        // FreeTip() restores speed and control straight away, before the fade-out has finished.
        FreeTip();
        return rut;
    }

    /// <summary>
    /// Fades the tip out and destroys it when the tween finishes, then clears isTip. Speed and
    /// control are restored immediately through FreeTip().
    /// </summary>
    static UITweener FreeTip(Tip tip)
    {
        UITweener rut = UIEffect(tip.GO, UI.PanelEffectType.NumFadeOut, false, true);
        EventDelegate.Add(rut.onFinished, () => 
        {
            tip.Destory(); 
            UI.me.isTip = false;
        });
        FreeTip();
        return rut;
    }

    //buyedlifepackage 进行重写 
    static UITweener FreeTipRelive(Tip tip)
    {
        // Unlike the other overloads, this one destroys the tip and clears isTip right away,
        // without waiting for the BuyFadeOut tween it returns.
        UITweener rut = UIEffect(tip.GO, UI.PanelEffectType.BuyFadeOut, false, true);
        tip.Destory();
        UI.me.isTip = false;
        FreeTip();
        return rut;
    }


}
