/*
 * Handles taps on the modal tips for buying gold, unlocking wings and planes, buying skills and
 * shields, reviving, full upgrades and quitting. It also routes other button clicks by scene
 * state, and runs the daily reward screen and the menu setup. A purchase either takes in-game
 * money through MainScript or, when money is short, opens a gold tip or sends a numeric message
 * through AndroidLinker. In that case it adds onSuccess, onCancel and onFail handlers that clear
 * isPay, isUpgrade or the click lock. Most tip handlers return at once while
 * AndroidLinker.me.isPay is set. Daily rewards keep their state in PlayerPrefs: a "Daily|" + date
 * key marks a claimed day, and "Daily|ComboDay" holds the streak index 0 to 6.
 */
using UnityEngine;
using System;

public partial class UI : GameContraler
{
    /// <summary>
    /// Opens the buy-gold tip for the smallest gold pack that covers needGold. On Confirm it sends
    /// that pack's message byte to AndroidLinker, so the caller's success action runs only through
    /// onSuccess.
    /// </summary>
    public static FixedTip InitGoldTip(int needGold, Action success, Action faid = null)
    {
        // One byte per pack, read with the same buyIndex as Android.GOLDS and Android.GRMB, so the
        // three lists are parallel.
        byte[] msg = new byte[] { 6, 7, 8, 9, 10 };
        int buyIndex = 0;
        // The loop stops at the first pack with GOLDS[i] >= needGold. If no pack is large enough,
        // buyIndex is left on the last pack. For example, with packs of 10000, 30000 and 60000, a
        // needGold of 25000 picks index 1. A GOLDS array with no entries leaves buyIndex at 0, and
        // tip.Number then indexes past the end.
        for (int i = 0; i < Android.GOLDS.Length; i++)
        {
            buyIndex = i;
            if (needGold <= Android.GOLDS[buyIndex]) break;
        }

        // The tip is created with TouchTipOfBuyGold as its touch handler, which closes it on
        // Confirm or X. The listener added below sends the payment request on Confirm.
        FixedTip tip = InitTip(FixedTip.TipType.BuyGold, TouchTipOfBuyGold);
        tip.SetListener((GameObject go) =>
        {
            switch (go.name)
            {
                case "Confirm":
                    // The caller's action is added to onSuccess. For example, TouchTipOfUnlockWing
                    // passes a retry of its own Confirm, so the wing is bought again once the gold
                    // arrives. Cancel and fail both release the lock and clear isUpgrade and
                    // isPay, so later taps are accepted again.
                    AndroidLinker.me.onSuccess += success;
                    AndroidLinker.me.onCancel += () =>
                    {
                        me.resetLock();
                        me.isUpgrade = false;
                        AndroidLinker.me.isPay = false;
                    };
                    AndroidLinker.me.onFail += () =>
                    {
                        me.resetLock();
                        me.isUpgrade = false;
                        AndroidLinker.me.isPay = false;
                    };
                    AndroidLinker.me.SendMessage(msg[buyIndex]);
                    // resetLock is skipped while me.isLottery is set. Otherwise the click lock is
                    // released right after the request is sent.
                    if (!me.isLottery)
                    {
                        me.resetLock();
                    }
                    break;
            }
        });
        // Number shows the chosen pack's gold amount. Info fills a text entry with that pack's
        // GRMB value and gold amount.
        tip.Number = Android.GOLDS[buyIndex].ToString();
        tip.Info = gameText["购买金币", Android.GRMB[buyIndex], Android.GOLDS[buyIndex]];
        return tip;
    }

    /// <summary>
    /// Plays the click sound and forwards the button name. Code can then re-enter the string
    /// overload, as the gold-tip retry does, without a sound.
    /// </summary>
    void TouchTipOfUnlockWing(GameObject button)
    {
        Sound.PlaySound(Sound.BUTTON);
        TouchTipOfUnlockWing(button.name);
    }

    /// <summary>
    /// Buys the current Player.wingType with in-game money. If BuyWing fails, its out value
    /// priceOffset becomes the needGold of a gold tip, and a successful gold purchase calls this
    /// method again with the same name. Game speed is set to normal before either button is
    /// handled.
    /// </summary>
    void TouchTipOfUnlockWing(string buttonName)
    {
        if (AndroidLinker.me.isPay) return;

        MainScript.SetGameSpeed(MainScript.GS_NORMAL);
        switch (buttonName)
        {
            case "Confirm":
                int priceOffset;
                if (MainScript.BuyWing(Player.wingType, out priceOffset))
                {
                    InitTextTip(2, "解锁成功");
                    Sound.PlaySound(Sound.UNLOCK);
                    // Once the wing at index 3 is unlocked, Gift2Visible is cleared and saved at
                    // once.
                    if (Data.WingDatas[3].Unlock)
                    {
                        Record.Gift2Visible = false;
                        Record.Save();
                    }
                    // Refreshes the selected wing icon and its unlock mark from Data.WingDatas,
                    // then lowers the tip camera depth to 0 before the tip is freed.
                    TouchWingIcon(Player.wingType);
                    SetChooseWingIconUnlock(Player.wingType, Data.WingDatas[Player.wingType].Unlock, true);
                    Tip.RootCamera.depth = 0;
                    FreeTip(FixedTip.TipType.UnlockWing);
                }
                else
                {
                    // The unlock tip is freed with a callback that opens the gold tip, so the two
                    // tips are not handled together. The retry reuses buttonName, which is
                    // "Confirm" on this path.
                    FreeTip(FixedTip.TipType.UnlockWing, () =>
                    {
                        InitGoldTip(priceOffset, () => TouchTipOfUnlockWing(buttonName), null);
                    });
                }
                break;
            case "X":
                Tip.RootCamera.depth = 0;
                FreeTip(FixedTip.TipType.UnlockWing);
                break;
        }
    }

