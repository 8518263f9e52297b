/*
 * Runs the in-game screens: the boss warning and name banners, the boss, player and enemy health
 * bars, the test-drive offer and its purchase, the pause menu, the 3-2-1 countdown, the win and
 * treasure screens, the gift effect and the score upload results. The Draw methods are
 * immediate-mode GUI code called every frame. Most of them read an Index from indexs, draw from
 * its progress and then advance it with ToChange(Time.deltaTime). The other screens are NGUI
 * panels whose tween onFinished callbacks chain the next step, usually a Scene state change. The
 * countdown shares tempGo, tempSprite and tempInt, and the test drive keeps the previous plane in
 * prePlaneType so it can be restored later.
 */
using System;
using UnityEngine;
public partial class UI : GameContraler
{
    /// <summary>
    /// Runs each frame while isWarning is set. The warning texture blinks while the Play_BossWaring
    /// index has time left and is not busy, and is hidden otherwise. When the index reports its
    /// end, the challenge phase info is initialised and End() is called on the index.
    /// </summary>
    private void DrawWarning()
    {
        if (!isWarning)
            return;
        Index index = indexs[Play_BossWaring];
        float waringTime = index.LackTime();
        if (waringTime > 0 && !index.IsBusy())
        {
            guiTxs["Waring"].gameObject.active = true;
            // PingPong ramps the alpha 0 to 0.5 and back each second; at Time.time 0.7 the alpha
            // is 0.3.
            float alpha = Mathf.PingPong(Time.time, 0.5f);
            guiTxs["Waring"].guiTexture.color = Element.Alpha(alpha, guiTxs["Waring"].guiTexture.color);
        }
        else
        {
            guiTxs["Waring"].gameObject.active = false;
        }
        if (index.IsEnd())
        {
            me.InitChallengePhaseInfo();
            index.End();
        }
        index.ToChange(Time.deltaTime);
    }
    /// <summary>
    /// Picks the boss banner by counting how many of the ranks before the current gameRank are Boss
    /// or Elite. If ranks 0 and 2 of the first three are boss ranks, num is 2 and the third name's
    /// texture is loaded. num must stay below the 14 names or the lookup throws.
    /// </summary>
    private void InitBossName()
    {
        string[] bossName = new string[]
        {
            "末日雷神","炼狱神鹰","光翼神龙",
            "熔核新星","宇宙魔眼","星河战舰",
            "虚空审判","银河宝船","灭世魔神",
            "黄金巨炮","赤焰飞翼","银河泰坦",
            "恶魔领主","灭世裁决"
        };
        int num = 0;
        for (int i = 0; i < MainScript.gameRank; i++)
        {
            if (Data.Ranks[i].RankType == Rank.RankTypeEnum.Boss || Data.Ranks[i].RankType == Rank.RankTypeEnum.Elite)
                num++;
        }
        GameObject.Find(OBJ_BOSSNAME).SetActiveRecursively(true);
        GameObject bosslabel = GameObject.Find(OBJ_BOSSNAME_LABEL);
        // The texture path is the folder plus the chosen name, so each name needs a matching
        // texture resource.
        bosslabel.GetComponent<UITexture>().mainTexture = Resources.Load("Prefabs/UI/Waring/" + bossName[num]) as Texture;
        bosslabel.GetComponent<TweenPosition>().ResetToBeginning();
        bosslabel.GetComponent<TweenPosition>().PlayForward();
        // The release runs when the banner tween finishes, after a warning or a challenge limb.
        EventDelegate.Add(GameObject.Find(OBJ_BOSSNAME_LABEL).GetComponent<TweenPosition>().onFinished, () => { FreeBossName(); });
        // Enemies and player input stay frozen from here until FreeBossName runs on the tween's
        // finish.
        EnemyRunner.IsRun = false;
        Player.IsControl = false;
    }

