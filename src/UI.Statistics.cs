/*
 * Runs the end-of-round statistics screen for the UI partial class. InitStatistics pauses sound,
 * shows the Statistics panel and its background, and updates rank progress, flash gift and
 * tutorial flags. It then works out a score and coin reward, adds the coins and saves.
 * TweenStatisticsNumber counts the info label up over 1.5 seconds, and a TweenTime on the panel
 * opens the Record panel afterwards when a finished rank set a new record. TouchStatistics checks
 * each button through isWizardTouch, which blocks everything but the highlighted button while a
 * tutorial toggle set by initWizard is on, then leaves through the integer TouchStatistics or
 * StatisticsToOther. The moneyShow flag links the Record and Gift panels back to this screen so
 * their coins are not added twice.
 */
using System;
using UnityEngine;
using Action = System.Action;

/// <summary>
/// UI控制脚本
/// </summary>
public partial class UI : GameContraler
{
    /// <summary>
    /// Handles the Record panel. Upload calls resetLock and submits MainScript.AllScore. Cancel
    /// swaps Record back to Statistics, returns to ST_STATISTICS with the game paused and clears
    /// clickScreen and keyBack. Any other button name only plays the click sound.
    /// </summary>
    void TouchRecord(GameObject button)
    {
        Sound.PlaySound(Sound.BUTTON);
        switch(button.name)
        {
            case "Upload":
                resetLock();
                Android.CheckRank(MainScript.AllScore);
                break;
            case "Cancel":
                GameObject uii = LoadUI("Record");
                UIEffect(uii, PanelEffectType.OutStage4, false);
                GameObject ui_ = LoadUI("Statistics");
                UIEffect(ui_, PanelEffectType.InStage4, true);
                Scene.SetNextState(Scene.ST_STATISTICS);
                MainScript.SetGameSpeed(MainScript.GS_PAUSE);
                clickScreen = false;
                keyBack = false;
                break;
        }
    }

    /// <summary>
    /// Closes the Rankup panel, shows the rank board and returns to a paused Statistics screen. The
    /// button name is not checked, so every button here does the same thing, and unlike Cancel on
    /// Record it leaves clickScreen and keyBack as they were.
    /// </summary>
    void TouchRankup(GameObject button)
    {
        GameObject ui = LoadUI("Rankup");
        UIEffect(ui, PanelEffectType.OutStage4, false);
        Android.ShowRank();
        GameObject ui_ = LoadUI("Statistics");
        UIEffect(ui_, PanelEffectType.InStage4, true);
        Scene.SetNextState(Scene.ST_STATISTICS);
        MainScript.SetGameSpeed(MainScript.GS_PAUSE);
    }
    
    /// <summary>
    /// The base score counts only when the rank is finished. The sum is scaled by three percentages
    /// (rank ratio, plane score, wing score) and truncated, then scaled by (60 + ComboMax)/100.
    /// Example: base 1000, source 2000, percentages 100, 100 and 150 give 3000 * 1.5 = 4500.
    /// ComboMax 40 keeps it at 4500, while ComboMax 0 gives about 2700.
    /// </summary>
    int GetStatisticsScore(int source)
    {
        Rank rank = MainScript.ThisRank;
        int base_ = MainScript.ThisRank.IsFinished ? rank.BaseScore : 0;
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>*********************************  " + (base_ + source) + "  " + rank.ScoreRatio / 100f * Player.PlaneDat.Score / 100f * Player.WingDat.Score/100f);
        int sb = (int)((base_ + source) * (rank.ScoreRatio / 100f * Player.PlaneDat.Score / 100f * Player.WingDat.Score/100f));
        float tmp = (60 + MainScript.ComboMax) / 100f;
        float result = tmp * sb;
        Debug.Log("*******************************&&&&&&&&&&&&&&&&&&&&&  base:" + base_ + "  tmp:" + tmp + "  sb:" + sb + " float result:" + result + "tmp*sb int result:" + (int)(tmp * sb));
        return (int)result;
    }