    /// <summary>
    /// Static handler for the quit tip. Unlike the others it has no isPay check. Quit closes the
    /// application, and X and Cancel only free the tip.
    /// </summary>
    static void TouchTipOfQuit(GameObject button)
    {
        Sound.PlaySound(Sound.BUTTON);
        switch (button.name)
        {
            case "Quit":
                Application.Quit();
                break;
            case "X":
            case "Cancel":
                FreeTip(FixedTip.TipType.Quit);
                break;
        }
    }

    /// <summary>
    /// Clears both clickScreen and keyBack before handling either button, so the next click passes
    /// the isLock check in OnButtonClick.
    /// </summary>
    static void TouchTipOfBuyGold(GameObject button)
    {
        if (AndroidLinker.me.isPay) return;

        Sound.PlaySound(Sound.BUTTON);
        me.clickScreen = false;
        me.keyBack = false;
        switch (button.name)
        {
            // Confirm only closes the tip here. The payment itself is sent by the listener that
            // InitGoldTip attaches.
            case "Confirm":
                FreeTip(FixedTip.TipType.BuyGold);
                Tip.RootCamera.depth = 0;
                break;
            case "X":
                // Closing with X gives control back to the player. Game speed is reset to normal only
                // during play, so menus keep their own speed.
                Player.CanControl = true;
                Player.IsControl = true;
                FreeTip(FixedTip.TipType.BuyGold);
                Tip.RootCamera.depth = 0;
                if (Scene.IsState(Scene.ST_PLAY))
                    MainScript.SetGameSpeed(MainScript.GS_NORMAL);
                break;
        }
    }

    /// <summary>
    /// Sells four skills for 40000 money. With enough money it pays, writes SkillNum and saves at
    /// once. Otherwise it opens a gold tip for the full price.
    /// </summary>
    void TouchTipOfBuySkill(GameObject button)
    {
        if (AndroidLinker.me.isPay) return;

        Sound.PlaySound(Sound.BUTTON);
        switch (button.name)
        {
            case "Confirm":
                int price = 40000;
                if (MainScript.HasMoney(price))
                {
                    MainScript.money -= price;
                    Player.skillNum += 4;
                    Record.Write(Record.Keys.SkillNum, Player.skillNum);
                    InitTextTip(FixedTip.TipType.TextTip, 2, "获得 4 个必杀。");
                    Record.Save();
                }
                else
                {
                    InitGoldTip(price, () =>
                    {
                        // Money is checked again after the gold arrives. If the pack still leaves
                        // money below 40000, nothing is bought, but Record.Save still runs.
                        if (MainScript.HasMoney(price))
                        {
                            MainScript.money -= price;
                            Player.skillNum += 4;
                            Record.Write(Record.Keys.SkillNum, Player.skillNum);
                            InitTextTip(FixedTip.TipType.TextTip, 2, "获得 4 个必杀。");
                        }
                        Record.Save();
                    }, null);
                }
                // The skill tip is freed on both paths, so when money is short the gold tip
                // replaces it.
                FreeTip(FixedTip.TipType.BuySkill);
                break;
            case "X":
                Tip.RootCamera.depth = 0;
                FreeTip(FixedTip.TipType.BuySkill);
                break;
        }
    }

    /// <summary>
    /// Sells four shields for 32000 money, with the same paying and saving steps as
    /// TouchTipOfBuySkill.
    /// </summary>
    void TouchTipOfBuyShield(GameObject button)
    {
        if (AndroidLinker.me.isPay) return;

        Sound.PlaySound(Sound.BUTTON);
        switch (button.name)
        {
            case "Confirm":
                int price = 32000;
                if (MainScript.HasMoney(price))
                {
                    MainScript.money -= price;
                    Player.shieldNum += 4;
                    Record.Write(Record.Keys.ShieldNum, Player.shieldNum);
                    InitTextTip(FixedTip.TipType.TextTip, 2, "获得 4 个护盾。");
                    Record.Save();
                }
                else
                {
                    InitGoldTip(price, () =>
                    {
                        MainScript.money -= price;
                        Player.shieldNum += 4;
                        Record.Write(Record.Keys.ShieldNum, Player.shieldNum);
                        InitTextTip(FixedTip.TipType.TextTip, 2, "获得 4 个护盾。");
                        Record.Save();
                    }, null);
                }
                FreeTip(FixedTip.TipType.BuyShield);
                break;
            case "X":
                FreeTip(FixedTip.TipType.BuyShield);
                break;
        }
    }