    /// <summary>
    /// Undoes the freeze set in InitBossName and clears the warning flag on me.
    /// </summary>
    private void FreeBossName()
    {
        me.isWarning = false;
        EnemyRunner.IsRun = true;
        Player.IsControl = true;
    }
    /// <summary>
    /// Draws two light strips that slide in from opposite sides as the Play_BossIcon index
    /// progresses, then the boss name texture, whose y is 204 times the same progress. When the
    /// Play_BossStay index ends, the icon index direction is reversed, so the elements play back
    /// out.
    /// </summary>
    private void DrawBossName()
    {
        Index innerIndex = indexs[Play_BossIcon];
        Index outerIndex = indexs[Play_BossStay];
        // Returns when the icon index has not been created yet.
        if (innerIndex == null)
            return;
        float innerLack = innerIndex.LackTime();
        float outerLack = innerIndex.SurplusTime();
        Texture light;
        if (innerLack > 0)
        {
            light = Resources.Load("Prefabs/UI/Waring/guangxian") as Texture;
            if (!innerIndex.IsLast)
            {
                // At progress 0.5 the upper strip sits at x = -900 + planWidth*0.5 and the lower
                // one mirrors it from +900.
                tempRect = Element.GetRect(-900 + planWidth * innerLack, 540, planWidth, 80);
                Rect temp = Element.GetRect(900 - planWidth * innerLack, 680, planWidth, 80);
                GUI.Box(tempRect, light);
                GUI.Box(temp, light);
            }
            else
            {
                tempRect = Element.GetRect(-900 + planWidth * outerLack + planWidth, 540, planWidth, 80);
                Rect temp = Element.GetRect(900 - planWidth * outerLack - planWidth, 680, planWidth, 80);
                GUI.Box(tempRect, light);
                GUI.Box(temp, light);
            }
        }
        // Maps gameRank to a name number, with ranks 6 and 7 sharing 6; gameRank must be 0 to 8.
        // In challenge mode BossIndex is added: gameRank 8 with BossIndex 2 loads "name9".
        int[] indexArray = { 0, 1, 2, 3, 4, 5, 6, 6, 7 };
        string lightting = "Prefabs/UI/Waring/name" + (indexArray[MainScript.gameRank] + (Game.IsChallengeMode ? ChallengeEngine.me.BossIndex : 0));
        light = Resources.Load(lightting) as Texture;
        tempRect = Element.GetRect(442, 204 * innerIndex.LackTime(), Element.fullRect);
        GUI.DrawTexture(tempRect, light);
        if (outerIndex.IsEnd())
            innerIndex.SetLastDirection(false);
        innerIndex.ToChange(Time.deltaTime);
        outerIndex.ToChange(Time.deltaTime);
    }
    /// <summary>
    /// Adds up the bosses that exist, are alive and are active. Current hp includes their limbs
    /// through GetBossHpWithLimbs, while the maximum takes only hpMax[0]. Returns {hp, hpMax},
    /// which is {0, 0} when no boss qualifies.
    /// </summary>
    private float[] GetBossHp()
    {
        float hp = 0;
        float hpMax = 0;
        for (int i = 0; i < MainScript.me.boss.Count; i++)
        {
            Enemy boss = MainScript.me.boss[i];
            if (!boss || boss.life.IsDead() || !boss.gameObject.active)
                continue;
            hp += boss.GetBossHpWithLimbs();
            hpMax += boss.life.hpMax[0];
        }
        return new float[] { hp, hpMax };
    }
    /// <summary>
    /// Draws a vertical bar 565 units tall, only during a boss war, whose bottom stays at 896. The
    /// clipping group starts 896 - temp down and the bar inside is shifted up by 565 - temp, so
    /// only its lower temp units show. With hp 50 of 100, temp is 282.5 and the group starts at
    /// 613.5.
    /// </summary>
    private void DrawBossLife(float hp, float hpMax)
    {
        if (!MainScript.me.isBossWar)
            return;
        GUI.Box(Element.GetRect(652, 256, 71, 708), string.Empty, "BossHpBarBg");
        float temp = hp * 565 / hpMax;
        GUI.BeginGroup(Element.GetRect(688, 896 - temp, 35, 565));
        GUI.Box(Element.GetRect(0, temp - 565, 35, 565), string.Empty, "BossHpBar");
        GUI.EndGroup();
    }
    /// <summary>
    /// The hp bar is clipped to 165 * hp / hpMax[phase]; 60 of 120 shows 82.5 pixels.
    /// </summary>
    private void DrawPlayerLife(float x, float y)
    {
        Life life = MainScript.me.role.life;
        GUI.Box(new Rect(x, y, 206, 15), string.Empty, "LifePlane");
        GUI.BeginGroup(new Rect(x + 16, y, 165 * life.hp / life.hpMax[life.phase], 8));
        GUI.Box(new Rect(0, 0, 165, 8), string.Empty, "HpBar");
        GUI.EndGroup();
        // One capsule is drawn for each phase below the current one, at 33-pixel steps, with at
        // most phaseMax - 1 slots.
        for (int i = 0; i < life.phaseMax - 1; i++)
        {
            if (i < life.phase)
                GUI.Box(new Rect(x + 2 + 33 * i, y + 18, 29, 30), string.Empty, "Capsule");
        }
        GUI.Box(new Rect(x + 190, y + 14, 56, 18), string.Empty, "LifeText");
    }

    /// <summary>
    /// Converts a screen position to GUI plane units by dividing by the auto-scale factors. It
    /// flips y, because screen y grows upward and GUI y grows downward, and places the bar 50 units
    /// lower. Returns early when hpMax &lt;= 0, which also keeps the width division from running.
    /// </summary>
    internal void DrawEnemyHp(float sx, float sy, float hp, float hpMax)
    {
        if (hpMax <= 0)
            return;
        GUI.matrix *= UnityEngine.Matrix4x4.Scale(autoScale);
        float x = sx / autoScaleWidth;
        float y = planHeight - sy / autoScaleHeight + 50;
        GUI.skin = skin[0];
        tempRect = Element.GetRect(163f, 58f, new Rect(x, y, 0, 0));
        GUI.Box(tempRect, string.Empty, "EnemyHpBarBG");
        // The clipping group's width is the share of hp left, so the full-width bar inside shows
        // only that share.
        GUI.BeginGroup(new Rect(tempRect.x, tempRect.y, tempRect.width * hp / hpMax, tempRect.height));
        GUI.Box(new Rect(0, 0, tempRect.width, tempRect.height), string.Empty, "EnemyHpBar");
        GUI.EndGroup();
    }
    
