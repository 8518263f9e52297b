/*
 * Handles touches on the rank-selection screen and on the equipment, flash-sale, lottery and shop
 * panels reached from it. Each Touch method switches on the touched GameObject's name, runs
 * UIEffect transitions to hide one panel and show another, and asks Scene for the matching next
 * state. Flash-sale timing lives in startFlashsale and endFlashsale, which are persisted through
 * Record, and IsFlashsaleDate decides whether sale buttons and countdown art are active. The
 * lottery chooses its prize before the wheel spins and grants it when the spin tween finishes.
 * Changes to player stock or money are followed by Record.Save.
 */
using UnityEngine;
using System;



public partial class UI : GameContraler
{

#region ChooseRank

    /// <summary>
    /// Dispatches a touch on the rank screen by button name; names not matched by a case fall to
    /// default, which treats the button as a rank slot.
    /// </summary>
    void TouchRank(GameObject button)
    {
        // The whole handler is skipped when rankWizardTouch rejects this button name, so no
        // transition or state change happens.
        if (!rankWizardTouch(button.name)) return;
        
        switch (button.name)
        {
            // Both gift cases do the same steps and differ only in the panel loaded and the Scene
            // state requested.
            case "Gift":
                {
                    GameObject ui_gift = LoadUI("Gift");
                    // isTip and eqBack are set before the state change so other handlers see the
                    // tip open and know to return here.
                    isTip = true;
                    UIEffect(ui_gift, PanelEffectType.FadeIn, true);
                    FreeChooseRank();
                    eqBack = true;
                    Scene.SetNextState(Scene.ST_GIFT);
                };
                break;

            case "First Gift":
                {
                    GameObject ui_gift = LoadUI("First Gift");
                    isTip = true;
                    UIEffect(ui_gift, PanelEffectType.FadeIn, true);
                    FreeChooseRank();
                    eqBack = true;
                    Scene.SetNextState(Scene.ST_GIFT_FIRST);
                };
                break;

            case "Box":
                {
                    // Box is a toggle: touching it while equipment is open closes it, otherwise it
                    // opens it.
                    if (Scene.state == Scene.ST_EQUIPMENT)
                    {
                        FreeEquipment();
                        // Both state and nextState are written directly rather than through
                        // SetNextState, so the rank state takes effect at once without a pending
                        // transition.
                        Scene.state = Scene.ST_RANK;
                        Scene.nextState = Scene.ST_RANK;
                        isTip = false;
                    }
                    else
                    {
                        isTip = true;
                        SetEquipment();
                        Scene.SetNextState(Scene.ST_EQUIPMENT);
                        FreeChooseRank();
                    }
                }
                break;

            case "X":
                {
                    // -> Menu
                    FreeChooseRank();
                    // Rank, mini countdown and gold panels all slide out together, and only the
                    // menu slides in, leaving the menu without the gold and countdown bars.
                    UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_MENU), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_MENU);
                    FreeChooseRank();
                }
                break;