    /// <summary>
    /// Confirm asks AndroidLinker for the revive package. X turns the offer down and opens the
    /// plain revive tip instead.
    /// </summary>
    internal void TouchTipOfBuyRelivePackage(GameObject button)
    {
        if (AndroidLinker.me.isPay) return;

        Sound.PlaySound(Sound.BUTTON);
        switch (button.name)
        {
            case "Confirm":
                // On success the package tip closes and the game resumes at normal speed. The play
                // HUD then reloads its skill and shield counts from Player, since the purchase may
                // have changed them, and isPay is cleared for the next tap.
                AndroidLinker.me.onSuccess += () =>
                {
                    FreeTipRelive(FixedTip.TipType.BuyRelivePackage);
                    MainScript.SetGameSpeed(MainScript.GS_NORMAL);
                    SetPlaySkill(Player.skillNum);
                    SetPlayShield(Player.shieldNum);
                    AndroidLinker.me.isPay = false;
                };
                AndroidLinker.me.onCancel += () =>
                {
                    AndroidLinker.me.isPay = false;
                };
                AndroidLinker.me.onFail += () =>
                {
                    AndroidLinker.me.isPay = false;
                };
                AndroidLinker.me.SendMessage(4);
                break;
            case "X":
                FreeTipRelive(FixedTip.TipType.BuyRelivePackage);
                // The revive tip uses TouchTipOfBuyRelive as its handler. Its icon name counts
                // from 1, so planeType 0 gives "icon1".
                FixedTip tip = InitTipRelive(FixedTip.TipType.BuyRelive, TouchTipOfBuyRelive);
                tip.Info = gameText["立即复活", 2];
                tip.Icon = "icon" + (Player.planeType + 1);
                break;
        }
    }

    /// <summary>
    /// Closes the revive tip, calls Bring on the player's role, resumes normal speed and clears
    /// isPay so the tip handlers respond again.
    /// </summary>
    public void reLive()
    {
        FreeTipRelive(FixedTip.TipType.BuyRelive);
        MainScript.me.role.Bring();
        MainScript.SetGameSpeed(MainScript.GS_NORMAL);
        AndroidLinker.me.isPay = false;
    }

    public void TouchTipOfBuyRelive(GameObject button)
    {
        if (AndroidLinker.me.isPay) return;
        Sound.PlaySound(Sound.BUTTON);
        switch (button.name)
        {
            case "Confirm":
                // The success handler added here is empty. Only the fail and cancel handlers clear
                // isPay in this method.
                AndroidLinker.me.onSuccess += () =>
                {
                };
                AndroidLinker.me.onFail += () =>
                {
                    AndroidLinker.me.isPay = false;
                };
                AndroidLinker.me.onCancel += () =>
                {
                    AndroidLinker.me.isPay = false;
                };
                AndroidLinker.me.SendMessage(3);
                break;
            case "X":
                FreeTipRelive(FixedTip.TipType.BuyRelive);
                UIEffect(GameObject.Find(OBJ_PLAY), PanelEffectType.FadeOut, false);
                // Declining the revive ends the run. Play fades out, the next state is Statistics,
                // and the game is paused behind it.
                Scene.SetNextState(Scene.ST_STATISTICS);
                MainScript.SetGameSpeed(MainScript.GS_PAUSE);
                break;
        }
    }

    /// <summary>
    /// Upgrades the current plane to level 5. isUpgrade and clickScreen are set first, so both stay
    /// set until a handler or resetLock clears them.
    /// </summary>
    void TouchTipOfFullUpgrade(GameObject button)
    {
        if (AndroidLinker.me.isPay) return;
        Sound.PlaySound(Sound.BUTTON);
        switch (button.name)
        {
            case "Confirm":
                isUpgrade = true;
                clickScreen = true;
                // If money covers UpgradePriceOfCurrentToMax, the upgrade happens at once. During
                // play it goes through Player.Instance and the tip stays open. Elsewhere
                // UpgradePlaneLevel runs and the tip is freed.
                if (MainScript.HasMoney(Player.PlaneDat.UpgradePriceOfCurrentToMax))
                {
                    if (Scene.IsState(Scene.ST_PLAY))
                    {
                        Player.Instance.UpgradePlane(5, false);
                    }
                    else
                    {
                        UpgradePlaneLevel(Player.planeType, 5);
                        Tip.RootCamera.depth = 0;
                        FreeTip(FixedTip.TipType.FullUpgradePlane);
                    }
                }
                else
                {
                    // One message byte per plane type, picked by Player.planeType, so planeType
                    // has to be 0, 1 or 2 on this path.
                    byte[] msg = { 11, 12, 13 };
                    AndroidLinker.me.onSuccess += () =>
                    {
                        // Before the paid upgrade, money is credited with UpgradePriceOfUsed. The
                        // true third argument is passed to UpgradePlaneLevel only on this paid
                        // path.
                        MainScript.money += Player.PlaneDat.UpgradePriceOfUsed;
                        UpgradePlaneLevel(Player.planeType, 5, true);
                        Tip.RootCamera.depth = 0;
                        FreeTip(FixedTip.TipType.FullUpgradePlane);
                        Record.Save();
                        isUpgrade = false;
                    };
                    // Cancel and fail close the tip, clear isUpgrade and release the click lock,
                    // but they do not change isPay.
                    AndroidLinker.me.onCancel += () =>
                    {
                        Tip.RootCamera.depth = 0;
                        FreeTip(FixedTip.TipType.FullUpgradePlane);
                        isUpgrade = false;
                        me.resetLock();
                    };
                    AndroidLinker.me.onFail += () =>
                    {
                        Tip.RootCamera.depth = 0;
                        FreeTip(FixedTip.TipType.FullUpgradePlane);
                        isUpgrade = false;
                        me.resetLock();
                    };
                    AndroidLinker.me.SendMessage(msg[Player.planeType]);
                }
                break;
            case "X":
                Tip.RootCamera.depth = 0;
                FreeTip(FixedTip.TipType.FullUpgradePlane);
                break;
        }
    }