    /// <summary>
    /// Pauses the game and sound and shows the end-of-trial panel; closeTestDriveOver reverses each
    /// of these steps.
    /// </summary>
    public static void SetTestDriveOver()
    {
        MainScript.SetGameSpeed(MainScript.GS_PAUSE);
        Sound.Pause();
        UIEffect(GameObject.Find(OBJ_TESTDRIVEOVER), PanelEffectType.FadeIn, true);
        Scene.SetNextState(Scene.ST_TESTDRIVEOVER);
    }
    /// <summary>
    /// Resumes normal speed, swaps the trial panel for the play HUD, continues sound and returns to
    /// the play state.
    /// </summary>
    private void closeTestDriveOver()
    {
        MainScript.SetGameSpeed(MainScript.GS_NORMAL);
        Sound.PlaySound(Sound.SWISHOUT);
        UIEffect(GameObject.Find(OBJ_TESTDRIVEOVER), PanelEffectType.FadeOut, false);
        UIEffect(GameObject.Find(OBJ_PLAY), PanelEffectType.FadeIn, true);
        Sound.Continue();
        Scene.SetNextState(Scene.ST_PLAY);
    }
    /// <summary>
    /// "X" turns the offer down: the test drive ends, LvDecrease runs and the panel closes.
    /// "Button" asks the Android side to pay. Success, fail and cancel handlers are attached before
    /// the message is sent, and every path ends in closeTestDriveOver.
    /// </summary>
    private void TouchTestDriveOver(GameObject button)
    {
        switch (button.name)
        {
            case "X":
                MainScript.isTestDriving = false;
                isShowTestDriveOver = false;
                LvDecrease();
                Sound.PlaySound(Sound.BUTTON);
                closeTestDriveOver();
                break;
            case "Button":
                MainScript.isTestDriving = false;
                isShowTestDriveOver = false;
                LvDecrease();
                AndroidLinker.me.onSuccess += () => 
                {
                    Sound.PlaySound(Sound.UNLOCK);
                    MonoBehaviour.print(">>>>>>>>>>>>>>>>>>>>>>=============================== testdriveover");
                    InitTextTip(FixedTip.TipType.TextTip, 2f, "解锁飞机 - 雷霄战神。");
                    closeTestDriveOver();
                    Record.Save();
                };
                AndroidLinker.me.onFail += () =>
                {
                    // Plane 2 is the body that TouchTestdrive switches to. If it is still locked
                    // after a failed or cancelled payment, the plane saved in prePlaneType comes
                    // back.
                    if (!MainScript.IsUnlockPlane(2))
                        Player.planeType = prePlaneType;
                    closeTestDriveOver();
                };
                AndroidLinker.me.onCancel += () =>
                {
                    if (!MainScript.IsUnlockPlane(2))
                        Player.planeType = prePlaneType;
                    closeTestDriveOver();
                };
                AndroidLinker.me.SendMessage(Android.PAY_TEST_DRIVE);
                Record.Save();
                break;
        }
    }