            case "Plane Up":
                {
                    // Unlike X, this keeps the mini countdown and gold bars on screen while
                    // switching to the plane panel.
                    UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_PLANE), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                    FreeChooseRank();
                    Scene.SetNextState(Scene.ST_CHOOSEPLANE);
                }
                break;

            case "Wing Unlock":
                {
                    FreeChooseRank();
                    UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.InStage3, true);
                    FreeChooseRank();
                    Scene.SetNextState(Scene.ST_CHOOSEWING); 
                }
                break;

            case "Treasure":
                {
                    UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_LOTTERY);
                    FreeChooseRank();
                }
                break;

            case "Shop":
                {
                    UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_SHOP);
                    FreeChooseRank();
                }
                break;

            case "Flash Sale":
                {
                    // The break leaves the switch, so outside the sale window this button does
                    // nothing.
                    if (!IsFlashsaleDate()) break;
                    UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_FLASHSALE);
                    FreeChooseRank();
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                }
                break;

            case "Start":
                {
                    // Falls back to the plane from GetUnlockPlane when the selected plane is
                    // locked, so play never starts with a locked plane.
                    if (!MainScript.IsUnlockPlane(Player.planeType))
                    {
                        Player.planeType = MainScript.GetUnlockPlane();
                    }
                    FreeChooseRank();
                    Scene.SetNextStateAfterLoading(Scene.ST_PLAY);
                    // UpdateRankMoney is unsubscribed from onMoney before play loads, so money
                    // changes during play no longer refresh the rank screen.
                    MainScript.onMoney -= UpdateRankMoney;
                    Record.Save();

                }
                break;

            default:
                {
                    // Rank slots carry their rank index in UIParam.intParam; buttons without a
                    // UIParam are ignored.
                    clickScreen = false;
                    UIParam param = button.GetComponent<UIParam>();
                    if (!param) break;
                    // Touching the already selected rank, or a rank whose Unlock is false, changes
                    // nothing.
                    if (MainScript.gameRank == param.intParam) break;
                    else if (!MainScript.ranks[param.intParam].Unlock) break;
                    // The previous selection's animated sprite is set back to its unlocked frame
                    // before the new slot takes the animation.
                    if (lastSpriteAnimation)
                        lastSpriteAnimation.gameObject.GetComponent<UISprite>().spriteName = "anmt_unlock_60";
                    
                    // The select animation is added to the slot's child named Bottom, reused if
                    // present, restarted, and played once at 10 frames per second.
                    lastSpriteAnimation = NGUITools.AddMissingComponent<UISpriteAnimation>(button.transform.FindChild("Bottom").gameObject);
                    lastSpriteAnimation.Reset();
                    lastSpriteAnimation.framesPerSecond = 10;
                    lastSpriteAnimation.gameObject.GetComponent<UISprite>().spriteName = "anmt_select_61";
                    lastSpriteAnimation.namePrefix = "anmt_select";
                    lastSpriteAnimation.loop = false;
                    // gameRank is updated only after all checks pass, then SetRankFocus moves the
                    // focus to it.
                    MainScript.gameRank = param.intParam;
                    SetRankFocus(param.intParam);
                }
                break;
        }

    }

#endregion