    void TouchTipOfUnlockWingByRMB(GameObject button)
    {
        Sound.PlaySound(Sound.BUTTON);
        TouchTipOfUnlockWingByRMB(button.name);
    }

    /// <summary>
    /// Confirm sends message 15 and does its work only in onSuccess. That handler plays the unlock
    /// sound, refreshes the selected wing icon from Data.WingDatas, closes the tip and shows a
    /// success text.
    /// </summary>
    void TouchTipOfUnlockWingByRMB(string button)
    {
        if (AndroidLinker.me.isPay) return;

        switch (button)
        {
            case "Confirm":
                AndroidLinker.me.onSuccess += () =>
                {
                    Sound.PlaySound(Sound.UNLOCK);
                    TouchWingIcon(Player.wingType);
                    SetChooseWingIconUnlock(Player.wingType, Data.WingDatas[Player.wingType].Unlock, true);
                    // Closing goes back through this method with "X", so it passes the isPay check
                    // at the top. The tip stays open if isPay is still set when onSuccess runs.
                    TouchTipOfUnlockWingByRMB("X");
                    InitTextTip(FixedTip.TipType.TextTip, 2, "解锁成功。");
                };
                AndroidLinker.me.SendMessage(15);
                break;
            case "X":
                Tip.RootCamera.depth = 0;
                FreeTip(FixedTip.TipType.UnlockPlaneByRMB);
                break;
        }
    }

    void TouchTipOfUnlockPlaneByRMB(GameObject button)
    {
        Sound.PlaySound(Sound.BUTTON);
        TouchTipOfUnlockPlaneByRMB(button.name);
    }

    /// <summary>
    /// Confirm sends message 14. On success it releases the dragged plane window if there is one,
    /// then closes the tip through the "X" path, which has the same isPay check.
    /// </summary>
    void TouchTipOfUnlockPlaneByRMB(string button)
    {
        if (AndroidLinker.me.isPay) return;

        switch (button)
        {
            case "Confirm":
                AndroidLinker.me.onSuccess += () =>
                {
                    if (dragWindow != null)
                    {
                        OnReleasedPlaneWindow(dragWindow);
                    }
                    Sound.PlaySound(Sound.UNLOCK);
                    TouchTipOfUnlockPlaneByRMB("X");
                    InitTextTip(FixedTip.TipType.TextTip, 2, "解锁成功。");
                };
                AndroidLinker.me.SendMessage(14);
                break;
            case "X":
                Tip.RootCamera.depth = 0;
                FreeTip(FixedTip.TipType.UnlockPlaneByRMB);
                break;
        }
    }

    void TouchTipOfUnlockPlane(GameObject button)
    {
        Sound.PlaySound(Sound.BUTTON);
        TouchTipOfUnlockPlane(button.name);
    }

    /// <summary>
    /// Buys Player.planeType with in-game money through MainScript.UnlockPlane. The price is read
    /// first so the success text can show it.
    /// </summary>
    void TouchTipOfUnlockPlane(string button)
    {
        if (AndroidLinker.me.isPay) return;

        switch (button)
        {
            case "Confirm":
                int price = Player.PlaneDat.Price;
                if (MainScript.UnlockPlane(Player.planeType))
                {
                    if (dragWindow != null)
                    {
                        OnReleasedPlaneWindow(dragWindow);
                    }
                    Sound.PlaySound(Sound.UNLOCK);
                    InitTextTip(FixedTip.TipType.TextTip, 2, gameText["战机解锁", price]);
                    TouchTipOfUnlockPlane("X");
                    Record.Save();
                }
                else
                {
                    // On failure the gold tip asks only for the shortfall. For example, a price of
                    // 30000 with money 12000 gives needGold 18000. Its success action retries
                    // "Confirm".
                    FreeTip(FixedTip.TipType.UnlockPlane, () => { InitGoldTip(price - MainScript.money, () => TouchTipOfUnlockPlane("Confirm"), null); });
                    // The tip camera depth is raised to 100 on this path, and the X path here sets
                    // it back to 0.
                    Tip.RootCamera.depth = 100;
                }
                break;
            case "X":
                Tip.RootCamera.depth = 0;
                FreeTip(FixedTip.TipType.UnlockPlane);
                break;
        }
    }