    /// <summary>
    /// Pauses the game and fills the offer panel with the current plane's attack, defence and hp.
    /// The icon sprite is "5-" plus planeType + 1, so planeType 0 shows "5-1".
    /// </summary>
    public static void SetTestdrive()
    {
        MainScript.SetGameSpeed(MainScript.GS_PAUSE);
        Sound.Pause();
        UIEffect(GameObject.Find(OBJ_TESTDRIVE), PanelEffectType.FadeIn, true);
        Scene.SetNextState(Scene.ST_TESTDRIVE);
        PlaneData data = Player.PlaneDat;
        GameObject atk = GameObject.Find("UI Root (3D)/Global/TestDrive/Panel/ProOld/Atk");
        atk.GetComponent<UILabel>().text = data.Atk.ToString();
        GameObject dep = GameObject.Find("UI Root (3D)/Global/TestDrive/Panel/ProOld/Def");
        dep.GetComponent<UILabel>().text = data.Dep.ToString();
        GameObject hp = GameObject.Find("UI Root (3D)/Global/TestDrive/Panel/ProOld/Hp");
        hp.GetComponent<UILabel>().text = data.Hp.ToString();
        SetUISprite(OBJ_TESTDRIVE_ICON, "5-" + (Player.planeType + 1));
    }
    /// <summary>
    /// Accepting resumes play and switches the player to body 2, with fresh weapon and life. In
    /// challenge mode the challenge clock is refilled, and the plane is then upgraded to level 5
    /// for the trial.
    /// </summary>
    private void TouchTestdrive(GameObject button)
    {
        switch (button.name)
        {
            case "Button":
                Sound.PlaySound(Sound.BUTTON);
                MainScript.SetGameSpeed(MainScript.GS_NORMAL);
                Sound.PlaySound(Sound.SWISHOUT);
                UIEffect(GameObject.Find(OBJ_TESTDRIVE), PanelEffectType.FadeOut, false);
                UIEffect(GameObject.Find(OBJ_PLAY), PanelEffectType.FadeIn, true);
                MainScript.SetGameSpeed(MainScript.GS_NORMAL);
                Sound.Continue();
                Scene.SetNextState(Scene.ST_PLAY);
                // Saved before ChangeBody(2), so the decline, fail, cancel, quit and restart paths
                // can restore the earlier plane.
                prePlaneType = Player.planeType;
                Player.Instance.ChangeBody(2);
                Player.Instance.InitWeapon();
                Player.Instance.InitLife();
                MainScript.me.role.Bring();
                if (Game.IsChallengeMode)
                    ChallengeEngine.me.ChallengeClock = ChallengeEngine.me.ChallengeTime;
                SetUISprite(OBJ_PLAY_ICON, "5-" + (Player.planeType + 1));
                Player.Instance.UpgradePlane(5, true, true);
                MainScript.isTestDriving = true;
                break;
        }
    }
    /// <summary>
    /// Takes control away, turns the security camera toward the test-drive camera and gives the
    /// body mesh its own copy of the test-drive material. A TweenTime then feeds its time value
    /// into the shader's _BlendWeight for 3 seconds after a 1.5 second delay.
    /// </summary>
    private void ChangePlaneEffect()
    {
        Player.CanControl = false;
        GameObject camera = GameObject.Find("Player/Testdrive Camera");
        SecurityCamera.currentScript.TransfromTowards(SecurityCamera.currentScript.transform, camera.transform, 2);
        GameObject skinnedMesh = Player.Instance.bodyAnimation.transform.FindChild("Dummy01").gameObject;
       Material mat =Resources.Load("Prefabs/Player/Test Drive Shader") as Material;
       // new Material copies the loaded asset, so setting _BlendWeight changes only this mesh and
       // not the shared resource.
       skinnedMesh.renderer.material = new Material(mat);

       TweenTime tween = NGUITools.AddMissingComponent<TweenTime>(skinnedMesh);
       tween.duration = 3;
       tween.delay = 1.5f;
       tween.onUpdate = (time, isfinished) => 
       {
           print("time = " + time);
           skinnedMesh.renderer.material.SetFloat("_BlendWeight", time);
       };
    }
    /// <summary>
    /// Sets up a 0.5 second stage index and the unlock index, and caches the curve from the
    /// EvementCurve prefab for DrawEvementtip. FreeEvementtip unloads the same folder.
    /// </summary>
    private void InitEvementtip()
    {
        indexs[UI_Stage] = new Index(0, 0.5f);
        indexs[Play_Unlock] = new Index(0, 0, 3, 0, 0.5f);
        tempCurve = resourceLoader.Load<GameObject>("Prefabs/UI/Tip/", "EvementCurve").GetComponent<Curve>().animationCurve;
    }
    private void FreeEvementtip()
    {
        resourceLoader.Free("Prefabs/UI/Tip/");
    }
    private void DrawEvementtip()
    {
        Index indexTip = indexs[UI_Stage];
        // The curve turns the stage progress into a drop factor: 0 puts the group a full
        // planHeight above the screen and 1 puts it at y 0.
        float yTip = tempCurve.Evaluate(indexTip.LackTime());
        GUI.BeginGroup(Element.GetRect(0, planHeight * yTip - planHeight, planWidth, planHeight));
        Texture temp = resourceLoader.Load<Texture>("Prefabs/UI/Tip/", "cb");
        tempRect = Element.GetRect(0, 427, planWidth, 426);
        GUI.DrawTexture(tempRect, temp);
        temp = resourceLoader.Load<Texture>("Prefabs/UI/Tip/", "TipBG");
        tempRect = Element.GetRect(574, 267, tempRect);
        GUI.DrawTexture(tempRect, temp);
        // Drawn inside the same group, so the unlock statistics slide together with the tip
        // background.
        DrawStatisticsUnlocks();
        GUI.EndGroup();
        indexTip.ToChange(Time.deltaTime);
    }
    /// <summary>
    /// Pauses the game and sound and opens the menu with its bottom part hidden. Every tweener
    /// under the panel plays forward, and the music and sound icons are set from the current
    /// settings.
    /// </summary>
    private void InitMidmenu()
    {
        MainScript.SetGameSpeed(MainScript.GS_PAUSE);
        Sound.Pause();
        GameObject.Find(OBJ_MIDMENU).SetActiveRecursively(true);
        GameObject.Find(OBJ_MIDMENU_BOTTOM).SetActiveRecursively(false);
        Tools.CallAllCompenent<UITweener>(GameObject.Find(OBJ_MIDMENU_PANEL), (tweener) => { tweener.PlayForward(); });
        Sound.PlaySound(Sound.SWISHIN);
        UpdateMidmenuButton(Sound.openMusic, Sound.openSound);
        UpdateMidmenuGift();
    }
    private void UpdateMidmenuGift()
    {
        // The gift entry stays visible only while HasGift() is true; otherwise it is deactivated
        // if it can be found.
        if (HasGift())
            return;
        tempGo = GameObject.Find(OBJ_MIDMENU_GIFT);
        if (tempGo)
            tempGo.SetActiveRecursively(false);
    }
    private void UpdateMidmenuButton(bool openMusic, bool openSound)
    {
        // These sprite pairs (music on "10", off "2"; sound on "3", off "11") must match the ones
        // TouchMidmenu sets when toggling.
        SetUISprite(OBJ_MIDMENU_MUSIC, openMusic ? "10" : "2");
        SetUISprite(OBJ_MIDMENU_SOUND, openSound ? "3" : "11");
    }
    /// <summary>
    /// Deactivates the panel and restores normal speed; the sound is left to the caller.
    /// </summary>
    private void FreeMidmenu()
    {
        GameObject.Find(OBJ_MIDMENU_PANEL).SetActiveRecursively(false);
        MainScript.SetGameSpeed(MainScript.GS_NORMAL);
    }
    private void initMask()
    {
        // Integer division drops any remainder below 32 pixels.
        v_fill = new Vector3(Screen.width / 32, Screen.height / 32, 1);
        // The mask starts hidden at zero scale; showMask brings it back to v_fill.
        hideMask();
    }
    private void showMask()
    {
        // The mask is shown and hidden by scale and never deactivated. GameObject.Find only finds
        // active objects, so deactivating it would stop these lookups from finding it again.
        if (GameObject.Find(OBJ_MASK_WIZARD))
        {
            GameObject.Find(OBJ_MASK_WIZARD).transform.localScale = v_fill;
        }
    }
    private void hideMask()
    {
        if (GameObject.Find(OBJ_MASK_WIZARD))
            GameObject.Find(OBJ_MASK_WIZARD).transform.localScale = Vector3.zero;
    }
    