    /// <summary>
    /// Shows only the first of the three statistics wizard objects. showFail, showWing and
    /// disableWizard use the same pattern, leaving at most one of the three active.
    /// </summary>
    private void showSuccess()
    {
        GameObject obj1 = GameObject.Find(OBJ_STATISTICS_WIZARD1);

        obj1.SetActiveRecursively(true);
        GameObject obj2 = GameObject.Find(OBJ_STATISTICS_WIZARD2);

        obj2.SetActiveRecursively(false);
        GameObject obj3 = GameObject.Find(OBJ_STATISTICS_WIZARD3);

        obj3.SetActiveRecursively(false);
    }

    /// <summary>
    /// Shows only the second wizard object. initWizard uses it when the rank 0 plane tutorial ends
    /// with the rank unfinished.
    /// </summary>
    private void showFail()
    {
        GameObject obj1 = GameObject.Find(OBJ_STATISTICS_WIZARD1);

        obj1.SetActiveRecursively(false);
        GameObject obj2 = GameObject.Find(OBJ_STATISTICS_WIZARD2);

        obj2.SetActiveRecursively(true);
        GameObject obj3 = GameObject.Find(OBJ_STATISTICS_WIZARD3);

        obj3.SetActiveRecursively(false);
    }

    /// <summary>
    /// Shows only the third wizard object, used by the rank 4 wing tutorial.
    /// </summary>
    private void showWing()
    {
        GameObject obj1 = GameObject.Find(OBJ_STATISTICS_WIZARD1);

        obj1.SetActiveRecursively(false);
        obj1 = GameObject.Find(OBJ_STATISTICS_WIZARD2);

        obj1.SetActiveRecursively(false);
        obj1 = GameObject.Find(OBJ_STATISTICS_WIZARD3);

        obj1.SetActiveRecursively(true);
    }
    /// <summary>
    /// Hides all three wizard objects. This is where initWizard ends when no tutorial applies.
    /// </summary>
    private void disableWizard()
    {
        GameObject obj1 = GameObject.Find(OBJ_STATISTICS_WIZARD1);

        obj1.SetActiveRecursively(false);
        obj1 = GameObject.Find(OBJ_STATISTICS_WIZARD2);

        obj1.SetActiveRecursively(false);
        obj1 = GameObject.Find(OBJ_STATISTICS_WIZARD3);

        obj1.SetActiveRecursively(false);
    }

    private void hideWizardInRank()
    {
        GameObject obj1 = GameObject.Find(OBJ_RANK_WIZARD);

        obj1.SetActiveRecursively(false);
    }

    private void hideWizardInWing()
    {
        GameObject obj1 = GameObject.Find(OBJ_WING_WIZARD);

        obj1.SetActiveRecursively(false);
    }

    private void hideWizardInPlane()
    {
        GameObject obj1 = GameObject.Find(OBJ_PLANE_WIZARD);

        obj1.SetActiveRecursively(false);
    }

