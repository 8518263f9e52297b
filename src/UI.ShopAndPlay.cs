/*
 * Handles taps in the shop, gift panels and play HUD, and drives the play HUD each frame: the
 * ready countdown, the combo charge bar, skill and shield cooldown halos, player and boss health
 * bars, the hurt overlay and the boss warning. Screen changes pair UIEffect tweens with
 * Scene.SetNextState, and back buttons return to Scene.LastState. A purchase either spends
 * MainScript.money and calls Record.Save, or subscribes onSuccess, onFail and onCancel on
 * AndroidLinker.me before SendMessage with a paypoint id, with the shown handlers clearing isPay.
 * Timing lives in the shared indexs array of Index timers, which InitPlay recreates; Init methods
 * fill slots, Update and Draw methods advance them each frame, and Free methods null them.
 */
using System;
using System.Timers;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class UI : GameContraler
{
    /// <summary>
    /// Routes shop button taps by GameObject name; names that match no case and do not start with
    /// "Gold" do nothing.
    /// </summary>
    void TouchShop(GameObject button)
    {
        switch (button.name)
        {
            case "Flash Sale":
                // The flash sale panel opens only when IsFlashsaleDate allows it; otherwise the
                // tap does nothing.
                if (IsFlashsaleDate())
                {
                    UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_FLASHSALE);
                }
                break;
            case "Gift Left":
                GameObject go = LoadUI("First Gift");
                // isTip marks a gift popup as open; TouchGift clears it again when the popup is
                // answered.
                isTip = true;
                UIEffect(go, PanelEffectType.FadeIn, true);
                Scene.SetNextState(Scene.ST_GIFT_FIRST);
                break;
            case "Gift Right":
                go = LoadUI("Gift");
                isTip = true;
                UIEffect(go, PanelEffectType.FadeIn, true);
                Scene.SetNextState(Scene.ST_GIFT);
                break;
            case "X":
                // Returns to the screen that opened the shop, so each case slides the shop out and
                // slides that screen, the mini countdown and the gold bar back in.
                switch (Scene.LastState)
                {
                    case Scene.ST_CHOOSEPLANE:
                        UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.OutStage3, false);
                        UIEffect(GameObject.Find(OBJ_PLANE), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                        Scene.SetNextState(Scene.LastState);
                        // On the plane screen, a pending drag window is released when the shop was
                        // left with the back key.
                        if (dragWindow != null && keyBack)
                            OnReleasedPlaneWindow(dragWindow);
                        break;
                    case Scene.ST_RANK:
                        UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.OutStage3, false);
                        UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                        Scene.SetNextState(Scene.ST_RANK);
                        break;
                    case Scene.ST_LOTTERY:
                        UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.OutStage3, false);
                        UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                        Scene.SetNextState(Scene.ST_LOTTERY);
                        break;
                    case Scene.ST_FLASHSALE:
                        UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.OutStage3, false);
                        UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                        Scene.SetNextState(Scene.ST_FLASHSALE);
                        break;
                    case Scene.ST_CHOOSEWING:
					UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.OutStage3, false);
					// Back to the wing screen, the tip camera is raised to depth 100 and
					// isBackWingFromShop is set; the shop is slid out but no wing panel is found
					// first, unlike the other cases.
					Tip.RootCamera.depth = 100;
					isBackWingFromShop = true;
                        UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                        UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.InStage3, true);
                        Scene.SetNextState(Scene.LastState);
                        break;
                }
                break;
            case "Lottery":
                UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.OutStage3, false);
                UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                Scene.SetNextState(Scene.ST_LOTTERY);
                break;
            case "BuySkill":
                // Buying costs 10000 gold; the count label and the first gift button are refreshed
                // only after the gold is deducted.
                if (MainScript.HasMoney(10000))
                {
                    MainScript.money -= 10000;
                    Player.skillNum += 1;
                    SetUINumber(OBJ_SHOP_SKILL_NUMBER, Player.skillNum);
                    InitTextTip(2.0f, "金币-" + 10000 + "，获得必杀x1。");
                    UpdateShopFirstGift();
                }
                else
                {
                    InitTextTip(2.0f, "金币不足。");
                }
                // Record.Save runs whether or not the purchase went through.
                Record.Save();
                break;
            case "BuyShield":
                // Same flow as BuySkill, but a shield costs 8000 gold.
                if (MainScript.HasMoney(8000))
                {
                    MainScript.money -= 8000;
                    Player.shieldNum += 1;
                    SetUINumber(OBJ_SHOP_SHIELD_NUMBER, Player.shieldNum);
                    InitTextTip(2.0f, "金币-" + 8000 + "，获得护盾x1。");
                    UpdateShopFirstGift();
                }
                else
                {
                    InitTextTip(2.0f, "金币不足。");
                }
                Record.Save();
                break;
            default:
		            // The last character of the name indexes two five-entry arrays, so it must be
		            // a digit from 0 to 4; for example "Gold2" gives id 2, paypoint 8 and the
		            // message for 90000 gold.
		            if (button.name.StartsWith("Gold")){
	                clickScreen = false;
	                int id;
		            	string[] des;
		            	id = int.Parse(button.name.Substring(button.name.Length - 1));
		            	byte[] tipArr = {6, 7, 8, 9, 10};
		            	des = new string[]{"22000", "44000", "90000", "140000", "250000"};
		            	// The gold is not added here; the success handler only refreshes the first
		            	// gift button and shows the amount from des.
		            	AndroidLinker.me.onSuccess += () => {
		            		UpdateShopFirstGift();
		            		AndroidLinker.me.isPay = false;
		            		InitTextTip(2.0f, "获得 " + des[id] + " 金币。"); 
		            	};
		            	AndroidLinker.me.onFail += () => {
		            		AndroidLinker.me.isPay = false;
		            	};
		            	AndroidLinker.me.onCancel += () => {
		            		AndroidLinker.me.isPay = false;
		            	};
		            	AndroidLinker.me.SendMessage(tipArr[id]);
		            }
                break;
        }
    }
    /// <summary>
    /// Without a first gift, its button stops taking taps (collider off) and is tinted to half
    /// grey.
    /// </summary>
    void InitFirstGift()
    {
        if (!HasFirstGift())
        {
            tempGo = GameObject.Find(OBJ_FG_BUTTON);
            tempGo.collider.enabled = false;
            tempGo.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
        }
    }
    /// <summary>
    /// Serves both gift popups; which one is open is read from Scene.state, and root names the
    /// panel that gets faded and destroyed.
    /// </summary>
    void TouchGift(GameObject button)
    {
        bool isFirstGift = Scene.state == Scene.ST_GIFT_FIRST;
        string root = isFirstGift ? OBJ_FG : OBJ_GIFT;
        UITweener tt = null;
        isTip = false;
        switch (button.name)
        {
            case "Button":
                // The first gift is free: 10000 gold, two skills and two shields, with
                // Record.GiftReceive set so it is not offered again.
                if (isFirstGift)
                {
                    MainScript.money += 10000;
                    Player.skillNum += 2;
                    Player.shieldNum += 2;
                    Record.GiftReceive = true;
                    SetUINumber(OBJ_SHOP_SKILL_NUMBER, Player.skillNum);
                    SetUINumber(OBJ_SHOP_SHIELD_NUMBER, Player.shieldNum);
                    SetUINumber(OBJ_GOLD_NUMBER, MainScript.money);
                    InitTextTip(FixedTip.TipType.TextTip, 2.0f, "领取成功！");
                    Record.Save();
                }
                else
                {
                    // The other gift is paid through paypoint 5, and only when
                    // AndroidLinker.CanSendMessage allows it.
                    if (AndroidLinker.CanSendMessage(5))
                    {
                        AndroidLinker.me.onSuccess += () =>
                        {
                            print("&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&& " + Scene.state);
                            // The popup has already closed and the state moved back to LastState
                            // by the time payment returns, so the handler refreshes the gift
                            // display of whichever screen is current.
                            if (Scene.IsState(Scene.ST_SHOP))
                                UpdateShopGift();
                            else if (Scene.IsState(Scene.ST_RANK))
                            {
                                if (!HasGift())
                                    Destroy(GameObject.Find(OBJ_RANK_GIFT));
                            }
                            else if (Scene.IsState(Scene.ST_MIDMENU))
                                UpdateMidmenuGift();
                            InitTextTip(FixedTip.TipType.TextTip, 2.0f, "购买成功！");
                            Record.Gift2Visible = false;
                            AndroidLinker.me.isPay = false;
                            Record.Save();
                            // resetLock runs in all three outcomes, so the success, cancel and
                            // fail paths each release the lock.
                            resetLock();
                        };
                        AndroidLinker.me.onCancel += () =>
                        {
                            AndroidLinker.me.isPay = false;
                            resetLock();
                        };
                        AndroidLinker.me.onFail += () =>
                        {
                            AndroidLinker.me.isPay = false;
                            resetLock();
                        };
                        AndroidLinker.me.SendMessage(5);
                    }
                }
                // The popup fades out at once, before any payment result, and is destroyed only
                // when the fade finishes; the true argument makes the delegate fire once.
                tt = UIEffect(GameObject.Find(root), PanelEffectType.FadeOut, false);
                Scene.SetNextState(Scene.LastState);
                if (tt)
                    EventDelegate.Add(tt.onFinished, () =>
                    {
                        GameObject go = GameObject.Find(root);
                        Destroy(go);
                    }, true);
                break;
            // Closing without taking the gift uses the same fade, state change and destroy as the
            // button path.
            case "X":
                tt = UIEffect(GameObject.Find(root), PanelEffectType.FadeOut, false);
                Scene.SetNextState(Scene.LastState);
                if (tt)
                    EventDelegate.Add(tt.onFinished, () =>
                    {
                        GameObject go = GameObject.Find(root);
                        Destroy(go);
                    }, true);
                break;
        }
    }

    /// <summary>
    /// Maps a gold price to the first tier whose cap it does not exceed: 20000 or less gives 6,
    /// 55000 gives 7, 90000 gives 8, 250000 gives 9, and anything above 250000 also gives 9.
    /// </summary>
    public static byte GetGoldPaypointId(int price)
    {
        int[] prices = new int[] { 20000, 55000, 120000, 250000 };
        byte[] ids = new byte[] { 6, 7, 8, 9 };
        for (int i = 0; i < prices.Length; i++)
        {
            if (price <= prices[i])
                return ids[i];
        }
        return ids[ids.Length - 1];
    }
    void InitReady()
    {
        // The timer runs from 0 to 3 seconds with focus -1 and is marked last, so UpdateReady
        // begins at focus -1 when it ends.
        indexs[Play_Ready] = new Index(0f, 3f);
        indexs[Play_Ready].SetLast();
        UIEffect(GameObject.Find(OBJ_READY), PanelEffectType.InStage4, true);
    }
    /// <summary>
    /// Runs the two-step start countdown on the Play_Ready timer: the Ready panel after 3 seconds,
    /// then the Go panel for 1 second, then play begins.
    /// </summary>
    void UpdateReady()
    {
        Index index = indexs[Play_Ready];
        if (index.IsEnd())
        {
            switch (index.focus)
            {
                // Step one: Ready slides out and is destroyed after its tween, Go counts in, and
                // the timer is rewound to a 1 second span with focus 0 for step two.
                case -1:
                    UITweener tt = UIEffect(GameObject.Find(OBJ_READY), PanelEffectType.OutStage4, false);
                    EventDelegate.Add(tt.onFinished, () =>
                    {
                        Destroy(GameObject.Find(OBJ_READY));
                    }, true);
                    UIEffect(GameObject.Find(OBJ_GO), PanelEffectType.CountdownNumFI, true);
                    index.time = 0;
                    index.timeMax = 1;
                    index.focus++;
                    break;
                case 0:

                    tt = UIEffect(GameObject.Find(OBJ_GO), PanelEffectType.CountdownNumFO, false);
                    EventDelegate.Add(tt.onFinished, () =>
                    {
                        Destroy(GameObject.Find(OBJ_GO));
                    }, true);
                    // Step two: play starts and the timer is ended, so later calls find no focus
                    // case to run.
                    Scene.state = Scene.ST_PLAY;
                    index.End();
                    break;
            }
        }
        // The timer is advanced every frame, including the frame a step switches.
        index.ToMax(Time.deltaTime);
    }
    /// <summary>
    /// The Score UINumber is looked up once and cached in the static playScore; Unity's null check
    /// is also true for a destroyed component, so a new scene looks it up again.
    /// </summary>
    public static void UpdatePlayScore(int score)
    {
        if (!playScore)
        {
            GameObject playScorenGO = SceneObject.Get("Score");
            playScore = playScorenGO.GetComponent<UINumber>();
        }
        if (playScore)
            playScore.Number = score.ToString();
    }

    void OnDestroy()
    {
        // Drops the static onRUpdate closure, which holds sprites of this UI, when the UI is
        // destroyed.
        onRUpdate = null;
    }
    /// <summary>
    /// Resets the combo charge state: charge, combo timer, kill baseline and the full and anger
    /// flags.
    /// </summary>
    void resetValueR()
    {
        Player.timeCombo = 0;
        MainScript.ActionR = 0;
        isBoom = false;
        isAngerOn = false;
        killcnt = 0;
    }

    /// <summary>
    /// Installs onRUpdate, which redraws the charge bar straight from MainScript.ActionR with no
    /// easing; if the combo bar is missing, the previous onRUpdate is kept.
    /// </summary>
    public static void setUseActionR()
    {
        GameObject comboBarGo = GameObject.Find(OBJ_COMBO_POWER_BAR);
        GameObject comboHalo = GameObject.Find(OBJ_COMBO_POWER_HALO);
        GameObject RHaloGo = GameObject.Find(OBJ_PLAY_ANGER_HALO);
        if (!comboBarGo) return;
        UISprite comboBarSprite = comboBarGo.GetComponent<UISprite>();
        UISprite RHaloSprite = RHaloGo.GetComponent<UISprite>();
        onRUpdate = () =>
        {
            // A charge of 10000 is a full bar; for example, a charge of 5000 gives fill 0.5, puts
            // the halo at x = -84 + 168 * 0.5 = 0, and sets the anger halo fill to 0.5.
            float tempValue = MainScript.ActionR / 10000;
            comboBarSprite.fillAmount = tempValue;
            comboHalo.transform.localPosition = Vector3.right * (-84.0f + 168 * comboBarSprite.fillAmount);
            RHaloSprite.fillAmount = 1.0f - comboBarSprite.fillAmount;
        };
    }

    /// <summary>
    /// The ring around the charge button is hidden while the bar is not full, then attacking is
    /// switched on if allowed.
    /// </summary>
    public void disRingHalo()
    {
        if (!isBoom && MainScript.ActionR < 10000)
        {
            GameObject haloRing = GameObject.Find("UI Root (3D)/Global/Play/Panel/Button 狂暴/Sprite");
            if (haloRing) haloRing.SetActiveRecursively(false);
        }
        if (Player.CanAttack && !Player.IsAttack)
            Player.IsAttack = true;
    }

    /// <summary>
    /// Sets up the play HUD and replaces the whole indexs array, so every timer from a previous
    /// round is discarded.
    /// </summary>
    void InitPlay()
    {
        indexs = new Index[UI_Max];
        indexs[UI_Stage] = new Index(0, 0.5f);
        indexs[Play_Win] = new Index(0f, 2f);

        GameObject.Find(OBJ_PLAY).SetActiveRecursively(true);
        // The icon sprite name uses the plane type plus one, so plane type 0 shows sprite "5-1".
        SetUISprite(OBJ_PLAY_ICON, "5-" + (Player.planeType + 1));

        GameObject go = GameObject.Find("UI Root (3D)/Global/Play/Panel/Combo/Num");
        GameObject alphaNum = GameObject.Find("UI Root (3D)/Global/Play/Panel/Combo/Num Alpha");
        // On each combo change the new count fades in and the previous count fades out beside it;
        // a combo of 7 shows "7" fading in and "6" fading out, and a combo of 0 clears the main
        // number.
        MainScript.onComboUpdate = delegate()
        {
            go.GetComponent<UINumber>().Number = MainScript.Combo == 0 ? string.Empty : MainScript.Combo.ToString();
            UIEffect(go, PanelEffectType.NumFadeIn, true);
            alphaNum.GetComponent<UINumber>().Number = (MainScript.Combo - 1) + string.Empty;
            UIEffect(alphaNum, PanelEffectType.NumFadeOut, true);
        };
        GameObject haloRing = null;

        GameObject comboBarGo = GameObject.Find(OBJ_COMBO_POWER_BAR);
        GameObject comboHalo = GameObject.Find(OBJ_COMBO_POWER_HALO);
        GameObject RHaloGo = GameObject.Find(OBJ_PLAY_ANGER_HALO);
        haloRing = GameObject.Find("UI Root (3D)/Global/Play/Panel/Button 狂暴/Sprite");
        // The ring on the charge button starts hidden and is shown only when the bar first fills.
        haloRing.SetActiveRecursively(false);
        UISprite comboBarSprite = comboBarGo.GetComponent<UISprite>();
        UISprite RHaloSprite = RHaloGo.GetComponent<UISprite>();
        TweenTime tt = NGUITools.AddMissingComponent<TweenTime>(comboBarGo);
        TweenColor tc = NGUITools.AddMissingComponent<TweenColor>(comboBarGo);
        tc.from = Color.red;
        tc.to = Color.white;
        // comboRate scales charge per kill by plane and wing scores; for example, scores of 10 and
        // 10 give 10 * 10 * 0.011 = 1.1.
        float comboRate = Player.PlaneDat.Score * Player.WingDat.Score * 0.011f;
        // Higher multipliers for the first ranks: gameRank 0 gives 5, 1 gives 4, 2 gives 3, and 3
        // or more gives 1.
        float rateOffset = MainScript.gameRank < 3 ? 5 - MainScript.gameRank : 1;
        // Each combo power event restarts the bar tween and flashes the bar from red to white; the
        // tween callback both updates the charge and eases the bar.
        MainScript.onComboPowerUpdate = () =>
        {
            tt.onUpdate = (time, isFinished) =>
            {
                float targetValue = MainScript.ActionR / 10000;
                float tempValue = comboBarSprite.fillAmount;
                if (!isBoom && MainScript.ActionR < 10000)
                {
                    // This simplifies to ActionR = rateOffset * comboRate * (KillCount - killcnt),
                    // so the charge is set from kills since the last reset; for example, 5 * 1.1 =
                    // 5.5 per kill, about 1819 kills for a full 10000.
                    MainScript.ActionR += rateOffset * (MainScript.ThisRank.KillCount - killcnt - MainScript.ActionR / (rateOffset * comboRate)) * comboRate;
                }
                else if (!isBoom && MainScript.ActionR >= 10000)
                {
                    // Only the first update that reaches 10000 plays the unlock sound, sets isBoom
                    // and shows the ring, because isBoom then blocks both branches.
                    Sound.PlaySound(Sound.UNLOCK);
                    isBoom = true;
                    haloRing.SetActiveRecursively(true);
                }
                // Once full and drawn full, the bar stops changing until isBoom is cleared.
                if (isBoom && tempValue >= 1.0f) return;
                if (tempValue < targetValue)
                {
                    // The bar climbs toward the target 0.005 per update, so an empty bar needs 200
                    // updates to fill; it never moves down here.
                    tempValue += 0.005f;
                    comboBarSprite.fillAmount = tempValue;
                    comboHalo.transform.localPosition = Vector3.right * (-84.0f + 168 * tempValue);
                    RHaloSprite.fillAmount = 1.0f - tempValue;
                }
            };
            tt.ResetToBeginning();
            tt.PlayForward();
            tc.ResetToBeginning();
            tc.PlayForward();
        };

        SetPlaySkill(Player.skillNum);
        SetPlayShield(Player.shieldNum);
    }
    void cout(string str)
    {
        print(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> == UI " + str);
    }
    /// <summary>
    /// Shows the given skill count on the skill button label.
    /// </summary>
    void SetPlaySkill(int num)
    {
        SetUINumber("UI Root (3D)/Global/Play/Panel/Button 必杀/Number", num);
    }
    /// <summary>
    /// Shows the given shield count on the shield button label.
    /// </summary>
    void SetPlayShield(int num)
    {
        SetUINumber("UI Root (3D)/Global/Play/Panel/Button 盾/Number", num);
    }
    void UpdateAngerButton(int newAnger)
    {
       
    }
    /// <summary>
    /// Plays the button sound once, then handles the tap by name; the retries after a purchase call
    /// the string overload, so the sound is not repeated.
    /// </summary>
    void TouchPlay(GameObject button)
    {
        Sound.PlaySound(Sound.BUTTON);
        TouchPlay(button.name);
    }

    void TouchPlay(string buttonName)
    {
        switch (buttonName)
        {
            case "Button 狂暴":
                // Anger needs, in order: the player allowing it, control, a full bar and anger not
                // already on; only the first failing check releases the lock.
                if (!Player.Instance.CanR())
                {
                    resetLock();
                    return;
                }
                clickScreen = false;
                if (!Player.CanControl)
                    return;
                if (!isBoom) return;
                if (isAngerOn) return;
                isAngerOn = true;

                // Each plane type has its own looping anger sound, offset from Sound.ANGER1.
                Sound.PlayLooper(Sound.ANGER1 + Player.planeType);

                UITweener tr;
                GameObject go = GameObject.Find(OBJ_ANGERINTO);
                go.SetActiveRecursively(true);
                tr = go.GetComponent<UITweener>();
                tr.ResetToBeginning();
                tr.enabled = true;
                TweenAlpha ta = GameObject.Find(OBJ_ANGERINTO_TITLE_HALO).GetComponent<TweenAlpha>();
                ta.from = 1;
                ta.to = 0;
                // Anger starts only when the title halo fade from 1 to 0 finishes; then the intro
                // title child is hidden and Player.Instance.SetAnger is called.
                EventDelegate.Add(ta.onFinished, () =>
                {
                    GameObject _title_halo = GameObject.Find(OBJ_ANGERINTO);
                    _title_halo.transform.GetChild(0).gameObject.SetActiveRecursively(false);
                    Player.Instance.SetAnger();
                });
                break;
            case "Button 必杀":
                clickScreen = false;
                // With no skills left, one is bought for 10000 gold and the tap is replayed, which
                // then takes the branch that fires the skill.
                if (Player.skillNum <= 0)
                {
                    if (!Player.Instance.CanSkill()) return;
                    
						  if(isSkill) {
						  	print("####################################################################");
						  	return;
						  }
                    int requireGold = 10000;
                    if (MainScript.HasMoney(requireGold))
                    {
                        MainScript.money -= requireGold;
                        Player.skillNum += 1;
                        string des = gameText["购买道具", 1, "必杀", requireGold];
                        InitTextTip(FixedTip.TipType.TextTip, 2.0f, des);
                        TouchPlay(buttonName);
                        Record.Save();
                    }
                    else
                    {
                        // Without enough gold, the game pauses and control is turned off until the
                        // gold tip callback restores both and replays the tap.
                        MainScript.SetGameSpeed(MainScript.GS_PAUSE);
                        Player.CanControl = false;
                        Player.IsControl = false;
                        InitGoldTip(requireGold, () =>
                        {
                            Player.CanControl = true;
                            Player.IsControl = true;
                            MainScript.SetGameSpeed(MainScript.GS_NORMAL);
                            Record.Save();
                            AndroidLinker.me.isPay = false;
                            TouchPlay(buttonName);
                        }
                        );
                        return;
                    }
                }
                else
                {
                    // Firing needs the player to allow it and no skill cooldown in progress;
                    // isSkill is set before the halo is checked.
                    if (!Player.Instance.CanSkill())
                    {
                        resetLock();
                        return;
                    }
					
						  if(isSkill) {
						  	return;
						  }
						  isSkill = true;
						  
                    UISprite haloDown = null;
                    tempGo = GameObject.Find(OBJ_PLAY_SKILL_HALO);
                    TweenTime hto = tempGo.GetComponent<TweenTime>();
                    if (hto)
                    {
                        // An existing halo tween that is still running means the cooldown is on,
                        // so the tap is ignored.
                        if (hto.enabled) return;
                    }
                    else
                        hto = tempGo.AddComponent<TweenTime>();
                    // The halo drains over skillDelay plus one second; for example, a skillDelay
                    // of 3 gives a 4 second drain.
                    hto.duration = Player.skillDelay + 1.0f;
                    hto.ResetToBeginning();
                    hto.PlayForward();
                    haloDown = tempGo.GetComponent<UISprite>();
                    hto.onUpdate = (factor, isFinished) =>
                    {
                        haloDown.fillAmount = 1.0f - factor;
                        // The cooldown ends when the halo fill reaches exactly 0, which is the
                        // tween's last factor of 1.
                        if (haloDown.fillAmount == 0.0f)
                        {
                            isSkill = false;
                        }
                    };
                    MainScript.me.role.SetSkill(true);
                    Record.Save();
                    // Shows the current Player.skillNum on the button after the skill is set.
                    SetPlaySkill(Player.skillNum);
                }
                break;
            case "Button 盾":
                clickScreen = false;
                // Same flow as the skill button, with a shield costing 8000 gold and the cooldown
                // lasting shieldDelay, with no extra second.
                if (Player.shieldNum <= 0)
                {
                    if (!Player.Instance.CanShield())
                        return;
                        
                    if(isShield) {
						  	
						  	return;
						  }
                    int requireGold = 8000;
                    if (MainScript.HasMoney(requireGold))
                    {
                        MainScript.money -= requireGold;
                        Player.shieldNum += 1;
                        string des = gameText["购买道具", 1, "护盾", requireGold];
                        InitTextTip(FixedTip.TipType.TextTip, 2.0f, des);
                        TouchPlay("Button 盾");
                        Record.Save();
                    }
                    else
                    {
                        MainScript.SetGameSpeed(MainScript.GS_PAUSE);
                        Player.CanControl = false;
                        Player.IsControl = false;
                        InitGoldTip(requireGold, () =>
                        {
                            Player.CanControl = true;
                            Player.IsControl = true;
                            MainScript.SetGameSpeed(MainScript.GS_NORMAL);
                            TouchPlay(buttonName);
                            AndroidLinker.me.isPay = false;
                            Record.Save();
                        }
                        );
                        return;
                    }
                }
                else
                {
                    if (!Player.Instance.CanShield())
                    {
                        resetLock();
                        return;
                    }
                    
						  if(isShield) {
						  	return;
						  }
						  isShield = true;
						  
                    UISprite trailDown = null;
                    tempGo = GameObject.Find(OBJ_PLAY_SHIELD_HALO);
                    TweenTime tty = tempGo.GetComponent<TweenTime>();
                    if (tty)
                    {
                        if (tty.enabled) return;
                    }
                    else
                        tty = tempGo.AddComponent<TweenTime>();
                    tty.duration = Player.shieldDelay;
                    tty.ResetToBeginning();
                    tty.PlayForward();
                    trailDown = tempGo.GetComponent<UISprite>();
                    tty.onUpdate = (factor, isFinished) =>
                    {
                        trailDown.fillAmount = 1.0f - factor;
                        if (trailDown.fillAmount == 0.0f)
                        {
                            isShield = false;
                        }
                    };
                    
                    Sound.PlaySound(Sound.SHIELD);
                    MainScript.me.role.SetShield(true);
                }
                // Runs after both firing and buying; the paths that return earlier skip the save
                // and the label refresh.
                Record.Save();
                SetPlayShield(Player.shieldNum);
                break;
            case "Button Stop":
                // The pause menu opens only in play state with Player.stagePhase equal to 3; other
                // taps on Stop do nothing.
                if (Player.stagePhase == 3 && Scene.IsState(Scene.ST_PLAY))
                    showGameMenu();
                break;
        }
    }
	/// <summary>
	/// Turns off control, fades out the play panel and moves to the mid-game menu.
	/// </summary>
	void showGameMenu() {
	    Sound.PlaySound(Sound.SWISHOUT);
	    Sound.PlaySound(Sound.SWISHIN);
	    Player.IsControl = false;
	    UIEffect(GameObject.Find(OBJ_PLAY), PanelEffectType.FadeOut, false);
	    Scene.SetNextState(Scene.ST_MIDMENU);
	}

    /// <summary>
    /// Draws per-frame play feedback only in play state with a live player and life; the boss bar
    /// is skipped while a boss change is in progress.
    /// </summary>
    void DrawPlay()
    {
        Player player = Player.Instance;
        if (!Scene.IsState(Scene.ST_PLAY) || !player || player.life == null) return;
        DrawPlayerHurt();
        if (!IsChangeBoss)
        {
            if (MainScript.me.boss.Count > 0)
            {
                // Found once, as the bar is hidden when a limb empties and Find skips hidden objects.
                if (!bossHpGo) bossHpGo = GameObject.Find(OBJ_BOSSHP);
                // The bar follows the first boss's enabled limb; with no enabled limb, an already
                // shown bar is set to 0.
                Limb limb = MainScript.me.boss[0].GetEnabledLimbScript();
                if (limb)
                {
                    if (MainScript.me.boss.Count > 0)
                    {
                        if (limb.life.hp > 0)
                        {
                            GameObject go;
                            if (SceneObject.GameObjects.TryGetValue("Boss Hp", out go))
                            {
                                // The next limb or boss shows the bar again.
                                if (!bossHpGo.active) bossHpGo.SetActiveRecursively(true);
                                TweenTime tt = bossHpGo.GetComponent<TweenTime>();
                                // While the bar's tween is running the fill is left to that tween,
                                // so the two don't fight.
                                if (tt && !tt.enabled)
                                {
                                    // An empty bar with a living limb means a new limb or boss, so
                                    // the bar refills from 0 to 1; otherwise it shows hp over
                                    // HpMax, for example 300 of 1200 gives 0.25.
                                    if (go.GetComponent<UISprite>().fillAmount <= 0 && limb.life.hp > 0)
                                    {
                                        SetUIBossHpFromMinToMax(bossHpGo);
                                    }
                                    else
                                    {
                                        SetUIBossHp(limb.life.hp / limb.life.HpMax);
                                    }
                                }
                            }
                            else
                            {
                                // Before "Boss Hp" is registered, the bar slides in from 200 units
                                // left over 1 second, then sets hpShow and refills.
                                bossHpGo.SetActiveRecursively(true);
                                TweenPosition tp = NGUITools.AddMissingComponent<TweenPosition>(bossHpGo);
                                tp.from = Vector3.left * 200;
                                tp.to = Vector3.zero;
                                tp.duration = 1.0f;
                                EventDelegate.Add(tp.onFinished, () =>
                                {
                                    hpShow = true;
                                    SetUIBossHpFromMinToMax(bossHpGo);
                                });
                            }
                        }
                        else
                        {
                            // A dead limb hides the bar, zeroes it and clears hpShow, so the next
                            // living limb refills it.
                            if (bossHpGo)
                                bossHpGo.SetActiveRecursively(false);
                            SetUIBossHp(0);
                            hpShow = false;
                        }
                    }
                    else
                    {
                        if (bossHpGo)
                            bossHpGo.SetActiveRecursively(false);
                    }
                }
                else
                {
                    if (hpShow)
                        SetUIBossHp(0);
                }
            }
        }
        DrawWarning();
        DrawChallengeMode();
    }

    /// <summary>
    /// Animates the boss bar from 0 to 1 over 1 second; when done, the bar's halo fades in over 0.5
    /// seconds and springs from zero to full scale.
    /// </summary>
    private void SetUIBossHpFromMinToMax(GameObject target)
    {
        TweenTime tt = NGUITools.AddMissingComponent<TweenTime>(target);
        tt.duration = 1.0f;
        tt.onUpdate = (arg1, arg2) =>
        {
            SetUIBossHp(arg1);
        };
        EventDelegate.Add(tt.onFinished, () =>
        {
            GameObject tGo = GameObject.Find(OBJ_BOSSHP_HALO);
            TweenAlpha alpha = NGUITools.AddMissingComponent<TweenAlpha>(tGo);
            alpha.from = 0;
            alpha.to = 1;
            alpha.duration = 0.5f;
            alpha.enabled = true;
            alpha.ResetToBeginning();
            TweenScale scale = NGUITools.AddMissingComponent<TweenScale>(tGo);
            scale.from = Vector3.zero;
            scale.to = Vector3.one;
            scale.duration = 0.5f;
            scale.enabled = true;
            scale.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringOneIn);
            scale.ResetToBeginning();
        });
        tt.enabled = true;
        tt.ResetToBeginning();
    }

    /// <summary>
    /// Both "Boss Hp" and "Boss Hp Title" must be registered, or the dictionary lookup throws.
    /// </summary>
    private void SetUIBossHp(float fillAmount)
    {
        GameObject go = SceneObject.GameObjects["Boss Hp"];
        GameObject title = SceneObject.GameObjects["Boss Hp Title"];
        go.GetComponent<UISprite>().fillAmount = fillAmount;
        // The title follows the fill level: 11.5 to the right and 385 * fill + 37 down from the
        // bar, so a full bar puts it 422 down and an empty one 37 down.
        title.transform.localPosition = go.transform.localPosition + Vector3.right * 11.5f + Vector3.down * (385 * fillAmount + 37);
    }

    /// <summary>
    /// A new hurt timer is made only when none exists or the current one is in its last phase, so
    /// hits early in the effect do not restart it.
    /// </summary>
    public void InitPlayerHurt()
    {
        if (indexs[Play_PlayerHurt] == null || indexs[Play_PlayerHurt].IsLast)
        {
            indexs[Play_PlayerHurt] = new Index(0f, 1f);
        }
    }

    /// <summary>
    /// Eases the player health bar to hp over the max for the current phase; for example, 50 of 200
    /// gives 0.25.
    /// </summary>
    public void SetPlayerHp(Life life)
    {
        UISprite backLifeSpriteHp = SceneObject.GameObjects["Sprite Hp"].GetComponent<UISprite>();
        // The start value is read from the bar as it is now, so a new hit during an ease starts
        // from where the bar already is.
        float tempAmount = backLifeSpriteHp.fillAmount;
        float targetAmount = life.hp / life.hpMax[life.phase];
        TweenTime tt = NGUITools.AddMissingComponent<TweenTime>(backLifeSpriteHp.gameObject);
        tt.ResetToBeginning();
        tt.PlayForward();

        TweenColor tc = NGUITools.AddMissingComponent<TweenColor>(backLifeSpriteHp.gameObject);
        // The bar flashes green when health rises and red when it falls, then fades to white.
        tc.from = targetAmount > tempAmount ? Color.green : Color.red;
        tc.to = Color.white;
        tc.ResetToBeginning();
        tc.PlayForward();
        tt.onUpdate = (time, isFinished) =>
        {
            // The fill moves in a straight line from the old value to the target as time /
            // tt.duration goes from 0 to 1; easing 0.75 to 0.25 is at 0.5 halfway.
            backLifeSpriteHp.fillAmount = tempAmount - (tempAmount - targetAmount) * time / tt.duration;
        };
    }

    void FreePlayerHurt()
    {
        indexs[Play_PlayerHurt] = null;
    }

    /// <summary>
    /// Draws the "Hurt" GUI box across the screen, scaled by the remaining time as SurplusTime *
    /// 0.5 + 1.
    /// </summary>
    void DrawPlayerHurt()
    {
        Index index = indexs[Play_PlayerHurt];
        if (index == null) return;

        tempRect = Element.GetScaleRect(index.SurplusTime() * 0.5f + 1, 0, 0, planWidth, planHeight);
        GUI.Box(tempRect, string.Empty, "Hurt");
        
        // The first busy frame waits 1 and switches the timer into its last phase; once it ends,
        // the slot is freed so InitPlayerHurt can start a new one.
        if (index.IsBusy() && !index.IsLast)
        {
            index.Wait(1);
            index.SetLastDirection(false);
        }
        else if (index.IsEnd())
        {
            index.End();
            FreePlayerHurt();
        }
        index.ToChange(Time.deltaTime);
    }

    void DrawChallengeMode()
    {
    }

    public void InitChallengePhaseInfo()
    {
        FreeChallengePhaseInfo();
    }

    /// <summary>
    /// Clearing the phase info slot also calls InitBossName.
    /// </summary>
    void FreeChallengePhaseInfo()
    {
        indexs[Play_Challenge_Phase] = null;
        InitBossName();
    }
    /// <summary>
    /// While true, DrawPlay leaves the boss health bar alone.
    /// </summary>
    public bool IsChangeBoss
    {
        get
        {
            return isChangeBoss;
        }
        set
        {
            isChangeBoss = value;
        }
    }
    /// <summary>
    /// Starts a boss change: control off, player moved to the middle, a 0.5 second mask timer and a
    /// 6 second clock timer marked last, and the camera moved to (0, 40, -10) with 2.0 as its
    /// second argument.
    /// </summary>
    public void InitChangeBoss()
    {
        Player player = Player.Instance;
        Player.IsControl = false;
        Player.CanControl = false;
        player.MoveToMiddle();
        IsChangeBoss = true;
        indexs[Play_CB_Mask] = new Index(0, 0.5f);
        indexs[Play_CB_Clock] = new Index(0f, 6f, 1f);
        indexs[Play_CB_Clock].SetLast();
        SecurityCamera.currentScript.MoveTowards(new Vector3(0, 40, -10), 2.0f);
        return;
    }

    public void CreateBoss(Team team)
    {
        return;
    }

    public static bool IsWarning()
    {
        return me.isWarning;
    }
    /// <summary>
    /// Starts the boss warning once: later calls do nothing until FreeWarning, so the 5 second
    /// timer and sound are not restarted.
    /// </summary>
    public static void SetWarning()
    {
        if (me.isWarning) return;
        indexs[Play_BossWaring] = new Index(0f, 5f, 0f);
        indexs[Play_BossWaring].SetLastDirection(true);
        Player.IsControl = false;
        me.isWarning = true;
        Sound.PlaySound(Sound.WARING);
    }
    /// <summary>
    /// True only when the boss icon timer exists and has ended.
    /// </summary>
    public static bool IsWaringEnd()
    {
        return indexs[Play_BossIcon] != null && indexs[Play_BossIcon].IsEnd();
    }
    /// <summary>
    /// Clears the warning flag and ends the boss icon timer.
    /// </summary>
    public static void SetWaringEnd()
    {
        FreeWarning();
        // indexs[Play_BossIcon] must already exist here, or End is called on null.
        indexs[Play_BossIcon].End();
    }
    /// <summary>
    /// Clears the flag so SetWarning can start a new warning.
    /// </summary>
    public static void FreeWarning()
    {
        if (!me.isWarning) return;
        me.isWarning = false;
    }
}