    /// <summary>
    /// Collapses the about panel to zero scale, returns to the menu state and resets the lock.
    /// </summary>
    private void TouchAbout()
    {
        if (GameObject.Find(OBJ_ABOUT))
        {
            GameObject.Find(OBJ_ABOUT).transform.localScale = Vector3.zero;
        }
        Scene.SetState(Scene.ST_MENU);
        resetLock();
    }
    private void showAbout()
    {
        if (GameObject.Find(OBJ_ABOUT))
        {
            GameObject.Find(OBJ_ABOUT).SetActiveRecursively(true);
            GameObject.Find(OBJ_ABOUT).transform.localScale = Vector3.one;
        }
        resetLock();
    }
    /// <summary>
    /// Handles each pause-menu button by name. Icon0 and Icon2 open purchase tips for the skill and
    /// the shield, Icon1 opens the gift panel, "4" resumes, "3" quits to rank selection, "2"
    /// restarts, and "1" and "0" toggle sound and music. The button sound plays for every press,
    /// including names that match no case.
    /// </summary>
    private void TouchMidmenu(GameObject button)
    {
        GameObject left;
        GameObject bottom;
        GameObject bg;
        UITweener tween;
        UISprite sprite;

        FixedTip tipBase;
        GameObject gft;
        switch (button.name)
        {
            case "Icon0":
                tipBase = InitTip(FixedTip.TipType.BuySkill, TouchTipOfBuySkill);
                // The text and Number both carry the same price, 40000, so the two must be changed
                // together.
                tipBase.Info = gameText["购买道具", 4, "必杀", 40000];
                tipBase.Number = 40000 + string.Empty;
                break;
            case "Icon1":
                gft = LoadUI("Gift");
                UIEffect(gft, PanelEffectType.FadeIn, true);
                isTip = true;
                Scene.SetNextState(Scene.ST_GIFT);
                break;
            case "Icon2":
                tipBase = InitTip(FixedTip.TipType.BuyShield, TouchTipOfBuyShield);
                tipBase.Info = gameText["购买道具", 4, "护盾", 32000];
                tipBase.Number = 32000 + string.Empty;
                break;
            case "4":
                left = GameObject.Find(OBJ_MIDMENU_LEFT);
                left.GetComponent<UITweener>().PlayReverse();
                bg = GameObject.Find(OBJ_MIDMENU_BG);
                tween = bg.GetComponent<UITweener>();
                tween.PlayReverse();
                // The last argument adds the callback as one-shot, so reopening the menu does not
                // stack copies. Resuming goes through the 3-2-1 countdown and not straight to
                // play.
                EventDelegate.Add(tween.onFinished, () =>
                {
                    FreeMidmenu();
                    Player.IsControl = true;
                    Scene.SetNextState(Scene.ST_321GO);
                }, true);
                break;
            case "3":
                // Leaving during a test drive first undoes it, so the trial plane is not kept.
                if (MainScript.isTestDriving)
                {
                    LvDecrease();
                    Player.planeType = prePlaneType;
                    isShowTestDriveOver = false;
                    MainScript.isTestDriving = false;
                }
                LeaveMidmenu(() =>
                {
                    Record.Save();
                    Scene.SetNextStateAfterLoading(Scene.ST_RANK);
                    MainScript.me.Free(true);
                    FreeMidmenu();
                });
                break;
            case "2":
                if (MainScript.isTestDriving)
                {
                    LvDecrease();
                    Player.planeType = prePlaneType;
                    isShowTestDriveOver = false;
                    MainScript.isTestDriving = false;
                }
                // resetValueR runs right away, before the menu's closing tween finishes.
                resetValueR();
                LeaveMidmenu(() =>
                {
                    Scene.SetNextStateWithCloseEyes(Scene.ST_PLAY);
                    MainScript.me.Restart();
                    FreeMidmenu();
                    Sound.Continue();
                });
                break;
            case "1":
                Sound.openSound = !Sound.openSound;
                sprite = button.GetComponent<UISprite>();
                sprite.spriteName = string.Empty + (Sound.openSound ? 3 : 11);
                clickScreen = false;
                break;
            case "0":
                Sound.openMusic = !Sound.openMusic;
                sprite = button.GetComponent<UISprite>();
                sprite.spriteName = string.Empty + (Sound.openMusic ? 10 : 2);
                clickScreen = false;
                break;
        }
        Sound.PlaySound(Sound.BUTTON);
    }
    private void TouchMidmenuBottom(GameObject button)
    {
    }
    private void TouchMidmenuLeft(GameObject button)
    {
    }