#region Equipment

    /// <summary>
    /// Loads the Equipment panel and fills it from the current plane and wing: a preview model,
    /// name sprites, stat bars and labels, item counts and a star string.
    /// </summary>
    void SetEquipment()
    {
        GameObject go = LoadUI("Equipment");
        UIEffect(go, PanelEffectType.ScrollIn, true);

        // ----Plane

        GameObject objViewPane = GameObject.Find(OBJ_EQUIP_PLANE);
        // The preview prefab path ends with the plane index, so a prefab must exist for each
        // planeType value.
        UnityEngine.Object pre = Resources.Load("Prefabs/Player/preview" + Player.planeType);
        GameObject viewPlane = (GameObject)Instantiate(pre);
        viewPlane.transform.Reset(objViewPane.transform);

        // planeType indexes this three-entry table, so it must be 0 to 2 or the lookup throws;
        // each entry is used as a sprite name.
        string[] planeName = new string[3];
        planeName[0] = "火羽凤凰";
        planeName[1] = "冰尘新星";
        planeName[2] = "雷霄战神";
        SetUISprite(OBJ_EQUIP_NAME, planeName[Player.planeType]);
        UISprite uispr = GameObject.Find(OBJ_EQUIP_LEVEL).GetComponent<UISprite>();
        // Multiplying by 1f forces float division; with integer division any value below the
        // maximum would give 0.
        uispr.fillAmount = Player.PlaneDat.Upgrade * 1f / PlaneData.UPGRADE_MAX;
        uispr = GameObject.Find("UI Root (3D)/Global/Equipment/Panel/Frame/Property/Atk").GetComponent<UISprite>();
        // Stat bars map 0 to a fill of 0.256 and the maximum to 1.0; for example Atk at half of
        // ATK_MAX gives 0.5 * 0.744 + 0.256 = 0.628.
        uispr.fillAmount = Player.PlaneDat.Atk * 1f / PlaneData.ATK_MAX * 0.744f + 0.256f;
        // The label shows the current value over the plane's own AtkMax, while the bar above is
        // scaled by the constant PlaneData.ATK_MAX, so the two can differ.
        GameObject.Find("UI Root (3D)/Global/Equipment/Panel/Frame/Property/Atk/Label").GetComponent<UILabel>().text = Player.PlaneDat.Atk + "/" + Player.PlaneDat.AtkMax;
        uispr = GameObject.Find("UI Root (3D)/Global/Equipment/Panel/Frame/Property/Def").GetComponent<UISprite>();
        uispr.fillAmount = Player.PlaneDat.Dep * 1f / PlaneData.DEP_MAX * 0.744f + 0.256f;
        GameObject.Find("UI Root (3D)/Global/Equipment/Panel/Frame/Property/Def/Label").GetComponent<UILabel>().text = Player.PlaneDat.Dep + "/" + Player.PlaneDat.DepMax;
        uispr = GameObject.Find("UI Root (3D)/Global/Equipment/Panel/Frame/Property/Hp").GetComponent<UISprite>();
        uispr.fillAmount = Player.PlaneDat.Hp * 1f / PlaneData.HP_MAX * 0.744f + 0.256f;
        GameObject.Find("UI Root (3D)/Global/Equipment/Panel/Frame/Property/Hp/Label").GetComponent<UILabel>().text = Player.PlaneDat.Hp + "/" + Player.PlaneDat.HpMax;

        //-----Wing
        string[] wingName = new string[5];
        // wingType indexes this five-entry table, so it must be 0 to 4; the icon sprite below uses
        // the 1-based form, so wingType 0 shows lj1.
        wingName[0] = "1连射炮";
        wingName[1] = "2能量球";
        wingName[2] = "3脉冲炮";
        wingName[3] = "4合金弹";
        wingName[4] = "5旋风核弹";
        SetUISprite(OBJ_EQUIP_WINGNAME, wingName[Player.wingType]);
        SetUISprite(OBJ_EQUIP_WINGICON, "lj" + (1 + Player.wingType));
        SetUINumber(OBJ_EQUIP_SKILL, Player.skillNum);
        SetUINumber(OBJ_EQUIP_SHIELD, Player.shieldNum);

        // The star string holds wingType + 1 stars: wingType 0 gives one star, wingType 2 gives
        // three.
        string stars = "*";
        for (int i = 0; i < Player.wingType; i++)
        { stars += "*"; }
        SetUINumber(OBJ_EQUIP_WINGLEVEL, stars);
    }

    /// <summary>
    /// Slides the equipment panel out and destroys it only when the tween finishes, so the exit
    /// animation plays before removal; the handler is added as one-shot.
    /// </summary>
    void FreeEquipment()
    {
        GameObject ui = GameObject.Find(OBJ_EQUIP);

        UITweener tw = UIEffect(ui, PanelEffectType.ScrollOut, false);
        EventDelegate.Add(tw.onFinished, () => Destroy(ui), true);
    }

    /// <summary>
    /// Every button on the equipment panel goes through the single default case, so any touch
    /// closes the panel and returns to the rank state.
    /// </summary>
    void TouchEquipment(GameObject button)
    {
        switch (button.name)
        {
            default:
                FreeEquipment();
                eqBack = true;
                Scene.SetNextState(Scene.ST_RANK);
                isTip = false;
                break;
        }
    }
#endregion

