/*
 * Drives the plane-selection carousel and the rank-map screen of the UI. TouchPlane maps button
 * names to actions. The leaving buttons settle the chosen plane, swap the panels with effects and
 * request the next scene state; the buy buttons open upgrade, full-upgrade or unlock tips. The
 * drag and release handlers turn the PlaneAxis with the carousel, write the released index into
 * Player.planeType and refresh the buttons, boxes, info and index dots to match. InitRank builds
 * the rank icons once, focuses the highest unlocked story rank, ties the gold label to money
 * changes and sets up the flash-sale countdown that UpdateRank keeps current. Player.planeType and
 * selectedPlane are shared between these paths, and so are dragWindow, showOnce and tempGo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UI : GameContraler
{
    /// <summary>
    /// The button sound plays before the switch, so it also plays for names that match no case and
    /// fall to default.
    /// </summary>
    private void TouchPlane(string buttonName)
    {
        Sound.PlaySound(Sound.BUTTON);
        switch (buttonName)
        {
            // If the plane on show is still locked, the player falls back to the last confirmed
            // selectedPlane; otherwise that plane becomes the confirmed selection. "Next" repeats
            // this exact sequence.
            case "X":
                {
                    if (!MainScript.IsUnlockPlane(Player.planeType))
                    {
                        Player.planeType = selectedPlane;
                    }
                    else
                    {
                        selectedPlane = Player.planeType;
                    }
                    FreeChoosePlane();
                    UIEffect(GameObject.Find(OBJ_PLANE), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
					// Of the routes that leave the carousel, only X and Next call Record.Save; the
					// Shop and Flash Sale routes below switch state without it.
					Record.Save();
					Scene.SetNextState(Scene.ST_RANK);
                    break;
                }
            case "Next":
                {
                    if (!MainScript.IsUnlockPlane(Player.planeType))
                    {
                        Player.planeType = selectedPlane;
                    }
                    else
                    {
                        selectedPlane = Player.planeType;
                    }
                    FreeChoosePlane();
                    UIEffect(GameObject.Find(OBJ_PLANE), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
					Record.Save();
					Scene.SetNextState(Scene.ST_RANK);
                    break;
                }
            case "Upgrade":
                {
                    // The upgrade is refused when the plane is already at UPGRADE_MAX, or while
                    // isUpgrade shows a menu upgrade still running.
                    if (Player.PlaneDat.Upgrade >= PlaneData.UPGRADE_MAX)
                    {
                        break;
                    }
                    if (isUpgrade)
                    {
                        break;
                    }
                    // The price is read once and used three times: for the money check, for the
                    // tip text and for the shortfall.
                    int tuPrice = Player.PlaneDat.NextUpgradePrice;
                    if (MainScript.HasMoney(tuPrice))
                    {
                        closePlaneWizard();
                        dragWindow.islock = true;
                        tempButton.collider.enabled = false;
                        Sound.PlaySound(Sound.UPGRADE);
                        // In play the upgrade goes through Player.Instance. In the menu it sets
                        // isUpgrade and clickScreen and asks for the current level plus one, so
                        // level 2 becomes 3.
                        if (Scene.IsState(Scene.ST_PLAY))
                        {
                            Player.Instance.UpgradePlane();
                        }
                        else
                        {
                            isUpgrade = true;
                            clickScreen = true;
                            UpgradePlaneLevel(Player.planeType, PlaneData.GetInstance(Player.planeType).Upgrade + 1);
                            Tip.RootCamera.depth = 0;
                        }
                        // This confirmation tip shows for 2 seconds on both the play path and the
                        // menu path.
                        InitTextTip(FixedTip.TipType.TextTip, 2f, gameText["战机强化", tuPrice]);
                    }
                    else
                    {
                        // The shortfall goes to the gold tip, e.g. price 500 and money 320 give
                        // 180. Its callback re-enters TouchPlane("Upgrade"), so after buying gold
                        // the upgrade runs the same checks again.
                        int more = tuPrice - MainScript.money;
                        InitGoldTip(more, new Action(()=>{TouchPlane("Upgrade");}), null);
                        // Tips are drawn with the tip camera depth at 100; the menu upgrade path
                        // above lowers it to 0 again.
                        Tip.RootCamera.depth = 100;
                    }
                    break;
                }
            case "Full":
                {
                    // "Full" does nothing once the plane is at max level; below max it opens the
                    // full-upgrade tip and locks dragging.
                    if (Player.PlaneDat.Upgrade < PlaneData.UPGRADE_MAX)
                    {
                        dragWindow.islock = true;
                        Tip.RootCamera.depth = 100;
                        FixedTip t = InitTip(FixedTip.TipType.FullUpgradePlane, TouchTipOfFullUpgrade);
                        // Icon names are 1-based: planeType 0 uses "icon1".
                        t.Icon = "icon" + (1 + Player.planeType);
                        t.Info = gameText["一键满级", Player.PlaneDat.UpgradePriceOfUsed];
                        // This table is indexed directly by planeType, so it holds prices only for
                        // plane types 0 to 2.
                        int[] upgradePriceOfRMB = new int[] { 5, 10, 20 };
                        t.Price = upgradePriceOfRMB[Player.planeType].ToString();
                    }
                    break;
                }
            case "Unlock":
                {
                    Tip.RootCamera.depth = 100;
                    FixedTip tip;
                    // Plane type 2 gets the real-money unlock tip, with a fixed price string of
                    // "20", only when the player cannot afford its gold price. Other types, and
                    // type 2 when affordable, get the gold unlock tip.
                    if (Player.planeType == 2 && !MainScript.HasMoney(Player.PlaneDat.Price))
                    {
                        tip = InitTip(FixedTip.TipType.UnlockPlaneByRMB, TouchTipOfUnlockPlaneByRMB);
                        tip.Number = Player.PlaneDat.Price.ToString();
                        tip.Info = gameText["人民币解锁飞机"];
                        tip.Price = 20.ToString();
                    }
                    else
                    {
                        tip = InitTip(FixedTip.TipType.UnlockPlane, TouchTipOfUnlockPlane);
                        tip.Info = gameText["解锁飞机", Player.PlaneDat.Price];
                        tip.Number = Player.PlaneDat.Price.ToString();
                    }
                    tip.Icon = "icon" + (1 + Player.planeType);
                    break;
                }
            case "Shop":
                {
                    // Settles the selection the same way as X, but opens the shop panel and does
                    // not save the record.
                    if (!MainScript.IsUnlockPlane(Player.planeType))
                    {
                        Player.planeType = selectedPlane;
                    }
                    else
                    {
                        selectedPlane = Player.planeType;
                    }
                    FreeChoosePlane();
                    UIEffect(GameObject.Find(OBJ_PLANE), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_SHOP);
                    break;
                }
            case "Left":
                {
                    GameObject planeGroups = GameObject.Find(OBJ_PLANE_GROUPS);
                    // A left or right press is ignored while an iTween component is on the plane
                    // groups, which stops a second step from starting mid-animation. The return
                    // also skips the break.
                    if (planeGroups.GetComponent<iTween>())
                    {
                        return;
                    }
                    dragWindow.Next(-1);
                    break;
                }
            case "Right":
                {
                    GameObject planeGroups = GameObject.Find(OBJ_PLANE_GROUPS);
                    if (planeGroups.GetComponent<iTween>())
                    {
                        return;
                    }
                    dragWindow.Next(1);
                    break;
                }
            case "Flash Sale":
                {
                    // Outside the flash-sale period the button returns at once and leaves the
                    // selection unchanged.
                    if (!IsFlashsaleDate())
                    {
                        return;
                    }
                    if (!MainScript.IsUnlockPlane(Player.planeType))
                    {
                        Player.planeType = selectedPlane;
                    }
                    else
                    {
                        selectedPlane = Player.planeType;
                    }
                    FreeChoosePlane();
                    UIEffect(GameObject.Find(OBJ_PLANE), PanelEffectType.OutStage3, false);
                    UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                    UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.InStage3, true);
                    Scene.SetNextState(Scene.ST_FLASHSALE);
                    break;
                }
            default:
                break;
        }
    }


    /// <summary>
    /// Applies a live carousel drag to the plane axis. When the wizard toggle is on, the first call
    /// sets showOnce; later calls to this handler and to the release handler return at once while
    /// showOnce stays true.
    /// </summary>
    private void OnDragPlaneWindow(Window window)
    {
        if (showOnce)
        {
            return;
        }
        if (MainScript.playerWizardPlaneToggle)
            showOnce = true;
        int nextIndex = window.Index.next;

        // The resting angle of the target plane: GetIndexWithMiddle(nextIndex, 3) scaled by
        // planeOffAngle.
        int offset = GetIndexWithMiddle(nextIndex, 3) * this.planeOffAngle;
        // This is how far the drag has got, as a fraction of one slot. E.g. a member moved 60
        // units from its rest x with WindowSpace 200 gives 0.3, so the axis turns 0.3 of
        // planeOffAngle away from offset. The sign picks the direction passed to FromToAngle.
        float offs = (window.dragingMembers[nextIndex].x - window.members[nextIndex].x) / window.WindowSpace;
        float nextFromAngle = Tools.FromToAngle(offset, offset - offs * this.planeOffAngle, offs >= 0);

        GameObject e = SceneObject.Get(SceneObjects.PlaneAxis);
        Vector3 ea = e.transform.localEulerAngles;
        // Only the z rotation follows the drag; x and y keep their current values.
        e.transform.localEulerAngles = new Vector3(ea.x, ea.y, nextFromAngle);

        // Keeps the focused plane's pointer tweening to the origin while the drag is under way.
        this.TweenPlaneGroupsBox(window.Index.focus, Vector3.zero);
    }
    private void OnReleasedPlaneWindow(Window window)
    {
        if (showOnce)
        {
            return;
        }
        if (MainScript.playerWizardPlaneToggle)
            showOnce = true;
        Sound.PlaySound(Sound.SELECT);
        int nextIndex = window.Index.next;

        int offset = GetIndexWithMiddle(nextIndex, 3) * this.planeOffAngle;
        GameObject e = SceneObject.Get(SceneObjects.PlaneAxis);
        Vector3 ea = e.transform.localEulerAngles;
        // animation.
        TweenRotation tr = NGUITools.AddMissingComponent<TweenRotation>(e);
        // The TweenRotation on the axis is reused if present. Its target is the current z plus the
        // delta from FromToAngle, so the 0.1 s snap turns from where the drag left the axis.
        tr.from = e.transform.localEulerAngles;
        float angle = Tools.FromToAngle(tr.from.z, offset);
        tr.to = new Vector3(ea.x, ea.y, tr.from.z + angle);
        tr.duration = 0.1f;
        tr.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);
        // Resetting before PlayForward makes the reused tween start over from the new from value.
        tr.ResetToBeginning();
        tr.PlayForward();

        // The released index becomes planeType even when that plane is locked; the leaving buttons
        // later revert a locked choice to selectedPlane.
        Player.planeType = nextIndex;

        this.SetPlaneName(Player.planeType);
        this.SetPlaneLevel(PlaneData.GetInstance(nextIndex).Upgrade);

        GameObject g;
        // An unlocked plane hides Unlock by scaling it to zero, shows Upgrade and enables Full. A
        // locked plane does the reverse and disables Full's collider. Color.white / 2 halves every
        // channel, alpha included, so Full is drawn dimmed and half transparent.
        if (MainScript.IsUnlockPlane(nextIndex))
        {
            g = GameObject.Find(OBJ_PLANE_UNLOCK);
            g.transform.localScale = Vector3.zero;
            g = GameObject.Find(OBJ_PLANE_UPGRADE);
            g.transform.localScale = Vector3.one;
            g = GameObject.Find(OBJ_PLANE_FULL);
            g.collider.enabled = true;
            g.GetComponent<UISprite>().color = Color.white;
        }
        else
        {
            g = GameObject.Find(OBJ_PLANE_UPGRADE);
            g.transform.localScale = Vector3.zero;
            g = GameObject.Find(OBJ_PLANE_UNLOCK);
            g.transform.localScale = Vector3.one;
            g = GameObject.Find(OBJ_PLANE_FULL);
            g.collider.enabled = false;
            g.GetComponent<UISprite>().color = Color.white / 2f;
        }

        // Every plane but the focused one has its pointer pushed to z 5, its spin stopped and its
        // rotation tweened to a fixed pose.
        for (int i = 0; i < MainScript.PLANEMAX; ++i)
        {
            if (i == nextIndex)
            {
                continue;
            }

            TweenPlaneGroupsBox(i, Vector3.forward * 5f);
            g = SceneObject.GameObjects["Plane" + i];
            g.GetComponent<Rotate>().enabled = false;
            TweenPlane(g, new Vector3(0f, 270f, 315f));
        }
        // The focused pointer goes further forward, to z 13.15, and its plane spins again.
        TweenPlaneGroupsBox(nextIndex, Vector3.forward * (10f + 3.15f));
        g = SceneObject.GameObjects["Plane" + nextIndex];
        g.GetComponent<Rotate>().enabled = true;

        // The index passed in only decides the unlocked/locked price choice; level and prices come
        // from Player.PlaneDat.
        this.UpdatePlaneInfo(nextIndex);
        // The focused index dot gets the "lq" sprite and all other dots get "hq".
        for (int i = 0; i < MainScript.PLANEMAX; ++i)
        {
            if (i == nextIndex)
            {
                SetUISprite("UI Root (3D)/Global Panel/Choose Plane/Panel/Indexs/" + i, "lq");
            }
            else
            {
                SetUISprite("UI Root (3D)/Global Panel/Choose Plane/Panel/Indexs/" + i, "hq");
            }
        }

        g = GameObject.Find("UI Root (3D)/Global Panel/Choose Plane/Panel/Lock/Lock");
        UISprite sprite = g.GetComponent<UISprite>();
        if (MainScript.IsUnlockPlane(nextIndex))
        {
            // The alpha checks start a fade only when the lock overlay is not already at the
            // target opacity.
            if (sprite.alpha > 0f)
            {
                UIEffect(g, PanelEffectType.FadeOut, false);
            }
        }
        else
        {
            if (sprite.alpha < 1f)
            {
                UIEffect(g, PanelEffectType.FadeIn, true);
            }
        }
    }
    /// <summary>
    /// Shows the score bonus and either the next price or the max-level label. Max level is tested
    /// with ==, so only exactly UPGRADE_MAX counts.
    /// </summary>
    private void UpdatePlaneInfo(int focus)
    {
        PlaneData data = Player.PlaneDat;
        bool maxLevel = data.Upgrade == PlaneData.UPGRADE_MAX;

        GameObject info = GameObject.Find(OBJ_PLANE_INFO);
        UILabel infoLable = info.GetComponent<UILabel>();
        if (infoLable)
        {
            infoLable.text = gameText["积分加成", data.Score];
        }

        if (maxLevel)
        {
            // At max level the gold icon is hidden, the number is blanked and the max label is
            // shown.
            GameObject.Find(OBJ_PLANE_GOLD).GetComponent<UIWidget>().enabled = false;
            SetUINumber(OBJ_PLANE_NUMBER, string.Empty);
            GameObject.Find(OBJ_PLANE_INFOMAX).GetComponent<UIWidget>().enabled = true;
        }
        else
        {
            GameObject.Find(OBJ_PLANE_GOLD).GetComponent<UIWidget>().enabled = true;
            GameObject.Find(OBJ_PLANE_INFOMAX).GetComponent<UIWidget>().enabled = false;
            // An unlocked plane shows its next upgrade price; a locked one shows its purchase
            // price.
            int price = MainScript.IsUnlockPlane(focus) ? data.NextUpgradePrice : data.Price;
            this.SetUINumber(OBJ_PLANE_NUMBER, price);
        }
    }
    /// <summary>
    /// Tweens a plane's local rotation over 0.5 s from its current angles, reusing an existing
    /// TweenRotation if there is one.
    /// </summary>
    private void TweenPlane(GameObject go, Vector3 localAngle)
    {
        TweenRotation tr = NGUITools.AddMissingComponent<TweenRotation>(go);
        tr.from = go.transform.localEulerAngles;
        tr.to = localAngle;
        tr.duration = 0.5f;
        tr.PlayForward();
        tr.ResetToBeginning();
    }
    /// <summary>
    /// The short form always restarts the tween and uses the In0Out0 curve.
    /// </summary>
    private GameObject TweenPlaneGroupsBox(int planeType, Vector3 position)
    {
        return TweenPlaneGroupsBox(planeType, position, false, Tools.AnimCurveName.In0Out0);
    }
    private GameObject TweenPlaneGroupsBox(int planeType, Vector3 position, bool returnWhenEnabel, Tools.AnimCurveName curveName)
    {
        // The pointer is found by a path built from the plane type, so plane 1 resolves to
        // ".../Plane Groups|1/Pointer".
        GameObject pb = GameObject.Find("Plane Groups/Axis/Groups/" + "Plane Groups|" + planeType + "/Pointer");
        TweenPosition tp = pb.GetComponent<TweenPosition>();
        if (tp)
        {
            // With returnWhenEnabel set, a tween that is still running is left alone and the
            // pointer is returned unchanged.
            if (returnWhenEnabel && tp.enabled)
            {
                return pb;
            }
        }
        else
        {
            // The first call for a pointer adds the TweenPosition; later calls reconfigure that
            // same component.
            tp = pb.AddComponent<TweenPosition>();
        }
        tp.animationCurve = Tools.CreateAnimCurve(curveName);
        tp.from = pb.transform.localPosition;
        tp.to = position;
        tp.duration = 0.5f;
        tp.ResetToBeginning();
        tp.PlayForward();
        return pb;
    }



    /// <summary>
    /// Sets the focus of the current stage's Index to nextState. lastDirection picks Feel (true) or
    /// Busy (false) and is then stored on the Index.
    /// </summary>
    internal void ClickChooseButton(byte nextState, bool lastDirection)
    {
        Sound.PlaySound(Sound.BUTTON);
        Index index = indexs[UI_Stage];
        index.focus = nextState;
        if (lastDirection)
        {
            index.Feel();
        }
        else
        {
            index.Busy();
        }
        index.SetLastDirection(lastDirection);
    }
    private void UpdateChoosePlane()
    {
        // Passes the begin and move input to the drag window; once FreeChooseRank clears
        // dragWindow this does nothing.
        if (dragWindow != null)
            dragWindow.Update(this.begin, this.move);
    }
    private void InitRank()
    {
        // resetValueR runs even when coming back from the record screen; everything after the
        // early return is skipped in that case.
        resetValueR();
        if (Scene.LastState == Scene.ST_RECORD)
        {
            return;
        }
        if (!HasSelectedPlane)
        {
            // With no plane selected, planeType is clamped into 0..3.
            Player.planeType = Mathf.Clamp(Player.planeType, 0, 3);
        }

        GameObject rankPrivate = GameObject.Find(OBJ_RANK_PRIVATE);
        rankPrivate.SetActiveRecursively(true);
        GameObject.Find(OBJ_RANK_PUBLIC).SetActiveRecursively(true);

        GameObject.Find(OBJ_GOLD).SetActiveRecursively(true);
        GameObject.Find(OBJ_COUNTDOWN_MINI).SetActiveRecursively(true);

        GameObject go = GameObject.Find(OBJ_RANK_GIFT);
        // Once the gift has been received, the gift button moves to the FirstGiftOfRank
        // placeholder's position and the placeholder is hidden. Otherwise the button sits at a
        // fixed position.
        if (Record.GiftReceive)
        {
            tempGo = SceneObject.Get(SceneObjects.FirstGiftOfRank);
            if (go)
                go.transform.localPosition = tempGo.transform.localPosition;
            tempGo.SetActiveRecursively(false);
        }
        else if (go)
            go.transform.localPosition = new Vector3(137.3f, 700f);

        if (!HasGift())
        {
            Destroy(GameObject.Find(OBJ_RANK_GIFT));
        }
        ChangeScreenBackground(ScreenBackground.Rank, PanelEffectType.BackgroundFadeIn, PanelEffectType.BackgroundFadeOut);
        GameObject rankObj = GameObject.Find(OBJ_RANK_UIGrid);
        // CreateRankWindow returns early when the grid already has children, so entering the
        // screen again does not duplicate the icons.
        CreateRankWindow(rankObj);

        int current = 0;
        // Scans from the last rank backward for the highest unlocked one, with 0 when none are
        // unlocked. An unlocked rank at or above STORY_RANKMAX resets the focus to 0. E.g. with
        // STORY_RANKMAX 15 and rank 16 unlocked, current becomes 0.
        for (int i = MainScript.ranks.Length - 1; i >= 0; --i)
        {
            if (MainScript.ranks[i].Unlock)
            {
                current = i;
                break;
            }
        }
        if (current >= Rank.STORY_RANKMAX)
        {
            current = 0;
        }
        MainScript.gameRank = current;

        // eqBack suppresses the focus and scroll setup for one entry and is cleared here.
        if (!eqBack)
        {
            print(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
            SetRankFocus(current);
            SetRankScrollView(current);
        }
        else
        {
            eqBack = false;
        }

        UpdateRankMoney();
        // The label is filled once now and then follows later money changes through onMoney.
        MainScript.onMoney += UpdateRankMoney;

        InitFlashsaleDate();
        UpdateCountdownMini();
        // The gift effect shows only when the flash gift is enabled, wing 4 is still locked and no
        // sale is running.
        if (MainScript.enableFlashGift && !Data.WingDatas[4].Unlock && !IsFlashsaleDate())
        {
            me.SetGiftEffect();
        }
        if (!IsFlashsaleDate())
        {
            // Outside the sale period the flash-sale button at the top loses its collider, so it
            // cannot be pressed.
            GameObject.Find(OBJ_RANK_PUBLIC_TOP_FLASHSALE).collider.enabled = false;
        }
        // The wizards run last, after the panels, icons and focus are in place.
        showWizard();
        showGiftWizard();
    }

    private void showGiftWizard()
    {
        // When bigGiftWizard is 1, a new object named "Gift" is passed to TouchRank as if the gift
        // had been pressed. The flag then becomes 2 and is saved, so this happens once.
        if(MainScript.bigGiftWizard==1)
        {
            //用来激活 先进入的逻辑
            print(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
            GameObject go = new GameObject();
            go.name = "Gift";
            TouchRank(go);
            MainScript.bigGiftWizard = 2;
            Record.SaveGiftWizard();
        }
    }

    private void showWizard()
    {
        // Picks a wizard by the current state and hides it when its toggle is off. The rank state
        // checks the wing toggle, and the wing state with its toggle on presses wing icon 1
        // instead.
        if (Scene.IsState(Scene.ST_RANK))
        {
            if (!MainScript.playerWizardWingToggle)
                hideWizardInRank();
        }
        else if (Scene.IsState(Scene.ST_CHOOSEPLANE))
        {
            if (!MainScript.playerWizardPlaneToggle)
                hideWizardInPlane();
        }
        else if (Scene.IsState(Scene.ST_CHOOSEWING))
        {
            if (!MainScript.playerWizardWingToggle)
                hideWizardInWing();
            else
                this.TouchWingIcon(1);
        }
    }

    private void UpdateRank()
    {
        // When the sale has ended and enableFlashGift is still true, the countdown is zeroed, the
        // flag is cleared and the record is saved. Later calls outside the sale just return.
        if (!IsFlashsaleDate())
        {
            if (MainScript.enableFlashGift)
            {
                UpdateCountdownMini();
                UpdateRankCountdown(new TimeSpan(0, 0, 0));
                MainScript.enableFlashGift = false;
                Record.Save();
            }
            return;
        }
        TimeSpan ts = GetFlashsaleCountdown();
        UpdateRankCountdown(ts);
    }

    /// <summary>
    /// Shows the TimeSpan's Hours and Minutes components, so days are dropped: 1 day 3 h 5 min
    /// shows 3 and 5. A label missing from SceneObject.GameObjects is skipped.
    /// </summary>
    private void UpdateRankCountdown(TimeSpan ts)
    {
        if (SceneObject.GameObjects.ContainsKey("Hours"))
        {
            SceneObject.GameObjects["Hours"].GetComponent<UINumber>().Number = ConvertToTime(ts.Hours);
        }
        if (SceneObject.GameObjects.ContainsKey("Minutes"))
        {
            SceneObject.GameObjects["Minutes"].GetComponent<UINumber>().Number = ConvertToTime(ts.Minutes);
        }
    }

    private void SetRankScrollView(int rankId)
    {
        GameObject rankSV = GameObject.Find(OBJ_RANK_SV);
        UIScrollView sv = rankSV.GetComponent<UIScrollView>();
        // MoveRelative shifts from the current scroll position by 200 units per rank, e.g. rank 3
        // moves 600 units down.
        sv.MoveRelative(Vector3.up * -200 * rankId);
    }
    private void DestroyRankWindow()
    {
        tempGo = GameObject.Find(OBJ_RANK_UIGrid);
        // Destroy takes effect at the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = 0; i < tempGo.transform.childCount; ++i)
        {
            Destroy(tempGo.transform.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Creates one icon per story rank, five per row. The row count rounds up: STORY_RANKMAX 13
    /// gives 3 rows, and indices 13 and 14 are skipped.
    /// </summary>
    private void CreateRankWindow(GameObject rankObj)
    {
        if (rankObj.transform.childCount > 0)
        {
            return;
        }
        UIParam tempUIParam;
        Rank tempRank;
        Transform bottom;
        Transform id;
        int num = Rank.STORY_RANKMAX;
        int per = 5;
        GameObject iconPrefab = Resources.Load("Prefabs/UI/Choose/Rank Icon") as GameObject;
        // These three tables are indexed by the column j (0 to 4): the bottom offset, the path
        // sprite position and the path angle.
        Vector2[] bottomPosition = new Vector2[]
        {
            new Vector2(-102f, 0f),
            new Vector2(102f, 0f),
            new Vector2(-110f, 0f),
            new Vector2(120f, 0f),
            new Vector2(0f, 0f)
        };
        Vector2[] pathPosition = new Vector2[]
        {
            new Vector2(100f, 100f),
            new Vector2(-100f, 100f),
            new Vector2(100f, 100f),
            new Vector2(-70f, 100f),
            new Vector2(-70f, 100f)
        };
        Vector3[] leftAngle = new Vector3[]
        {
            Vector3.forward * -45f,
            Vector3.forward * 45f,
            Vector3.forward * -45f,
            Vector3.forward * 40f,
            Vector3.forward * 40f
        };

        int row = (num - 1) / per + 1;
        // Icons are built from the last index down. Each is named STORY_RANKMAX minus its index,
        // so with 15 ranks index 14 is "Rank Icon 1" and index 0 is "Rank Icon 15". SetRankFocus
        // finds icons with this same formula.
        for (int i = row - 1; i >= 0; --i)
        {
            for (int j = per - 1; j >= 0; --j)
            {
                int index = i * per + j;
                if (index >= Rank.STORY_RANKMAX)
                {
                    continue;
                }
                tempRank = MainScript.ranks[index];

                GameObject clone = Instantiate(iconPrefab) as GameObject;
                clone.name = iconPrefab.name + " " + (Rank.STORY_RANKMAX - index);
                tempUIParam = clone.GetComponent<UIParam>();
                tempUIParam.intParam = index;
                Transform cloneTrans = clone.transform;
                cloneTrans.parent = rankObj.transform;
                cloneTrans.localRotation = Quaternion.identity;
                cloneTrans.localScale = Vector3.one;

                cloneTrans.localPosition = Vector3.zero;
                bottom = cloneTrans.FindChild("Bottom");
                bottom.localPosition = bottomPosition[j];
                id = bottom.FindChild("RankId");
                UISprite idSprite = id.GetComponent<UISprite>();
                // Boss and Gold ranks use fixed sprites and sizes; other ranks use the sprite
                // named by their 1-based number.
                switch(tempRank.RankType)
                {
                    case Rank.RankTypeEnum.Boss:
                        idSprite.spriteName = "66";
                        idSprite.width = 124;
                        idSprite.height = 75;
                        break;
                    case Rank.RankTypeEnum.Gold:
                        idSprite.spriteName = "67";
                        idSprite.width = 125;
                        idSprite.height = 82;
                        break;
                    default:
                        idSprite.spriteName = (index + 1) + "";
                        break;
                }

                idSprite = bottom.FindChild("Path").GetComponent<UISprite>();
                // The last story rank has no path leading on from it, so its path sprite is
                // destroyed.
                if (index == Rank.STORY_RANKMAX - 1)
                {
                    Destroy(idSprite.gameObject);
                }
                if (idSprite)
                {
                    idSprite.transform.localPosition = pathPosition[j];
                    idSprite.transform.localEulerAngles = leftAngle[j];
                    // The path of an unlocked rank switches to the unlocked path sprite.
                    if (tempRank.Unlock)
                    {
                        idSprite.spriteName = "蓝路径";
                    }
                }
                if (tempRank.Unlock)
                {
                    // If the unlock animation has already played, the final frame is shown
                    // directly. Otherwise a one-shot animation starts after 1 s and sets
                    // UnlockAnmt, so it plays only once.
                    if (tempRank.UnlockAnmt)
                    {
                        bottom.GetComponent<UISprite>().spriteName = "anmt_unlock_65";
                    }
                    else
                    {
                        StartCoroutine(
                            WaitForSecondsDoSomething(
                                1f,
                                delegate
                                {
                                    // tempUIParam, tempRank, bottom and id are shared across the
                                    // loop and captured by the delegate, so by the time it runs
                                    // they hold later values. The delegate therefore reads them
                                    // again from this clone, which is declared per iteration.
                                    tempUIParam = clone.GetComponent<UIParam>();
                                    tempRank = MainScript.ranks[tempUIParam.intParam];

                                    bottom = cloneTrans.FindChild("Bottom");
                                    id = bottom.FindChild("RankId");
                                    id.gameObject.active = true;
                                    UISpriteAnimation anim = NGUITools.AddMissingComponent<UISpriteAnimation>(bottom.gameObject);
                                    anim.namePrefix = "anmt_unlock";
                                    anim.framesPerSecond = 10;
                                    anim.loop = false;
                                    tempRank.UnlockAnmt = true;
                                }
                            )
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// A coroutine helper that waits the given seconds and then runs the action.
    /// </summary>
    IEnumerator WaitForSecondsDoSomething(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action.Invoke();
    }

    private void SetRankFocus(int rankId)
    {
        GameObject f = GameObject.Find(OBJ_RANK_FOCUS);
        // The focus marker and the start marker are reached through each holder's
        // UIParam.gameObjectParam.
        Transform target = f.GetComponent<UIParam>().gameObjectParam.transform;

        GameObject s = GameObject.Find(OBJ_RANK_START);
        Transform start = s.GetComponent<UIParam>().gameObjectParam.transform;
        // A negative rankId returns both markers to their holders and stops there.
        if (rankId < 0)
        {
            target.parent = f.transform;
            start.parent = s.transform;
            return;
        }

        Transform parent = GameObject.Find(OBJ_RANK_UIGrid + "/Rank Icon " + (Rank.STORY_RANKMAX - rankId) + "/Bottom").transform;
        
        target.parent = parent;

        // The same TweenPosition is configured twice in a row below; the second settings, a
        // ping-pong between heights 150 and 130, are the ones left in effect.
        TweenPosition tween = NGUITools.AddMissingComponent<TweenPosition>(target.gameObject);
        tween.from = target.localPosition;
        tween.to = Vector3.up * 150f;
        tween.style = UITweener.Style.Once;
        tween.duration = 0.3f;
        tween.PlayForward();
        tween.ResetToBeginning();

        TweenScale tscale = NGUITools.AddMissingComponent<TweenScale>(start.gameObject);
        if(tscale) {
            tscale.enabled = false;
        }

        // The start marker moves under the icon's Bottom at y -47 with scale zero, then springs to
        // full size over 0.3 s.
        Tools.Reset(start, parent);
        start.localScale = Vector3.zero;
        start.transform.localPosition = Vector3.up * -47f;

        tween.from = Vector3.up * 150f;
        tween.to = Vector3.up * 130f;
        tween.style = UITweener.Style.PingPong;
        tween.PlayForward();
        tween.ResetToBeginning();

        tscale.from = Vector3.zero;
        tscale.to = Vector3.one;
        tscale.duration = 0.3f;
        tscale.style = UITweener.Style.Once;
        tscale.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringTwoOut);
        tscale.ResetToBeginning();
        tscale.PlayForward();
    }

    internal void FreeChooseRank()
    {
        // Clearing dragWindow makes UpdateChoosePlane do nothing.
        dragWindow = null;
    }

    private void UpdateRankMoney()
    {
        GameObject money = GameObject.Find(OBJ_GOLD_NUMBER);
        // Without the gold label or its UINumber the update does nothing, so a money change while
        // it is absent has no effect.
        if (!money)
        {
            return;
        }
        UINumber number = money.GetComponent<UINumber>();
        if (!number)
        {
            return;
        }
        number.Number = MainScript.money + string.Empty;
    }

    private bool rankWizardTouch(string name)
    {
        bool flag = false;

        // With the wing wizard on, only "Wing Unlock" is allowed through and any other name calls
        // resetLock and is refused. With the wizard off, every name is allowed.
        if (MainScript.playerWizardWingToggle)
        {
            if (name == "Wing Unlock")
                flag = true;
            else
                this.resetLock();
        }
        else
            flag = true;
        return flag;
    }
}