    /// <summary>
    /// Plays the menu's side panel and background backwards. The action, if one is given, runs once
    /// when the background tween finishes, so callers free the menu and change state only after the
    /// animation.
    /// </summary>
    private void LeaveMidmenu(Action action)
    {
        Sound.PlaySound(Sound.SWISHOUT);
        GameObject left = GameObject.Find(OBJ_MIDMENU_LEFT);
        left.GetComponent<UITweener>().PlayReverse();
        GameObject bg = GameObject.Find(OBJ_MIDMENU_BG);
        UITweener tween = bg.GetComponent<UITweener>();
        tween.PlayReverse();
        if (action != null)
            EventDelegate.Add(tween.onFinished, () =>
            {
                action();
            }, true);
    }
    /// <summary>
    /// Pauses the game and shows the countdown with a 15 fps, non-looping frame animation. tempGo
    /// and tempSprite point at the number sprite, and tempInt starts at 3 before the fade chain
    /// begins.
    /// </summary>
    private void Init321Go()
    {
        MainScript.SetGameSpeed(MainScript.GS_PAUSE);
        Player.CanControl = false;
        GameObject go = LoadUI("Countdown");
        UISpriteAnimation uisa = NGUITools.AddMissingComponent<UISpriteAnimation>(GameObject.Find("UI Root (3D)/Global/Countdown/Panel/Frame"));
        uisa.namePrefix = "anmt";
        uisa.framesPerSecond = 15;
        uisa.loop = false;

        tempGo = GameObject.Find("UI Root (3D)/Global/Countdown/Panel/Num");
        tempSprite = tempGo.GetComponent<UISprite>();
        tempInt = 3;
        FadeCountdownNumber();
    }
    /// <summary>
    /// Each fade-out finish decrements tempInt and renames the sprite 15 + tempInt, then starts the
    /// next fade while tempInt is above 0. From 3 this sets "17", then "16", then "15", and calls
    /// Free321Go. A cleared tempSprite stops the chain.
    /// </summary>
    private UITweener FadeCountdownNumber()
    {
        UITweener tween = UIEffect(tempGo, PanelEffectType.CountdownNumFO, false);
        EventDelegate.Add(tween.onFinished, () =>
        {
            if (tempSprite)
            {
                tempSprite.spriteName = (15 + --tempInt) + string.Empty;
                if (tempInt > 0)
                    FadeCountdownNumber();
                else
                    Free321Go();
            }
        }, true);
        return tween;
    }
    /// <summary>
    /// Ends the countdown when going back to the menu. Clearing tempSprite makes any pending fade
    /// callback do nothing, and control and speed are restored without showing the HUD or changing
    /// state.
    /// </summary>
    public void Free321Go2Midmenu()
    {
        GameObject countdown = GameObject.Find(OBJ_COUNTDOWN);
        if (countdown)
            GameObject.Destroy(countdown);
        tempGo = null;
        tempSprite = null;
        tempInt = 0;
        Player.CanControl = true;
        MainScript.SetGameSpeed(MainScript.GS_NORMAL);
    }