#region Flashsale
    /// <summary>
    /// Persists the sale window as strings through Record and also keeps it in memory for the
    /// current session.
    /// </summary>
    public void SetFlashsale(DateTime start, DateTime end)
    {
        Record.Write(Record.Keys.GiftStartDate, start.ToString());
        Record.Write(Record.Keys.GiftEndDate, end.ToString());
        startFlashsale = start;
        endFlashsale = end;
    }

    /// <summary>
    /// Toggles the mini countdown's art: Gray is shown outside the sale, and Light and its Halo
    /// during it; each missing object is skipped.
    /// </summary>
    public void UpdateCountdownMini()
    {
        tempGo = GameObject.Find("UI Root (3D)/Global/Countdown Mini/Panel/Gray");
        if (tempGo)
        {
            tempGo.GetComponent<UITexture>().enabled = !IsFlashsaleDate();
        }
        tempGo = GameObject.Find("UI Root (3D)/Global/Countdown Mini/Panel/Light");
        if (tempGo)
        {
            tempGo.GetComponent<UITexture>().enabled = IsFlashsaleDate();
        }
        tempGo = GameObject.Find("UI Root (3D)/Global/Countdown Mini/Panel/Light/Halo");
        if (tempGo)
        {
            tempGo.GetComponent<UITexture>().enabled = IsFlashsaleDate();
        }
    }

    void InitFlashsale()
    {
    }

    /// <summary>
    /// Restores the sale window saved by SetFlashsale, parsing with Convert.ToDateTime; if the
    /// start is missing, the end is not read either.
    /// </summary>
    void InitFlashsaleDate()
    {
        string stimer = Record.Read(Record.Keys.GiftStartDate, null);
        if (string.IsNullOrEmpty(stimer)) return;
        startFlashsale = System.Convert.ToDateTime(stimer);

        stimer = Record.Read(Record.Keys.GiftEndDate, null);
        if (string.IsNullOrEmpty(stimer)) return;
        endFlashsale = System.Convert.ToDateTime(stimer);
    }

    /// <summary>
    /// Returns true while more than 60 seconds of the sale remain; once that test fails, isInTime
    /// latches true and every later call returns false without checking the clock.
    /// </summary>
    bool IsFlashsaleDate()
    {
        if (!isInTime)
        {
            // For example, with 61 seconds left this returns true; with 59 left it sets the latch
            // and returns false.
            if (endFlashsale.Subtract(System.DateTime.Now).TotalSeconds > 60)
            {
                return true;
            }
            isInTime = true;
        }
        return false;
    }

    /// <summary>
    /// Can be negative once the end has passed; callers here only use it while IsFlashsaleDate is
    /// true.
    /// </summary>
    TimeSpan GetFlashsaleCountdown()
    {
        return endFlashsale.Subtract(System.DateTime.Now);
    }

    string ConvertToTime(int source)
    {
        return ConvertToTime(source.ToString());
    }

    /// <summary>
    /// Pads one-character values to two digits: 5 gives 05, 12 stays 12; -5 is already two
    /// characters and is returned unchanged.
    /// </summary>
    string ConvertToTime(string source)
    {
        if (source.Length < 2)
        {
            return "0" + source;
        }
        else
        {
            return source;
        }
    }

    /// <summary>
    /// Outside the sale, countdown stays at the default TimeSpan, so the fields read 00:00:00.
    /// </summary>
    void UpdateFlashsale()
    {
        TimeSpan countdown = IsFlashsaleDate() ? GetFlashsaleCountdown() : default(TimeSpan);
        // Each digit field is updated only if registered in SceneObject.GameObjects, so this can
        // run while the sale panel is closed.
        if (SceneObject.GameObjects.ContainsKey("Flashsale Hours"))
            SceneObject.GameObjects["Flashsale Hours"].GetComponent<UINumber>().Number = ConvertToTime(countdown.Hours);
        if (SceneObject.GameObjects.ContainsKey("Flashsale Minutes"))
            SceneObject.GameObjects["Flashsale Minutes"].GetComponent<UINumber>().Number = ConvertToTime(countdown.Minutes);
        if (SceneObject.GameObjects.ContainsKey("Flashsale Seconds"))
            SceneObject.GameObjects["Flashsale Seconds"].GetComponent<UINumber>().Number = ConvertToTime(countdown.Seconds);

        // The rank screen's countdown is given the same value.
        UpdateRankCountdown(countdown);
    }

    /// <summary>
    /// Leaves the flash-sale panel for the wing panel and requests the wing state.
    /// </summary>
    void finishFlashGift()
    {
        UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.OutStage3, false);
        UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.InStage3, true);
        UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
        UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
        Scene.SetNextState(Scene.ST_CHOOSEWING);
    }



    /// <summary>
    /// Handles flash-sale panel touches; X returns to the panel given by Scene.LastState, and a
    /// LastState not listed among the cases leaves X with no effect.
    /// </summary>
    void TouchFlashsale(GameObject button)
    {
        print("TouchFlashsale button = " + button);
        switch (button.name)
        {
            case "X":
                {
                    switch (Scene.LastState)
                    {
                        case Scene.ST_RANK:     //这篇章所有选择的UI入口
                            {
                                UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.OutStage3, false);
                                UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                                Scene.SetNextState(Scene.ST_RANK);
                            }
                            break;

                        case Scene.ST_SHOP:    //商店
                            {
                                UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.OutStage3, false);
                                UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                                Scene.SetNextState(Scene.ST_SHOP);
                            }
                            break;

                        case Scene.ST_LOTTERY:
                            {
                                //抽奖
                                UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.OutStage3, false);
                                UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                                Scene.SetNextState(Scene.ST_LOTTERY);
                            }
                            break;

                        case Scene.ST_CHOOSEPLANE:
                            {
                                //飞机强化
                                UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.OutStage3, false);
                                UIEffect(GameObject.Find(OBJ_PLANE), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                                Scene.SetNextState(Scene.ST_CHOOSEPLANE);
                            }
                            break;

                        case Scene.ST_CHOOSEWING:
                            {
                                //僚机解锁
                                UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.OutStage3, false);
                                UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                                Scene.SetNextState(Scene.ST_CHOOSEWING);
                            }
                            break;
                    }
                }
                break;

            case "Button":
                {
                    print("Android.CanSendMessage(Android.PAY_FLASHSALE) = " + AndroidLinker.CanSendMessage(16));
                    // The purchase goes through AndroidLinker; nothing happens unless
                    // CanSendMessage allows this message code.
                    if (AndroidLinker.CanSendMessage(16))
                    {
                        // The success, cancel and fail handlers are attached before SendMessage so
                        // they are in place when the result comes back.
                        AndroidLinker.me.onSuccess += delegate()
                        {
                            UpdateCountdownMini();
                            // On success, the countdowns are refreshed and the rank countdown is
                            // zeroed, and the sale button's collider is turned off so it cannot be
                            // bought twice.
                            UpdateRankCountdown(new TimeSpan(0, 0, 0));
                            MainScript.enableFlashGift = false;
                            MainScript.isFlashGift = 14;
                            Sound.PlaySound(Sound.UNLOCK);
                            GameObject.Find(OBJ_FLASHSALE_BT).collider.enabled = false;
                            unlockFlashSale = true;
                            InitTextTip(FixedTip.TipType.TextTip, 2, "解锁僚机 - 旋风&核弹。");
                            resetLock();
                            // Every outcome calls resetLock and clears isPay; only success also
                            // saves the record.
                            AndroidLinker.me.isPay = false;
                            Record.Save();
                        };
                        AndroidLinker.me.onCancel += delegate()
                        {
                            resetLock();
                            AndroidLinker.me.isPay = false;
                        };
                        AndroidLinker.me.onFail += delegate()
                        {
                            resetLock();
                            AndroidLinker.me.isPay = false;
                        };
                        AndroidLinker.me.SendMessage(16);
                    }
                }
                break;

            case "Shop":
                {
                    // Going to the shop from here also slides out the rank screen's shared bottom
                    // bar.
                    UIEffect(GameObject.Find(OBJ_RANK_PUBLIC_BOTTOM), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_SHOP);
                }
                break;
        }
    }