    /// <summary>
    /// Sends a click to the handler for the current Scene.state, without the lock handling of
    /// OnButtonClick. States with no case do nothing, and all clicks are ignored while a payment is
    /// pending.
    /// </summary>
    private void RouteButtonClick(GameObject button)
    {
        if (AndroidLinker.me.isPay) return;

        switch (Scene.state)
        {
            case Scene.ST_DAILY:
                TouchDaily(button); break;
            case Scene.ST_MENU:
                TouchMenu(button); break;
            case Scene.ST_CHOOSEPLANE:
                TouchPlane(button); break;
            case Scene.ST_CHOOSEWING:
                TouchWing(button); break;
            case Scene.ST_RANK: TouchRank(button); break;
            case Scene.ST_EQUIPMENT:
                // A Unity object converts to false when it is null or destroyed, so the equipment
                // handler gets only a live button.
                if (button)
                {
                    TouchEquipment(button);
                }
                break;
            case Scene.ST_LOTTERY:
                TouchLottery(button);
                break;
            case Scene.ST_SHOP:
                TouchShop(button);
                break;
            case Scene.ST_FLASHSALE:
                TouchFlashsale(button);
                break;
            case Scene.ST_GIFT:
            case Scene.ST_GIFT_FIRST:
                TouchGift(button);
                break;
            case Scene.ST_TREASURE:
                TouchTreasure(button);
                break;
            case Scene.ST_STATISTICS:
                TouchStatistics(button);
                break;
            case Scene.ST_RECORD:
                TouchRecord(button);
                break;
            case Scene.ST_RANKUP:
                TouchRankup(button);
                break;
            case Scene.ST_PLAY:
                TouchPlay(button);
                break;
            case Scene.ST_TESTDRIVE:
                TouchTestdrive(button);
                break;
            case Scene.ST_TESTDRIVEOVER:
                TouchTestDriveOver(button);
                break;
            case Scene.ST_MIDMENU:
                TouchMidmenu(button);
                break;
            case Scene.ST_ABOUT:
                TouchAbout();
                break;
        }
    }