    /// <summary>
    /// Ends the countdown normally. It brings back the play HUD, refreshes the skill and shield
    /// counts and resumes sound. The state is set directly instead of through SetNextState.
    /// </summary>
    public void Free321Go()
    {
        GameObject.Destroy(GameObject.Find(OBJ_COUNTDOWN));
        UIEffect(GameObject.Find(OBJ_PLAY), PanelEffectType.FadeIn, true);
        tempGo = null;
        tempSprite = null;
        tempInt = 0;
        Player.CanControl = true;
        SetPlaySkill(Player.skillNum);
        SetPlayShield(Player.shieldNum);
        MainScript.SetGameSpeed(MainScript.GS_NORMAL);
        Sound.Continue();
        Scene.state=Scene.ST_PLAY;
        disRingHalo();
    }
    private void InitWin()
    {
        UIEffect(GameObject.Find(OBJ_PLAY), PanelEffectType.FadeOut, false);
        GameObject.Find(OBJ_WIN).SetActiveRecursively(true);
        // A 4 second index set to its last state gives UpdateWin the time to wait before leaving
        // the win screen.
        indexs[Play_Win] = new Index(0f, 4f);
        indexs[Play_Win].SetLast();
        TweenPosition tween = GameObject.Find(OBJ_WIN_CENTER).GetComponent<TweenPosition>();
        EventDelegate.Add(tween.onFinished, () => 
        {
            Sound.PlaySound(Sound.WIN);
        });
    }
    /// <summary>
    /// When the win index ends, the panel plays out, the next state becomes statistics and the game
    /// is paused.
    /// </summary>
    private void UpdateWin()
    {
        Index index = indexs[Play_Win];
        if (index.IsEnd())
        {
            index.End();
            UIEffect(GameObject.Find(OBJ_WIN), PanelEffectType.OutStage3, false);
            Scene.SetNextState(Scene.ST_STATISTICS);
            MainScript.SetGameSpeed(MainScript.GS_PAUSE);
        }
        index.ToChange(Time.deltaTime);
    }
    /// <summary>
    /// The stage index slides the chest screen in, and the click index starts reversed until a
    /// chest is picked. On the tutorial rank the gold count is reset to 0 first.
    /// </summary>
    private void InitTreasure()
    {
        indexs[UI_Stage] = new Index(0, 0.5f);
        indexs[Trea_Click] = new Index(0, 0.5f);
        indexs[Trea_Click].SetDirection(false);
        if (MainScript.gameRank == Rank.TEACH_RANK)
            MainScript.ThisRank.GoldCount = 0;
        UIEffect(GameObject.Find(OBJ_TREASURE), PanelEffectType.InStage4, true);
    }
    /// <summary>
    /// "Button" plays the panel out, then moves to statistics and destroys it. Any other button
    /// starts the focus scale tween.
    /// </summary>
    private void TouchTreasure(GameObject button)
    {
        switch (button.name)
        {
            case "Button":
                UITweener tween = UIEffect(GameObject.Find(OBJ_TREASURE), PanelEffectType.OutStage4, false);
                EventDelegate.Add(tween.onFinished, () =>
                {
                    Scene.SetNextState(Scene.ST_STATISTICS);
                    GameObject.Destroy(GameObject.Find(OBJ_TREASURE));
                });
                break;
            default:
                GameObject.Find(OBJ_TREASURE_FOCUS).GetComponent<TweenScale>().enabled = true;
                break;
        }
    }