#endregion

#region Lottery
    // =========================== Lottery ===========================

    void InitLottery()
    {
        // The lottery panel's setup consists only of refreshing the free-draw counter and button.
        UpdateFreeLotteryNumber();
    }

    /// <summary>
    /// Shows the free-draw count and enables the free button only when draws remain; with zero or
    /// fewer it is dimmed to half-intensity white, alpha included, and its collider is off.
    /// </summary>
    void UpdateFreeLotteryNumber()
    {
        GameObject obj = GameObject.Find(OBJ_LOTTERY_BUTTONS_FREE_NUMBER);
        obj.GetComponent<UINumber>().Number = MainScript.FreeLottery + string.Empty;
        GameObject go = GameObject.Find(OBJ_LOTTERY_BUTTONS_FREE);
        if (MainScript.FreeLottery <= 0)
        {
            go.GetComponent<UISprite>().color = Color.white / 2;
            go.collider.enabled = false;
        }
        else
        {
            go.GetComponent<UISprite>().color = Color.white;
            go.collider.enabled = true;
        }
        // The sale button's collider is only ever disabled here, never re-enabled.
        if (!IsFlashsaleDate()) GameObject.Find(OBJ_LOTTERY_PUBLIC_TOP_FLASHSALE).collider.enabled = false;

    }

    void TouchLottery(GameObject button)
    {
        switch (button.name)
        {
            case "Flash Sale":
                {
                    if (!IsFlashsaleDate()) break;
                    UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_FLASHSALE);

                }
                break;

            case "Gold Lottery":
                {
                    // With enough money the spin starts and 3000 is deducted at once, before the
                    // prize is known.
                    if (MainScript.HasMoney(3000))
                    {
                        BeginLottery(false, button);
                        InitTextTip(2, "金币-3000。");
                        MainScript.money -= 3000;
                        Record.Save();
                    }
                    else InitGoldTip(3000 - MainScript.money,
                        () =>
                        {
                            clickScreen = true;
                            TouchLottery(button);
                        });

                }
                break;

            case "Free Lottery":
                {
                    // The free counter is only checked here; it is decremented by GetLottery when
                    // the spin ends.
                    if (MainScript.FreeLottery > 0) BeginLottery(true, button);
                }
                break;

            case "Shop":
                {
                    UIEffect(GameObject.Find(OBJ_RANK_PUBLIC_BOTTOM), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_SHOP);
                }
                break;

            case "X":
                {
                    switch (Scene.LastState)
                    {
                        case Scene.ST_RANK:     //这篇章所有选择的UI入口
                            {
                                UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.OutStage3, false);
                                UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                                Scene.SetNextState(Scene.ST_RANK);
                            }
                            break;

                        case Scene.ST_SHOP:    //商店
                            {
                                UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.OutStage3, false);
                                UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                                Scene.SetNextState(Scene.ST_SHOP);
                            }
                            break;
                        case Scene.ST_FLASHSALE:  //旋风核弹限时抢购
                            {
                                UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.OutStage3, false);
                                UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                                Scene.SetNextState(Scene.ST_FLASHSALE);
                            }
                            break;
                    }
                }
                break;

            // Next shows the private rank panel rather than the shared rank panel shown by X.
            case "Next":
                {
                    UIEffect(GameObject.Find(OBJ_LOTTERY), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_RANK_PRIVATE), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_RANK);
                }
                break;

        }

    }

    /// <summary>
    /// Spins the turntable for 5 seconds to the prize chosen up front and grants it when the tween
    /// finishes; isLottery and the disabled collider stop the same button from starting another
    /// spin meanwhile.
    /// </summary>
    void BeginLottery(bool isFree, GameObject button)
    {
        isLottery = true;
        Sound.PlaySound(Sound.LOTTERY_TURNTABLE);
        button.collider.enabled = false;
        GameObject obj = GameObject.Find(OBJ_LOTTERY_TURNTABLE);
        int i = GetLotteryId();
        TweenRotation tween = NGUITools.AddMissingComponent<TweenRotation>(obj);
        // Starting from the current angles lets repeated spins continue from where the wheel
        // stopped.
        tween.from = tween.transform.localEulerAngles;
        // The wheel ends at 180 degrees about Y, with its Z angle taken from GetTargetAngle for
        // the prize over six segments.
        tween.to = (Vector3.up * 180) + (Vector3.forward * GetTargetAngle(i, 6));
        tween.duration = 5;
        tween.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0In2Out0);
        tween.ResetToBeginning();
        tween.PlayForward();
        // Registered as one-shot, so the prize is granted once per spin even though the tween
        // component is reused.
        EventDelegate.Add(tween.onFinished, () =>
        {
            button.collider.enabled = true;
            isLottery = false;
            GetLottery(i, isFree);
            UpdateFreeLotteryNumber();
        }, true);
    }

    /// <summary>
    /// Returns the prize index from 0 to 5 that GetLottery and GetTargetAngle use; the weights are
    /// given to GMath.Ratio.
    /// </summary>
    int GetLotteryId()
    {
        return GMath.Ratio(3, 3, 45, 1, 3, 45);
    }

    /// <summary>
    /// Applies prize id, builds the prompt text, and uses up a free draw if this spin was free; the
    /// record is saved whatever the prize.
    /// </summary>
    void GetLottery(int id, bool isFree)
    {
        string prompt = string.Empty;
        // An id outside 0 to 5 grants nothing and shows an empty prompt, but a free draw is still
        // used.
        switch (id)
        {
            case 0:
                Player.shieldNum++;
                prompt = gameText["获得", "护盾", 1];
                break;

            case 1:
                MainScript.money += 10000;
                prompt = gameText["获得", "金币", 10000];
                Sound.PlaySound(Sound.LOTTERY_GOLD);
                break;
            case 2:
                MainScript.money += 3000;
                prompt = gameText["获得", "金币", 3000];
                Sound.PlaySound(Sound.LOTTERY_GOLD);
                break;
            case 3:
                Player.skillNum++;
                Player.shieldNum++;
                prompt = gameText["获得", "必杀", 1] + "，" + gameText["获得", "护盾", 1];
                break;
            case 4:
                Player.skillNum++;
                prompt = gameText["获得", "必杀", 1];
                break;
            case 5:
                MainScript.money += 1000;
                prompt = gameText["获得", "金币", 1000];
                Sound.PlaySound(Sound.LOTTERY_GOLD);
                break;
        }

        if (isFree)
        {
            MainScript.FreeLottery--;
        }
        InitTextTip(2, prompt);
        Record.Save();
    }

    /// <summary>
    /// Returns ten full turns plus the focused segment's position, with a random offset inside the
    /// segment so the pointer does not land on an edge.
    /// </summary>
    float GetTargetAngle(int focus, int max)
    {
        // Integer division: with max 6 each segment is 60 degrees.
        int div = 360 / max;
        // For focus 2 and max 6: 360 - 120 + 3600 = 3840, plus 12 to 48 from the random offset,
        // giving 3852 to 3888 degrees.
        return 360 - focus * div + 360 * 10 + UnityEngine.Random.Range(0.2f, 0.8f) * div;
    }