    /// <summary>
    /// True while either lock flag is set. This makes OnButtonClick drop the click.
    /// </summary>
    bool isLock()
    {
        if (clickScreen || keyBack)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The main click entry. It drops clicks while a payment is pending or a lock is held, takes
    /// the clickScreen lock, and then dispatches by Scene.state like RouteButtonClick.
    /// </summary>
    void OnButtonClick(GameObject button)
    {
        if (AndroidLinker.me.isPay)
            return;
        if (isLock())
        {
            return;
        }
        // Setting clickScreen here makes isLock reject every further click until resetLock or a
        // handler clears it.
        if (!keyBack)
            clickScreen = true;
        switch (Scene.state)
        {
            case Scene.ST_DAILY:
                TouchDaily(button);
                break;
            case Scene.ST_MENU:
                // These four menu buttons release the lock before they are handled, so the menu
                // keeps taking clicks after them.
                if (button.name == "About" || button.name == "More" || button.name == "Charts" || button.name == "Music")
                {
                    resetLock();
                }
                TouchMenu(button);
                break;
            case Scene.ST_CHOOSEPLANE:
                TouchPlane(button);
                break;
            case Scene.ST_CHOOSEWING:
                TouchWing(button);
                break;
            case Scene.ST_RANK:
                TouchRank(button);
                break;
            case Scene.ST_EQUIPMENT:
                if (button)
                {
                    TouchEquipment(button);
                }
                break;
            case Scene.ST_LOTTERY:
                TouchLottery(button);
                break;
            case Scene.ST_SHOP:
                TouchShop(button);
                break;
            case Scene.ST_FLASHSALE:
                TouchFlashsale(button);
                break;
            case Scene.ST_GIFT:
            case Scene.ST_GIFT_FIRST:
                TouchGift(button);
                break;
            case Scene.ST_TREASURE:
                TouchTreasure(button);
                break;
            case Scene.ST_STATISTICS:
                TouchStatistics(button);
                break;
            case Scene.ST_RECORD:
                TouchRecord(button);
                break;
            case Scene.ST_RANKUP:
                TouchRankup(button);
                break;
            case Scene.ST_PLAY:
                TouchPlay(button);
                break;
            case Scene.ST_TESTDRIVE:
                // In test drive, any button not named "Button" clears the lock right away. Only
                // "Button" keeps clicks blocked.
                if (button.name != "Button")
                    clickScreen = false;
                TouchTestdrive(button);
                break;
            case Scene.ST_TESTDRIVEOVER:
                if (button.name != "Button")
                    clickScreen = false;
                TouchTestDriveOver(button);
                break;
            case Scene.ST_MIDMENU:
                TouchMidmenu(button);
                break;
            case Scene.ST_ABOUT:
                TouchAbout();
                break;
        }
    }

    /// <summary>
    /// Fades out the first active child of the background object and fades in the child called
    /// name. If that child is already the active one, nothing happens. If no child is active, the
    /// target is only faded in. name must match a child of the background object.
    /// </summary>
    private void ChangeScreenBackground(string name, PanelEffectType inside, PanelEffectType outside)
    {
        Transform trans = GameObject.Find(OBJ_BACKGROUND).transform;
        for (int i = 0; i < trans.childCount; i++)
        {
            GameObject o = trans.GetChild(i).gameObject;
            if (o.active)
            {
                if (o.name.Equals(name)) return;
                UIEffect(o, outside, false, false);
                break;
            }
        }

        UIEffect(trans.FindChild(name).gameObject, inside, true);
    }

    private void ChangeScreenBackground(ScreenBackground name, PanelEffectType inside, PanelEffectType outside)
    {
        // Turns the enum into its member name through string concatenation, so
        // ScreenBackground.Daily looks for a child named "Daily". Member names must match the
        // child object names.
        ChangeScreenBackground(name + string.Empty, inside, outside);
    }

    private void InitDaily()
    {
        // The movie plays before the daily check, with CancelOnInput letting a tap skip it.
        Handheld.PlayFullScreenMovie("0.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        DateTime dt = DateTime.Today;
        // If today's reward is already claimed, the daily screen is skipped and the menu comes
        // next.
        if (IsReceive(dt))
        {
            Scene.SetNextState(Scene.ST_MENU);
            return;
        }

        ChangeScreenBackground(ScreenBackground.Daily, PanelEffectType.BackgroundFadeIn, PanelEffectType.BackgroundFadeOut);
        UITweener ut = UIEffect(GameObject.Find(OBJ_DAILY), PanelEffectType.InStage3, true);

        // comboDay is the streak index and picks a cell in a grid of three columns: column
        // comboDay % 3, row comboDay / 3.
        int comboDay = GetReceiveComboDay(dt);
        CreateDailyIcons(comboDay);
        GameObject focus = GameObject.Find(OBJ_DAILY_FOCUS);
        GameObject newObj = GameObject.Find(OBJ_DAILY_NEW);

        EventDelegate.Add(ut.onFinished, () => { focus.animation.Play(); });

        // Only six icons exist, so on streak index 6 the focus frame is moved off-screen to (1000,
        // 1000). The new marker uses cell 7, which is column 1, row 2, and sits at (158, 259).
        if (comboDay == 6)
        {
            focus.transform.localPosition = new Vector3(1000, 1000, 0);
            newObj.transform.localPosition = new Vector3(35 + ((comboDay + 1) % 3) * 123, 585 - (comboDay + 1) / 3 * 163, 0);
        }
        else
        {
            // For example, comboDay 4 is column 1, row 1. This puts the focus at (243, 317) and
            // the new marker at (158, 422).
            focus.transform.localPosition = new Vector3(55 + (comboDay % 3) * 123 + 65, 561 - comboDay / 3 * 163 - 81, 0);
            newObj.transform.localPosition = new Vector3(35 + (comboDay % 3) * 123, 585 - comboDay / 3 * 163, 0);
        }

    }

    /// <summary>
    /// Any button in the daily state claims today's reward. It then slides the menu in and the
    /// daily panel out, destroying the panel when its tween ends.
    /// </summary>
    void TouchDaily(GameObject button)
    {
        Sound.PlaySound(Sound.BUTTON);
        Sound.PlaySound(Sound.SWISHIN);
        GetReceive(DateTime.Today);
        UIEffect(GameObject.Find(OBJ_MENU), PanelEffectType.InStage3, true);
        UITweener ut = UIEffect(GameObject.Find(OBJ_DAILY), PanelEffectType.OutStage3, false);
        EventDelegate.Add(ut.onFinished, () => { Destroy(GameObject.Find(OBJ_DAILY)); });
        Scene.SetNextState(Scene.ST_MENU);
    }

    /// <summary>
    /// Builds the six daily icons in a grid of three columns. The amounts in num match the rewards
    /// that GetReceive gives for streak indexes 0 to 5.
    /// </summary>
    void CreateDailyIcons(int comboDay)
    {
        int[] prefixInt = new int[]
        {
            15, 16, 15, 15, 15, 16
        };
        int[] num = new int[]
        {
            500, 1, 2000, 3000, 5000, 2
        };

        GameObject root = GameObject.Find(OBJ_DAILY_ICONS);
        GameObject dailyIcon = Resources.Load("Prefabs/UI/Daily/Icon") as GameObject;
        UIAtlas atlas = (Resources.Load("Prefabs/UI/Daily/Daily Atlas") as GameObject).GetComponent<UIAtlas>();

        GameObject go;
        UISprite sp;
        UINumber uin;
        int prefix;
        short n = 6; //数量
        short l = 3; // 行数

        for (int i = 0; i < n; i++)
        {
            go = Instantiate(dailyIcon) as GameObject;

            Transform t = go.transform;
            t.parent = root.transform;
            Element.ResetTransform(t);
            // Each icon is placed at (28 + column * 125, 595 - row * 167). For example, i = 4 sits
            // at (153, 428).
            t.localPosition = new Vector3(28 + (i % l) * 125, 595 - (i / l) * 167, 0);
            t = go.transform.FindChild("Mark");
            sp = t.GetComponent<UISprite>();

            // The mark stays visible only on icons before comboDay. With comboDay 2, for example,
            // icons 0 and 1 are marked.
            if (i >= comboDay)
                sp.enabled = false;

            prefix = prefixInt[i];
            sp = NGUITools.AddSprite(go, atlas, prefix.ToString());
            // Sprite "16" is drawn at 100 by 63 and the others at 68 by 86, both at the same
            // offset.
            if (prefix == 16)
            {
                sp.width = 100;
                sp.height = 63;
                sp.transform.localPosition = new Vector3(88, -77, 0);
            }
            else
            {
                sp.width = 68;
                sp.height = 86;
                sp.transform.localPosition = new Vector3(88, -77, 0);
            }

            sp.depth = 1;
            uin = NGUITools.AddWidget<UINumber>(go);
            uin.atlas = atlas;
            uin.Prefix = "s";
            uin.SetCustomFormater("x", "sx");
            uin.Margin = -2;
            uin.width = 19;
            uin.height = 34;
            // The amount is shown as text such as "x500", and the custom formatter maps the "x"
            // character to the "sx" sprite.
            uin.Number = "x" + num[i];
            uin.transform.localPosition = new Vector2(88, -120);
            uin.depth = 2;
        }
    }

    /// <summary>
    /// IMGUI form of the daily dialog, driven by the Index timers in indexs. The dialog grows with
    /// dialog.LackTime, and the menu state follows once it ends.
    /// </summary>
    private void DrawDaily()
    {
        GUI.skin = skin[2];

        Index dialog = indexs[UI_Stage];
        Index back = indexs[Daily_Frame];
        Index gift = indexs[Daily_RewardGold];

        tempRect = Element.GetRect(659 * dialog.LackTime(), 464 * dialog.LackTime(), 30, 444, 659, 464);
        GUI.Box(tempRect, string.Empty, "BG");

        dialog.ToChange(Time.deltaTime);
        if (dialog.IsEnd())
        {
            dialog.End();
            Scene.SetNextState(Scene.ST_MENU);
        }

        // Nothing below the frame is drawn unless the dialog reports IsBusy.
        if (!dialog.IsBusy()) return;

        GUI.Box(Element.GetRect(60, 409, 325, 88), string.Empty, "Title");

        int[] price = new int[5] { 500, 1000, 2000, 3000, 5000 };
        bool focusState;
        // One column per day up to back.focusLen, which reads the five-entry price array, so
        // focusLen must not be above 5. Days before back.focus get the "Already" mark.
        for (int i = 0; i < back.focusLen; i++)
        {
            focusState = (i == back.focus);
            tempRect = Element.GetRect(51 + 120 * i, 533, 137, 53);
            GUI.Box(tempRect, string.Empty, focusState ? "LightDayFrame" : "DarkDayFrame");
            GUI.Box(Element.GetRect(95 + 120 * i, 541, 77, 35), string.Empty, "Day" + (i + 1));

            tempRect = Element.GetRect(74 + 120 * i, 758, 103, 38);
            GUI.Box(tempRect, string.Empty, focusState ? "LightBottomFrame" : "DarkBottomFrame");
            const float n = 0.7058824f;
            tempRect = Element.GetRect(112 * n, 34 * n, tempRect);
            tempRect = Element.GetRect(tempRect.x, tempRect.y, 280 * n, 34 * n);

            Element.DrawDigit(price[i], tempRect, 0, "GoldNum");
            tempRect = Element.GetRect(181, 150, 51 + 120 * i, 586, 137, 172);
            GUI.Box(tempRect, string.Empty, "Gold" + (i + 1));
            tempRect = Element.GetRect(181, 150, tempRect);
            if (i < back.focus)
            {
                GUI.Box(tempRect, string.Empty, "Already");
            }

        }

        if (GUI.Button(Element.GetRect(600, 450, 56, 50), string.Empty, "X"))
        {
            dialog.SetLastDirection(false);
        }

        // The gold board is drawn with scale gift.LackTime and the same digit scale times 2.5.
        // When the gift timer is busy and not reversed, it waits 2 seconds and then reverses. When
        // it ends, the dialog closes.
        if (!gift.IsFeel())
        {
            float n = gift.LackTime();
            if (gift.IsLast)
            {
                GUI.BeginGroup(Element.GetRect(0, -1380 + planHeight * n, planWidth, planHeight));
            }
            else
            {
                GUI.BeginGroup(Element.GetRect(0, -100, planWidth, planHeight));
            }

            tempRect = Element.GetRect(376, 125, Element.fullRect);
            tempRect = Element.GetScaleRect(n, tempRect);
            GUI.Box(tempRect, string.Empty, "GoldBoard");

            tempRect = Element.GetScaleRect(n, 250, 587, 77, 77);
            GUI.Box(tempRect, string.Empty, "GoldIcon");

            float m = 0.7058824f * 2.5f * n;
            tempRect = Element.GetRect(112 * m, 34 * m, 416, 630, 0, 0);
            tempRect = Element.GetRect(tempRect.x, tempRect.y, 280 * m, 34 * m);
            Element.DrawDigit(price[back.focus], tempRect, 0, "GoldNum");
            GUI.EndGroup();

            if (gift.IsBusy() && !gift.IsLast)
            {
                gift.Wait(2f);
                gift.SetLastDirection(false);
            }
        }
        else if (gift.IsEnd())
        {
            gift.End();
            dialog.SetLastDirection(false);
        }

        DateTime dt = DateTime.Today;
        // When today is claimed, the receive button is drawn as a plain box, so it can't be
        // pressed again.
        if (IsReceive(dt))
        {
            GUI.Box(Element.GetRect(209, 824, 304, 111), string.Empty, "ButtonReceiveNan");
        }
        else if (GUI.Button(Element.GetRect(209, 824, 304, 111), string.Empty, "ButtonReceive"))
        {
            GetReceive(dt);
            gift.SetDirection(true);
        }

        gift.ToChange(Time.deltaTime);
    }

    /// <summary>
    /// Gives the reward for the current streak index and shows its text. It then stores the next
    /// index, where 6 wraps to 0, and marks today as received. For example, index 6 gives gold,
    /// skills and shields, and stores 0.
    /// </summary>
    void GetReceive(DateTime nowTime)
    {
        DateTime yesterday = DateTime.Today;
        int comboDay = GetReceiveComboDay(yesterday);

        string str = string.Empty;
        switch (comboDay)
        {
            case 0:
                MainScript.money += 500;
                str = "领取成功!金币+500";
                break;
            case 1:
                Player.skillNum += 1;
                Player.shieldNum += 1;
                str = "领取成功!必杀+1,护盾+1";
                break;
            case 2:
                MainScript.money += 2000;
                str = "领取成功!金币+2000";
                break;
            case 3:
                MainScript.money += 3000;
                str = "领取成功!金币+3000";
                break;
            case 4:
                MainScript.money += 5000;
                str = "领取成功!金币+5000";
                break;
            case 5:
                Player.skillNum += 2;
                Player.shieldNum += 2;
                str = "领取成功!必杀+2,护盾+2";
                break;
            case 6:
                MainScript.money += 2000;
                Player.skillNum += 2;
                Player.shieldNum += 2;
                str = "金币+2000,必杀+2,护盾+2";
                break;
        }
        InitTextTip(FixedTip.TipType.TextTip, 2, str);

        comboDay++;
        PlayerPrefs.SetInt("Daily|ComboDay", comboDay == 7 ? 0 : comboDay);
        // The key is built from the date's string form, so it follows the current culture's date
        // format. IsReceive has to build its keys the same way.
        PlayerPrefs.SetString("Daily|" + yesterday, "Received");
        Record.Save();
    }

    bool IsReceive(DateTime dateTime)
    {
        // Any non-empty stored value counts as received. The default is null, so a missing key
        // reads as not received.
        return !string.IsNullOrEmpty(PlayerPrefs.GetString("Daily|" + dateTime, null));
    }

    /// <summary>
    /// If yesterday was claimed, the stored streak continues. If not, the streak restarts at 0, or
    /// reads 1 when today alone was claimed, which matches what GetReceive stores after a first
    /// claim.
    /// </summary>
    int GetReceiveComboDay(DateTime dateTime)
    {
        DateTime yesterday = dateTime.AddDays(-1);
        return IsReceive(yesterday) ? PlayerPrefs.GetInt("Daily|ComboDay", 0) : (IsReceive(dateTime) ? 1 : 0);
    }

    /// <summary>
    /// Shows the menu background and menu panel, then fills menuMotion by platform. Platform 1 gets
    /// seven entries, and every other platform gets two.
    /// </summary>
    internal void InitMenu()
    {
        ChangeScreenBackground(ScreenBackground.Menu, PanelEffectType.BackgroundFadeIn, PanelEffectType.BackgroundFadeOut);
        GameObject.Find(OBJ_MENU).SetActiveRecursively(true);

        //初始化运动
        switch (platform)
        {
            case 1:
                menuMotion = new int[] { 0, 6, 1, 2, 3, 5, 4 };
                break;
            default:
                menuMotion = new int[] { 0, 6 };
                break;
        }

        InitChoose();


        bool openBossModeTip = false;
        Record.Read(Record.Keys.OpenBossModeTip, ref openBossModeTip, false);
    }

    /// <summary>
    /// Clears menuMotion and cancels pending Invoke calls of the two light effects. The name
    /// strings must match the method names below.
    /// </summary>
    internal void FreeMenu()
    {
        menuMotion = null;
        CancelInvoke("MenuLeftEffect");
        CancelInvoke("MenuRightEffect");
    }

    /// <summary>
    /// Loads the left light prefab, makes an instance and passes it to Tools.Reset with the main
    /// camera's transform.
    /// </summary>
    private void MenuLeftEffect()
    {
        UnityEngine.Object original = Resources.Load("Prefabs/UI/Effect/Menu Left Light");
        GameObject o = Instantiate(original) as GameObject;
        Tools.Reset(o.transform, Camera.main.transform);
    }

    private void MenuRightEffect()
    {
        UnityEngine.Object original = Resources.Load("Prefabs/UI/Effect/Menu Right Light");
        GameObject o = Instantiate(original) as GameObject;
        Tools.Reset(o.transform, Camera.main.transform);
    }

    /// <summary>
    /// Loads the Record UI, slides it in with InStage4 and sets the next state to the record
    /// screen.
    /// </summary>
    private void newrecord()
    {
        GameObject o = LoadUI("Record");
        UIEffect(o, PanelEffectType.InStage4, true);
        Scene.SetNextState(Scene.ST_RECORD);
    }
}