    /// <summary>
    /// Slides a group down from -planHeight as the stage index runs and lays six chests out in a 3
    /// by 2 grid. The first click, while the click index is not IsLast, rolls a reward, records the
    /// chest and the amount, flips the index and adds the gold. After that, picks are ignored and a
    /// continue button appears.
    /// </summary>
    private void DrawTreasure()
    {
        Index indexT = indexs[UI_Stage];
        Index indexBg = indexs[Trea_Click];
        DrawColor(Color.black * 0.5f);
        GUI.BeginGroup(Element.GetRect(0, -planHeight + planHeight * indexT.LackTime(), planWidth, planHeight));
        GUI.skin = resourceLoader.Load<GUISkin>("Prefabs/Skin/", "treasure");
        GUI.Box(Element.GetRect(14, 382, 695, 473), string.Empty, "BG");
        GUI.Box(Element.GetRect(173, 309, 376, 125), string.Empty, "Frame");
        GUI.Box(Element.GetRect(254, 330, 203, 60), string.Empty, "Title");
        if (indexBg.IsLast)
        {
            GUI.Box(Element.GetRect(173, 896, 376, -125), string.Empty, "Frame");
            if (GUI.Button(Element.GetRect(173, 771, 376, 125), string.Empty, "None"))
                Scene.SetNextState(Scene.ST_STATISTICS);
            GUI.Box(Element.GetRect(254, 816, 203, 60), string.Empty, "Button");
        }
        for (int i = 0; i < 6; i++)
        {
            // Column is i % 3 and row is i / 3, so chest 4 sits at x 58 + 201 = 259 and y 401 +
            // 199 = 600.
            if (GUI.Button(Element.GetRect(58 + i % 3 * 201, 401 + i / 3 * 199, 199, 205), string.Empty, "Treasure") && !indexBg.IsLast)
            {
                // The weights pair with the gold amounts by position and add up to 100, so 1000
                // gold has a weight of 50 and 5000 a weight of 1.
                int[] ratio = { 5, 14, 50, 1, 10, 20 };
                int[] gold = { 3000, 500, 1000, 5000, 2000, 1500 };

                int num = GetRewardIndex(ratio);
                indexBg.focus = i;
                indexBg.focusLen = gold[num];
                indexBg.SetLastDirection(true);
                MainScript.ThisRank.GoldCount += gold[num];
            }
        }
        if (!indexBg.IsFeel())
        {
            // The halo and the gold amount are drawn offset to the chosen chest's grid cell.
            GUI.BeginGroup(Element.GetRect(indexBg.focus % 3 * 201, indexBg.focus / 3 * 199, planWidth, planHeight));
            GUI.Box(Element.GetScaleRect(indexBg.LackTime(), 23, 368, 259, 259), string.Empty, "Halo");
            if (indexBg.IsBusy())
            {
                GUI.Box(Element.GetRect(113, 435, 77, 77), string.Empty, "GoldIcon");
                GUI.Box(Element.GetRect(107, 517, 28, 37), string.Empty, "+");
                Element.DrawDigit(indexBg.focusLen, Element.GetRect(137, 517, 280, 37), 0, "GoldNum");
            }
            GUI.EndGroup();
        }
        GUI.EndGroup();
        indexT.ToChange(Time.deltaTime);
        indexBg.ToChange(Time.deltaTime);
    }
    /// <summary>
    /// Random.Range with ints excludes the maximum, so num is 1 to 99. The loop adds weights until
    /// the running sum reaches num; for num 20 the sums are 5, 19, 69, giving index 2. The weights
    /// must add up to at least 99 or the index runs past the array.
    /// </summary>
    private int GetRewardIndex(int[] ratio)
    {
        int num = UnityEngine.Random.Range(1, 100);
        int sum = 0;
        int index = -1;
        do
        {
            sum += ratio[++index];
        } while (num > sum);
        return index;
    }
    /// <summary>
    /// Shows the gift effect and uses a TweenTime as a 2 second timer before playing it out. The
    /// same tween is reused as a 0.4 second timer, and after it a flash sale window from now to 241
    /// minutes later is started. Both callbacks are one-shot, so rewinding the tween does not run
    /// the first one again.
    /// </summary>
    public void SetGiftEffect()
    {
        clickScreen = true;
        GameObject go = LoadUI("GiftEffect");
        UIEffect(go, PanelEffectType.GiftIn, true);
        UITweener tween = NGUITools.AddMissingComponent<TweenTime>(go);
        tween.duration = 2;
        EventDelegate.Add(tween.onFinished, () =>
        {
            UIEffect(go, PanelEffectType.GiftOut, false);
            tween.duration = 0.4f;
            tween.ResetToBeginning();
            tween.PlayForward();
            EventDelegate.Add(tween.onFinished, () =>
            {
                SetFlashsale(DateTime.Now, DateTime.Now.AddMinutes(241));
                isInTime = false;
                InitFlashsaleDate();
                UpdateCountdownMini();
                if (IsFlashsaleDate())
                {
                    string temp;
                    // The flash sale control to enable depends on which screen is showing; the
                    // rank screen's control is used by default.
                    if (Scene.IsState(Scene.ST_CHOOSEWING))
                        temp = OBJ_WING_PUBLIC_TOP_FLASHSALE;
                    else if (Scene.IsState(Scene.ST_CHOOSEPLANE))
                        temp = OBJ_PLANE_PUBLIC_TOP_FLASHSALE;
                    else
                        temp = OBJ_RANK_PUBLIC_TOP_FLASHSALE;
                    GameObject gotemp = GameObject.Find(temp);
                    if (gotemp)
                    {
                        gotemp.collider.enabled = true;
                    }
                }
                Record.Save();
            }, true);
        }, true);
    }
    /// <summary>
    /// Counts the shown score up to Rank.AllScore as the tween runs, in whole-percent steps: a
    /// factor of 0.257 rounds to 26, showing 26/100 of the total.
    /// </summary>
    private void InitRecord()
    {
        GameObject score = GameObject.Find(OBJ_RECORD_NUMBER);
        TweenTime tween = NGUITools.AddMissingComponent<TweenTime>(score);
        tween.onUpdate += (factor, isFinished) =>
        {
            int temp = Convert.ToInt32(factor * 100f);
            score.GetComponent<UINumber>().Number = Rank.AllScore * temp / 100 + string.Empty;
        };
        resetLock();
    }
    /// <summary>
    /// After a successful upload, swaps the record panel for the rank-up panel. It fills in the
    /// current and previous values, each only when its object and UINumber are found, then moves to
    /// the rank-up state.
    /// </summary>
    public void showRecordRise(string pre, string cur)
    {
        resetLock();
        GameObject go = LoadUI("Record");
        UIEffect(go, PanelEffectType.OutStage4, false);
        GameObject go2 = LoadUI("Rankup");
        UIEffect(go2, PanelEffectType.InStage4, true);
        GameObject number = GameObject.Find("UI Root (3D)/Global/Rankup/Panel/Frame/Number cur");
        UINumber sc = null;
        if (number)
            sc = number.GetComponent<UINumber>();
        if (sc)
            sc.Number = cur;
        number = null;
        sc = null;
        number = GameObject.Find("UI Root (3D)/Global/Rankup/Panel/Frame Pre/Number pre");
        if (number)
            sc = number.GetComponent<UINumber>();
        if (sc)
            sc.Number = pre;
        Debug.Log("Upload success");
        Scene.SetNextState(Scene.ST_RANKUP);
    }
    /// <summary>
    /// After a failed upload, frees the main script, plays the record panel out and sets the
    /// statistics state directly. It then opens the Android rank view.
    /// </summary>
    public void UploadFail()
    {
        resetLock();
        MainScript.me.Free(true);
        GameObject go = LoadUI("Record");
        UIEffect(go, PanelEffectType.OutStage4, false);
        Scene.SetState(Scene.ST_STATISTICS);
        Android.ShowRank();
        Debug.Log("Upload failed");
    }
}