#endregion

#region Shop
    // =========================== 商店 ===========================

    void InitShop()
    {
        // GameObject.Find only returns active objects, so an inactive shop panel makes setup stop
        // here.
        bool find = GameObject.Find(OBJ_SHOP);
        if (!find)
        {
            print("InitShop >> UI Shop isn't active");
            return;
        }

        UpdateShopFirstGift();
        UpdateShopGift();

        SetUINumber(OBJ_SHOP_SKILL_NUMBER, Player.skillNum);
        SetUINumber(OBJ_SHOP_SHIELD_NUMBER, Player.shieldNum);

        // As in the lottery, the sale button's collider is only disabled, never re-enabled, here.
        if (!IsFlashsaleDate()) GameObject.Find(OBJ_SHOP_PUBLIC_TOP_FLASHSALE).collider.enabled = false;


    }

    /// <summary>
    /// The first gift is available when a gift chance exists and it has not yet been received.
    /// </summary>
    bool HasFirstGift()
    {
        return Record.GiftChance && !Record.GiftReceive;
    }

    bool HasGift()
    {
        return Record.Gift2Visible;
    }

    /// <summary>
    /// The sold-out mark on the left gift is shown once the gift is received; when no first gift is
    /// available, the gift and its button are grayed and the gift's collider is off.
    /// </summary>
    void UpdateShopFirstGift()
    {
        tempGo = GameObject.Find(OBJ_SHOP_LEFTGIFT_SELLOUT);
        UISprite tempUI = tempGo.GetComponent<UISprite>();
        if (Record.GiftReceive)
        {
            tempUI.alpha = 1;
        }
        else
        {
            tempUI.alpha = 0;
        }
        if (!HasFirstGift())
        {
            // SetUIColor returns the widget it found, and the collider is only touched when that
            // result is non-null.
            UIWidget temp = SetUIColor(OBJ_SHOP_LEFTGIFT, Color.gray);
            if (temp)
            {
                temp.gameObject.collider.enabled = false;
            }
            SetUIColor(OBJ_SHOP_LEFTGIFT_BUTTON, Color.gray);
        }
        else
        {
            UIWidget temp = SetUIColor(OBJ_SHOP_LEFTGIFT, Color.white);
            if (temp)
            {
                temp.gameObject.collider.enabled = true;
            }
            SetUIColor(OBJ_SHOP_LEFTGIFT_BUTTON, Color.white);
        }
    }

    /// <summary>
    /// Does nothing unless the scene is in the shop state, so a call from elsewhere cannot touch
    /// hidden shop widgets.
    /// </summary>
    void UpdateShopGift()
    {
        if (!Scene.IsState(Scene.ST_SHOP)) return;
        tempGo = GameObject.Find(OBJ_SHOP_RIGHTGIFT_SELLOUT);
        UISprite tempUI = tempGo.GetComponent<UISprite>();
        // When the second gift is not visible, the right gift is grayed, cannot be touched, and
        // shows its sold-out mark.
        if (!HasGift())
        {
            UIWidget temp = SetUIColor(OBJ_SHOP_RIGHTGIFT, Color.gray);
            if (temp)
            {
                temp.gameObject.collider.enabled = false;
            }
            SetUIColor(OBJ_SHOP_RIGHTGIFT_BUTTON, Color.gray);
            tempUI.alpha = 1;
        }
        else
        {
            tempUI.alpha = 0;
            UIWidget temp = SetUIColor(OBJ_SHOP_RIGHTGIFT, Color.white);
            if (temp)
            {
                temp.gameObject.collider.enabled = true;
            }
            SetUIColor(OBJ_SHOP_RIGHTGIFT_BUTTON, Color.white);
        }
    }


    void FreeShop()
    {
    }
#endregion
}