    /// <summary>
    /// Returns true only when no wing from index 1 to WINGMAX-1 is unlocked. Index 0 is not
    /// checked.
    /// </summary>
    public bool NeedsWingWizard()
    {
        for (int i = 1; i < MainScript.WINGMAX; i++)
        {
            if (Data.WingDatas[i].Unlock)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns false as soon as any plane from index 1 to PLANEMAX-1 is unlocked, or when the
    /// current plane has any upgrade. Only a player with neither still needs the plane tutorial.
    /// </summary>
    public bool NeedsPlaneWizard()
    {
        bool result = false;
        for (int i = 1; i < MainScript.PLANEMAX; i++)
        {
            if (MainScript.IsUnlockPlane(i))
            {
                result = true;
                break;
            }
        }
        if (result) return false;
        if (Player.PlaneDat.Upgrade > 0) return false;
        return true;
    }

    /// <summary>
    /// Rank 0 drives the plane tutorial and rank 4 drives the wing tutorial, each gated by its
    /// saved done flag. If the tutorial is no longer needed, the flag is set, the toggle is
    /// cleared, everything is saved and the code falls through to disableWizard. If it is needed,
    /// the toggle is turned on, the wizard is shown, the state is saved and the method returns
    /// early so the wizard stays visible. On any other rank, or once the flag is set, all wizards
    /// are hidden.
    /// </summary>
    private void initWizard(Rank rank)
    {
        if (MainScript.gameRank == 0)
        {
            if (!MainScript.playerWizardPlane)
            {
                if (!NeedsPlaneWizard())
                {
                    MainScript.playerWizardPlane = true;
                    MainScript.playerWizardPlaneToggle = false;
                    Record.Save();
                }
                else
                {
                    MainScript.playerWizardPlaneToggle = true;
                    // A finished rank shows the first wizard object and an unfinished one shows
                    // the second.
                    if (rank.IsFinished)
                        showSuccess();
                    else
                        showFail();
                    Record.Save();
                    return;
                }
            }
        }

        if (MainScript.gameRank == 4)
        {
            if (!MainScript.playerWizardWing)
            {
                if (!NeedsWingWizard())
                {
                    MainScript.playerWizardWing = true;
                    MainScript.playerWizardWingToggle = false;
                    Record.Save();
                }
                else
                {
                    MainScript.playerWizardWingToggle = true;
                    showWing();
                    Record.Save();
                    return;
                }
            }
        }
        disableWizard();
    }

    private void InitStatistics()
    {
        ScreenLock = true;
        Rank rank = MainScript.ThisRank;
        GameObject ui = LoadUI("Statistics");

        Player.Instance.angerClock = float.NaN;

        MainScript.ActionR = 0;
        isBoom = false;
        isAngerOn = false;
        GameObject background = LoadUI("Statistics", "UI Root (3D)/Global/Back Ground", "NGUI/Back Ground/");
        UIEffect(background, PanelEffectType.BackgroundFadeIn, true);
        UIEffect(ui, PanelEffectType.InStage4, true);
        Sound.Pause();

        // The teaching rank only starts the unlock tutorial drawn by DrawStatisticsUnlocks. Rank
        // passing and gifts are skipped, but score and coins are still added below.
        if (MainScript.gameRank == Rank.TEACH_RANK)
        {
            InitStatisticsUnlocks();

        }
        else if (MainScript.ThisRank.IsFinished)
        {

            // The IsPlayed guard makes PassRank and the free lottery increment happen only the
            // first time a rank is finished.
            if (!MainScript.ThisRank.IsPlayed)
            {
                MainScript.ThisRank.IsPlayed = true;

                MainScript.PassRank();
                MainScript.FreeLottery++;
            }
            if (!IsFlashsaleDate())
            {
                // On rank 5 or 14, the flash gift is armed only when isFlashGift is 0 or 5. Rank
                // 14 can therefore replace a stored 5, but rank 5 cannot replace a stored 14.
                if (MainScript.gameRank == 5 || MainScript.gameRank == 14)
                {
                    if (MainScript.isFlashGift == 0 || MainScript.isFlashGift == 5)
                    {
                        MainScript.isFlashGift = MainScript.gameRank;
                        MainScript.enableFlashGift = true;
                        Record.Save();
                    }
                }
            }
            if (MainScript.gameRank == 1)
            {
                ChallengeEngine.Unlock = true;//挑战模式的解锁
            }

            if (AndroidLinker.CanSendMessage(0))
            {
                FreeStatistics();
            }
        }
        else if (!moneyShow)
        {
            // A failed rank gets the alternate title and a half-grey background. This is skipped
            // when returning from Record or Gift.
            SetUISprite(OBJ_STATISTICS_TITLE, "1");
            background.GetComponent<UITexture>().color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
        // The big gift wizard is armed once, on rank 3, while its value is still negative.
        if (MainScript.gameRank == 3 && HasGift() && MainScript.bigGiftWizard < 0)
        {
            MainScript.bigGiftWizard = 1;
            Record.SaveGiftWizard();
        }
        initWizard(rank);
        Sound.PlaySound(Sound.SWISHIN);

        // unlockRank never goes down. Example: on gameRank 3 it becomes at least 5, clamped to the
        // range 1 to RANKMAX.
        MainScript.unlockRank = Math.Max(MainScript.unlockRank, Mathf.Clamp(MainScript.gameRank + 2, 1, Rank.RANKMAX));
        int score = GetStatisticsScore(rank.Score);
        int gold = GetGoldFromScore(score);
        Debug.Log("(MainScript.Score:" + MainScript.Score + "  >>>>>>>>>>>>>>>>>>>>>>>>><<<<<<<<<<<<<<<<<<<<<<<<<  rank.Score:" + rank.Score);
        // moneyShow is set when the new-record panel or the gift opens, and it is cleared again on
        // any other statistics button. While it is set, re-entering this screen after the Record
        // panel or the gift does not add the same coins twice.
        if (!moneyShow)
        {
            MainScript.money = MainScript.money + gold;
        }
        Debug.Log("#############################################  money:" + MainScript.money + "  gold in game:" + gold);
        Record.Save();

        UITweener numberTweener = TweenStatisticsNumber(rank, score, gold);

        // The TweenTime component is added to the panel only in the else branch below. On a later
        // entry it is already there, so only the lock is released: MainScript.Score is not set and
        // there is no record check.
        TweenTime tweener = ui.GetComponent<TweenTime>();
        if (tweener)
        {
            ScreenLock = false;
        }
        else
        {
            MainScript.Score = score;
            // RecordScore() is evaluated before IsFinished, so it runs whether or not the rank is
            // finished.
            bool isNewRecord = MainScript.ThisRank.RecordScore() && MainScript.ThisRank.IsFinished;
            tweener = ui.AddComponent<TweenTime>();
            // The extra second lets the counting numbers finish before the Record panel replaces
            // this one.
            tweener.duration = numberTweener.duration + 1;
            EventDelegate.Add(tweener.onFinished, () =>
            {
                ScreenLock = false;
                if (isNewRecord)
                {
                    UIEffect(ui, PanelEffectType.OutStage4, false);
                    GameObject newrecord = LoadUI("Record");
                    UIEffect(newrecord, PanelEffectType.InStage4, true);
                    Scene.SetNextState(Scene.ST_RECORD);
                    // Coming back from Record to Statistics then skips adding the coins again.
                    moneyShow = true;
                }
            }, true);
        }
        // Saves again because MainScript.Score may have changed after the earlier save.
        Record.Save();
    }

    /// <summary>
    /// Splits the label text at '?' and has FillString rebuild it from six values. The sound plays
    /// only when the TweenTime is first added to the label. The returned tweener's duration sets
    /// the timing used by InitStatistics.
    /// </summary>
    UITweener TweenStatisticsNumber(Rank rank, int score_, int gold_)
    {
        GameObject go = GameObject.Find(OBJ_STATISTICS_INFO);
        UILabel label = go.GetComponent<UILabel>();
        string[] sourceText = label.text.Split(new char[] { '?' });

        TweenTime tweener = label.GetComponent<TweenTime>();
        if (!tweener)
        {
            Sound.PlaySound(Sound.STATISTICS);
            tweener = label.gameObject.AddComponent<TweenTime>();
        }
        tweener.duration = 1.5f;
        Debug.Log("***************************score:" + score_ + "  gold_:" + gold_);
        // The handler replaces the one an earlier call set on the same label.
        tweener.onUpdate = (factor, isFinished) =>
        {
            if (isFinished)
            {
                label.text = GameText.FillString(sourceText, rank.KillCount, MainScript.ComboMax, score_, rank.ScoreMax, MainScript.AllScore, gold_);
            }
            else
            {
                // The progress is rounded to a whole percent, and each value is scaled with
                // integer math. Example: factor 0.5 with KillCount 37 shows 37 * 50 / 100 = 18.
                int p = Convert.ToInt32(factor * 100);
                label.text = GameText.FillString(sourceText, rank.KillCount * p / 100, MainScript.ComboMax * p / 100
                    , rank.Score * p / 100, rank.ScoreMax * p / 100, MainScript.AllScore * p / 100, gold_ * p / 100);
            }
        };
        return tweener;
    }

    /// <summary>
    /// One coin per 12 points, with the remainder dropped. Example: 4500 gives 375 and 4511 also
    /// gives 375.
    /// </summary>
    int GetGoldFromScore(int score)
    {
        return score / 12;
    }


    /// <summary>
    /// Only restores Time.timeScale to 1. Every path that leaves this screen calls it.
    /// </summary>
    internal void FreeStatistics()
    {
        Time.timeScale = 1;
    }

    /// <summary>
    /// Each label child rotates from 90 degrees on x to flat and fades in over 0.5 s. Each starts
    /// 0.25 s after the one before it, so child 2 begins at 0.5 s.
    /// </summary>
    void StatisticsLabelsEffect()
    {
        Transform label = GameObject.Find(OBJ_STATISTICS_LABELS).transform;
        {
            for (int i = 0; i < label.childCount; i++)
            {
                Transform child = label.GetChild(i);
                TweenRotation rotation = Tools.AddComponent<TweenRotation>(child);
                rotation.from = Vector3.right * 90;
                rotation.to = Vector3.zero;
                rotation.duration = 0.5f;
                rotation.delay = 0.25f * i;

                TweenAlpha alpha = Tools.AddComponent<TweenAlpha>(child);
                alpha.from = 0;
                alpha.to = 1;
                alpha.duration = 0.5f;
                alpha.delay = 0.25f * i;
            }
        }
    }

    /// <summary>
    /// Resets the current plane's upgrade to 0 and writes it to PlayerPrefs under a key built from
    /// the plane type.
    /// </summary>
    void LvDecrease()
    {
        Player.PlaneDat.Upgrade = 0;
        PlayerPrefs.SetInt("Plane|" + Player.planeType + "|Upgrade", Player.PlaneDat.Upgrade);
    }

    /// <summary>
    /// While a tutorial toggle is on, only the highlighted button is accepted: Plane on rank 0,
    /// Rank on rank 4. Other buttons just re-apply the screen lock.
    /// </summary>
    private bool isWizardTouch(string bt)
    {
        //新手指导的才有这个
        bool temp = false;

        // Only ranks 0 and 4 block buttons, and only while their toggle is on. Everywhere else
        // every button is accepted.
        if (MainScript.gameRank == 0)
        {
            if (MainScript.playerWizardPlaneToggle)
            {
                if (bt == "Plane")
                {
                    temp = true;
                }
                else
                {
                    resetLock();//被锁住了，只能点击某层，还要确保能持续下去
                }
            }
            else
            {
                temp = true;
            }
        }
        else if (MainScript.gameRank == 4)
        {
            if (MainScript.playerWizardWingToggle)
            {
                if (bt == "Rank")
                {
                    temp = true;
                }
                else
                {
                    resetLock();
                }
            }
            else
            {
                temp = true;
            }
        }
        else
        {
            temp = true;
        }
        return temp;
    }

    void TouchStatistics(GameObject button)
    {
        if (isWizardTouch(button.name))
        {
            // Any accepted button clears moneyShow, so the next InitStatistics adds coins again.
            // Super Gift sets it back.
            moneyShow = false;
            switch (button.name)
            {
                case "Rank":
                    // If plane type 2 is selected but not unlocked, the previous plane type is
                    // restored before leaving. Rank, Plane and Restart all do this.
                    if (!MainScript.IsUnlockPlane(2) && Player.planeType == 2)
                    {
                        Player.planeType = prePlaneType;
                    }
                    Debug.Log("#############################################  to rank money:" + MainScript.money);
                    StatisticsToOther(Scene.ST_RANK);
                    break;
                case "Plane":
                    if (!MainScript.IsUnlockPlane(2) && Player.planeType == 2)
                    {
                        Player.planeType = prePlaneType;
                    }
                    isStartPlane = true;
                    StatisticsToOther(Scene.ST_CHOOSEPLANE);
                    break;
                case "Restart":
                    if (!MainScript.IsUnlockPlane(2) && Player.planeType == 2)
                    {
                        Player.planeType = prePlaneType;
                    }
                    resetValueR();
                    // Restart is focus 2, which replays the same rank.
                    TouchStatistics(2);
                    break;
                case "Super Gift":
                    isTip = true;
                    // Set so that returning from the Gift panel does not add this round's coins a
                    // second time.
                    moneyShow = true;
                    GameObject ui = LoadUI("Gift");
                    UIEffect(ui, PanelEffectType.FadeIn, true);
                    UIEffect(GameObject.Find(OBJ_MASK), PanelEffectType.FadeIn, true);
                    Scene.SetNextState(Scene.ST_GIFT);
                    break;
                case "Button Forward":
                    int focus;
                    // A finished rank goes to the menu in challenge mode or on the last story
                    // rank. Otherwise it goes to plane selection until the UpgradeFrame course is
                    // done, then to rank selection. An unfinished rank is retried.
                    if (MainScript.ThisRank.IsFinished)
                    {
                        if (Game.IsChallengeMode || MainScript.gameRank >= Rank.STORY_RANKMAX - 1)
                            focus = 5;
                        else if (!Course.IsCoursed(Course.CourseName.UpgradeFrame))
                            focus = 4;
                        else
                            focus = 3;
                    }
                    else
                    {
                        focus = 2;
                    }
                    TouchStatistics(focus);
                    break;
            }
        }
    }

    #region 统计界面新手指导
    /// <summary>
    /// Starts the unlock tutorial state that DrawStatisticsUnlocks reads. Its constructor arguments
    /// are passed through unchanged.
    /// </summary>
    void InitStatisticsUnlocks()
    {
        indexs[Play_Unlock] = new Index(0, 0, 3, 0, 0.5f);
    }

    void FreeStatisticsUnlocks()
    {
        resourceLoader.Free("Prefabs/Teach/");
    }

    /// <summary>
    /// Draws the success banner and one of four tutorial images chosen by index.focus, both placed
    /// from LackTime. Once the tutorial state is cleared, it returns at once.
    /// </summary>
    void DrawStatisticsUnlocks()
    {
        Index index = indexs[Play_Unlock];

        if (index == null) return;
        tempRect = Element.GetScaleRect(index.LackTime() * 2, 45 + 0, 550, 527, 120);
        Texture texture = resourceLoader.Load<Texture>("Prefabs/Teach/", "unlockSuccess");
        GUI.DrawTexture(tempRect, texture);

        string[] tutorialImgs = new string[] {"plane0", "wing0",
            "planeSystem", "wingSystem"};
        tempRect = Element.GetScaleRect(index.LackTime() * 2, 418, 590, 126, 42);
        texture = resourceLoader.Load<Texture>("Prefabs/Teach/", tutorialImgs[index.focus]);
        GUI.DrawTexture(tempRect, texture);

        if (index.IsBusy() && !index.IsLast)
        {
            index.SetLastDirection(false);
            index.Wait(2);
        }
        else if (index.IsEnd())
        {
            index.End();
            // Moves to the next image when a step ends. Once focus reaches 4, the tutorial state
            // is cleared and the screen returns to ST_STATISTICS.
            if (++index.focus >= tutorialImgs.Length)
            {
                indexs[Play_Unlock] = null;
                Scene.SetNextState(Scene.ST_STATISTICS);
            }
            else index.SetDirection(true);
        }
        index.ToChange(Time.deltaTime);
    }
    #endregion

    /// <summary>
    /// -1 and 0 do nothing, and so does any value not listed. 1 moves to the next story rank and 2
    /// replays the current one; both restart play. 3, 4 and 5 leave for rank selection, plane
    /// selection and the menu.
    /// </summary>
    void TouchStatistics(int focus)
    {
        switch (focus)
        {
            case -1:
            case 0: break;
            case 1:
                // On the last story rank, STORY_RANKMAX - 1, the clamp keeps the rank unchanged,
                // so the same rank is replayed.
                MainScript.gameRank = Mathf.Clamp(MainScript.gameRank + 1, 0, Rank.STORY_RANKMAX - 1);
                Scene.SetNextStateWithCloseEyes(Scene.ST_PLAY);
                MainScript.me.Restart();
                FreeStatistics();
                break;
            case 2:
                Scene.SetNextStateWithCloseEyes(Scene.ST_PLAY);
                MainScript.me.Restart();
                FreeStatistics();
                // Resumes the sound paused by InitStatistics. Case 1 does not call this.
                Sound.Continue();
                break;

            case 3:
                StatisticsToOther(Scene.ST_RANK);
                break;
            case 4:
                StatisticsToOther(Scene.ST_CHOOSEPLANE);
                break;
            case 5:
                StatisticsToOther(Scene.ST_MENU);
                break;
        }
    }

    /// <summary>
    /// Frees the main script, schedules the new state after loading and restores the time scale.
    /// </summary>
    public void StatisticsToOther(byte otherState)
    {
        MainScript.me.Free(true);

        Scene.SetNextStateAfterLoading(otherState);
        FreeStatistics();
    }

    /// <summary>
    /// Activates the flash object and grows the strip's height from 10 to 100 over 0.7 s with a
    /// camera shake. It then hides the strip and fades the white layer out over 3 s after a 0.5 s
    /// delay, with a longer shake, and calls action at the end.
    /// </summary>
    public static void SetBossFlash(Action action)
    {
        GameObject.Find(OBJ_SF).SetActiveRecursively(true);
        GameObject white = GameObject.Find(OBJ_SF_WHITE);
        GameObject wl = GameObject.Find(OBJ_SF_WL);

        TweenHeight wlTween = NGUITools.AddMissingComponent<TweenHeight>(wl);

        wlTween.from = 10;
        wlTween.to = 100;
        wlTween.duration = 0.7f;

        SecurityCamera.currentScript.Shock(0.7f, .1f, 1);

        EventDelegate.Add(wlTween.onFinished, () =>
        {
            wl.GetComponent<UITexture>().color = Color.clear;

            TweenColor whiteTween = NGUITools.AddMissingComponent<TweenColor>(white);

            whiteTween.from = Color.white;
            // White minus black is (1, 1, 1, 0), so the tween fades from opaque white to fully
            // transparent white.
            whiteTween.to = Color.white - Color.black;
            whiteTween.duration = 3;
            whiteTween.delay = 0.5f;

            SecurityCamera.currentScript.Shock(3f, .1f, 1);

            EventDelegate.Add(whiteTween.onFinished, () =>
            {
                action();
            });
        });
    }

    public override void OnTouchBegan(GameTouch touch, int touchIndex, float x, float y)
    {

    }

    public override void OnTouchMoved(GameTouch touch, int touchIndex, float x, float y)
    {
    }

    public override void OnTouchEnded(GameTouch touch, int touchIndex, float x, float y)
    {
        // A swish sound plays when a touch ends and the drag window reports a release.
        if (dragWindow != null && dragWindow.Released())
        {
            Sound.PlaySound(Sound.SWISHOUT);
        }
    }

    public static void AddNumber(int num, int imgWidth, int imgHeight, GameObject go, UIAtlas atlas, string name)
    {
        // Turns num into its decimal text, one sprite per character. Sprites are named name +
        // character + "l". Existing children are reused in order, and new sprites are added only
        // for positions beyond them.
        string text = num + string.Empty;
        int length = text.Length;

        int childs = go.transform.childCount;
        for (int i = 0; i < length; ++i)
        {
            UISprite digitSprite = null;
            string digit = text.Substring(i, 1);
            if (i >= childs)
            {
                digitSprite = NGUITools.AddSprite(go, atlas,
                    name + digit + "l");
                digitSprite.width = imgWidth;
                digitSprite.height = imgHeight;
            }
            else
            {
                digitSprite = go.transform.GetChild(i).GetComponent<UISprite>();
                digitSprite.spriteName = name + digit + "l";
            }
            // Centres the digits around 0. Example: 3 digits at width 20 sit at -20, 0 and 20.
            // Extra old children beyond the length are left as they were.
            digitSprite.transform.localPosition = ((i * imgWidth) - ((length - 1) * imgWidth / 2)) * Vector3.right;
        }
    }

    /// <summary>
    /// Forwards to the four-argument overload, passing true as its last argument.
    /// </summary>
    public static UITweener UIEffect(GameObject panel, PanelEffectType panelEffectType, bool enabled)
    {
        return UIEffect(panel, panelEffectType, enabled, true);
    }
}
