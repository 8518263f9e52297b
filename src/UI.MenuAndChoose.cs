/*
 * Handles the main menu, the setup sliders, lazy loading of NGUI panels, and the wing and plane
 * choose screens of the UI. Menu touches pick a game mode and call Scene.SetNextState before
 * freeing the menu. InitChoose then dispatches on Scene.state to InitPlane, InitWing or InitRank.
 * Wing buttons pass through wingWizardTouch into TouchWing(string). Plane upgrades chain tween
 * callbacks that end in Player.Instance.UpgradePlane and Record.Save. The methods share
 * selectedPlane and selectedWing (-1 means none chosen yet), dragWindow, tempButton, the cached
 * player and the static Player.wingType.
 */
using System;
using UnityEngine;

/// <summary>
/// UI
/// </summary>
public partial class UI : GameContraler {

    //菜单触摸事件
    void TouchMenu(GameObject gameObject) {
        // The button sound plays for every touched object, including names that match no case and
        // so do nothing else.
        Sound.PlaySound(Sound.BUTTON);
        switch (gameObject.name) {
            case "Start":
                Sound.PlaySound(Sound.SWISHOUT);
                // Start swaps to the rank background, slides the menu out and brings the
                // countdown, gold and rank panels in, all before Record.Load and the mode change.
                ChangeScreenBackground(UI.ScreenBackground.Rank, PanelEffectType.BackgroundFadeIn, PanelEffectType.BackgroundFadeOut);
                UIEffect(GameObject.Find(OBJ_MENU), PanelEffectType.OutStage3, false);
                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.InStage3, true);
                Record.Load();
                Game.GameMode = Game.GameModeEnum.StoryMode;
                //教学界面
                if (Teach.IsFirstTeaching()) {
                    // On the first run the teaching flow forces rank 0 and plane 0 and goes
                    // straight to play, skipping the rank screen.
                    MainScript.gameRank = 0;
                    Player.planeType = 0;
                    Scene.SetNextState(Scene.ST_PLAY);
                }
                else {
                    Scene.SetNextState(Scene.ST_RANK);
                }
                FreeMenu();
                break;
            case "Charts":
                Android.ShowRank();
                break;
            case "Music":
                // Music and sound are each inverted from their own flag, so if the two flags
                // differ before the toggle they still differ after it.
                Sound.SetMusic(!Sound.openMusic);
                Sound.SetSound(!Sound.openSound);
                break;
            case "About":
                showAbout();
                // About switches state at once with SetState rather than SetNextState. About and
                // More call resetLock, while Start frees the menu instead.
                Scene.SetState(Scene.ST_ABOUT);
                resetLock();
                break;
            case "More":
                AndroidLinker.MoreGame();
                resetLock();
                break;
        }
    }


    public GameObject LoadUI(string name) {
        // Uses the default paths, so LoadUI("X") looks for "UI Root (3D)/Global/X" and otherwise
        // loads the prefab "NGUI/X".
        return LoadUI(name, "UI Root (3D)/Global/", "NGUI/");
    }

    public GameObject LoadUI(string name, string scenePath, string prefabPath) {
        // An instance already in the scene is returned as is, so repeated calls do not create
        // duplicates.
        GameObject go = GameObject.Find(scenePath + name);
        if (go) {
            return go;
        }

        UnityEngine.Object panel = Resources.Load(prefabPath + name);
        /**
         * 处理scenePath的结尾如果为“/”的情况。
         * 为了减少一些逻辑上的判断简单起见。
         */
        string parentScenePath = scenePath.LastIndexOf('/') == (scenePath.Length - 1) ? scenePath.Substring(0, scenePath.Length - 1) : scenePath;
        // The trailing slash has already been trimmed here, so "UI Root (3D)/Global/" becomes "UI
        // Root (3D)/Global". A path without a trailing slash is used unchanged.
        GameObject menu = GameObject.Find(parentScenePath);
        if (!menu) {
            // The prefab is already loaded when this throws, but nothing has been instantiated
            // yet.
            throw new System.Exception("LoadUI Miss a gameObject of scenePath! scenePath = " + parentScenePath);
        }

        go = NGUITools.AddChild(menu, panel as GameObject);
        // Renaming the child to the bare name lets the Find at the top of this method locate it on
        // the next call.
        go.name = name;

        return go;
    }

    //菜单触摸事件
    void TouchMenu(int index) {
        // A negative index means no item was hit, so the touch is ignored.
        if (index < 0) {
            return;
        }
        // The switch is on the action code stored in menuMotion at that index, not on the index
        // itself. Code 0 is story mode like "Start", but without teaching it goes to plane choice
        // instead of the rank screen.
        switch (menuMotion[index]) {
            case 0:
                Record.Load();
                Game.GameMode = Game.GameModeEnum.StoryMode;
                //教学界面
                if (Teach.IsFirstTeaching()) {
                    MainScript.gameRank = 0;
                    Player.planeType = 0;
                    Scene.SetNextState(Scene.ST_PLAY);
                }
                else {
                    Scene.SetNextState(Scene.ST_CHOOSEPLANE);
                }
                FreeMenu();
                break;
            case 6:
                // Challenge mode shows pay point 0 instead when both CanSendMessage(0) and
                // ranks[8].IsPlayed hold. In that case the mode and state are left unchanged and
                // the menu is not freed.
                if (AndroidLinker.CanSendMessage(0) && MainScript.ranks[8].IsPlayed) {
                    ShowPaypoint(0);
                }
                else {
                    Record.Load();
                    guiTxs["Title"].gameObject.active = false;
                    Game.GameMode = Game.GameModeEnum.ChallengeMode;
                    Scene.SetNextState(Scene.ST_CHOOSEPLANE);
                    FreeMenu();
                }
                break;
            case 1:
                Scene.SetNextState(Scene.ST_SETUP);
                FreeMenu();
                break;
            case 2:
                // Codes 2 and 5, and any unlisted code, only rebuild the menu. The default returns
                // instead of breaking, which has the same effect.
                InitMenu();
                break;
            case 3:
                Scene.SetNextState(Scene.ST_HELP);
                FreeMenu();
                break;
            case 5:
                InitMenu();
                break;
            default:
                InitMenu();
                return;
        }
    }

    //设置
    void DrawSetup() {
        // Immediate-mode GUI, so it must run in each GUI pass. Rects inside the group are offset
        // by (4,189).
        GUI.skin = skin[3];
        GUI.BeginGroup(new Rect(4, 189, 700, 790), string.Empty, "BG");
        GUI.Box(new Rect(130, 245, 138, 42), string.Empty, "MusicText");
        GUI.Box(new Rect(106, 294, 520, 59), string.Empty, "SliderBG");
        // Each slider writes straight into the volume field as a 0..100 value, so changes apply
        // while dragging and Confirm does not need to commit them.
        Sound.volumeMusic = GUI.HorizontalSlider(new Rect(106, 294, 520, 59), Sound.volumeMusic, 0, 100, "SliderBG", "Thumb");
        GUI.Box(new Rect(130, 401, 138, 42), string.Empty, "MusicText");
        GUI.Box(new Rect(106, 450, 520, 59), string.Empty, "SliderBG");
        Sound.volumeSound = GUI.HorizontalSlider(new Rect(106, 450, 520, 59), Sound.volumeSound, 0, 100, "SliderBG", "Thumb");
        if (GUI.Button(new Rect(185, 675, 271, 82), string.Empty, "Confirm")) {
            // GUI.Button returns true only in the pass where the click lands, so this schedules
            // the menu state once.
            Scene.SetNextState(Scene.ST_MENU);
        }
        GUI.EndGroup();

    }

    void InitChoose() {
        // timeScale is reset to 1 so the choose screens animate even if play left it changed.
        // dragWindow is cleared so an old screen's window is not kept.
        Time.timeScale = 1.0f;
        dragWindow = null;

        Sound.PlayMusic(1);

        // Any state other than these three gets only the music change.
        switch (Scene.state) {
            case Scene.ST_CHOOSEPLANE:
                InitPlane();
                break;
            case Scene.ST_CHOOSEWING:
                InitWing();
                break;
            case Scene.ST_RANK:
                InitRank();
                break;
        }
    }

    //获得滚动窗口当前的下标
    int GetIndexWithMiddle(int index, int max) {
        // Centers an index around zero using integer division: with max 4, -(3)/2 is -1, so index
        // 0 maps to -1 and index 3 maps to 2. With max 5, index 0 maps to -2.
        return -(max - 1) / 2 + index;
    }

    void EnablePlayer() {
        // The Player is found once, after Data.LoadAll, and cached in player for later calls.
        if (!player) {
            Data.LoadAll();
            player = FindObjectOfType(typeof(Player)) as Player;
            player.enabled = true;
        }
        // ReloadBody gets true when the selected plane and the previewed plane differ.
        player.ReloadBody(!(selectedPlane == previewPlane));
        Player.IsAttack = true;
    }

    void DisablePlayer() {
        Player.IsControl = false;
        // Assumes EnablePlayer has already cached player; otherwise player is null here.
        player.enabled = false;
        player.Disable(false, false, true);
    }

    void DrawGem() {
        GUI.Box(Element.GetRect(219, 13, 77, 77), string.Empty, "GoldIcon");
        Element.DrawDigit(MainScript.money, Element.GetRect(296, 34, 280, 37), 0, "GoldNum");
    }



    #region ChooseWing
    void InitWing() {

        // On first entry selectedWing is -1, so it takes Player.wingType clamped to 0..4.
        if (!HasSelectedWing) {
            selectedWing = Mathf.Clamp(Player.wingType, 0, 4);
        }

        int wingId = this.selectedWing;
        // TouchWingIcon sets Player.wingType and the wing panel before EnablePlayer reloads the
        // body.
        Player.Instance.UpdateWeaponLevel();
        TouchWingIcon(wingId);
        EnablePlayer();

        // The player is tweened toward (0,30,9), and then a second tween toward (0,30,7) is set up
        // from the current position.
        TweenPosition tp = Tools.AddComponent<TweenPosition>(Player.Instance.gameObject);
        tp.from = Player.Instance.transform.position;
        tp.to = new Vector3(0, 30, 9);
        UIEffect_ChooseWing();

        tp = Tools.AddComponent<TweenPosition>(Player.Instance.gameObject);
        tp.from = Player.Instance.transform.position;
        tp.to = new Vector3(0, 30, 7);
        Player.Instance.ChangeWings(Player.wingType);
        // Every wing's lock mask is set without animation from its Unlock flag.
        for (int i = 0; i < Data.WingDatas.Length; i++) {
            SetChooseWingIconUnlock(i, Data.WingDatas[i].Unlock, false);
        }

        InitFlashsaleDate();
        UpdateCountdownMini();

        showWizard();

        if (!IsFlashsaleDate()) {
            // Outside flash sale dates the sale button's collider is turned off so it cannot be
            // tapped. Unlike InitPlane, this lookup is not null-checked.
            GameObject.Find(OBJ_WING_PUBLIC_TOP_FLASHSALE).collider.enabled = false;
        }

        UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
        UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
    }

    void UpdateWingProperty() {
        PlaneData planeDat = Player.PlaneDat;
        WingData wingDat = Player.WingDat;
        GameObject temp = GameObject.Find("UI Root (3D)/Global Panel/Choose Wing/Panel/Property/Atk");
        // Each base bar maps the stat into 0.368..1: for Atk at half of ATK_MAX, 0.5*0.632+0.368
        // gives 0.684.
        temp.GetComponent<UISprite>().fillAmount = planeDat.Atk * 1f / PlaneData.ATK_MAX * 0.632f + 0.368f;
        GameObject temp2 = GameObject.Find("UI Root (3D)/Global Panel/Choose Wing/Panel/Property/Atk/Add");
        // The Add overlay is stat*(1+ratio)*0.5/max: for Atk equal to ATK_MAX with a ratio of 0.2,
        // it gives 0.6.
        temp2.GetComponent<UISprite>().fillAmount = (planeDat.Atk * (1 + wingDat.AtkRatio)) * 0.5f / PlaneData.ATK_MAX;

        temp = GameObject.Find("UI Root (3D)/Global Panel/Choose Wing/Panel/Property/Def");
        temp.GetComponent<UISprite>().fillAmount = planeDat.Dep * 1f / PlaneData.DEP_MAX * 0.632f + 0.368f;
        temp2 = GameObject.Find("UI Root (3D)/Global Panel/Choose Wing/Panel/Property/Def/Add");
        temp2.GetComponent<UISprite>().fillAmount = (planeDat.Dep * (1 + wingDat.AtkRatio)) * 0.5f / PlaneData.DEP_MAX;

        temp = GameObject.Find("UI Root (3D)/Global Panel/Choose Wing/Panel/Property/Hp");
        temp.GetComponent<UISprite>().fillAmount = planeDat.Hp * 1f / PlaneData.HP_MAX * 0.632f + 0.368f;
        temp2 = GameObject.Find("UI Root (3D)/Global Panel/Choose Wing/Panel/Property/Hp/Add");
        temp2.GetComponent<UISprite>().fillAmount = (planeDat.Hp * (1 + wingDat.AtkRatio)) * 0.5f / PlaneData.HP_MAX;
    }

    void SetChooseWingIconUnlock(int wingId, bool unlock, bool anmt) {
        // The frame is found by "Frame " plus the id, and its "Not Buy" child is the lock mask.
        GameObject frame = GameObject.Find("UI Root (3D)/Global Panel/Choose Wing/Panel/Content/Frames/Frame " + wingId);
        GameObject buyMask = frame.transform.FindChild("Not Buy").gameObject;
        // With animation, a 0 to 1 scale tween is played in reverse after 0.5 s, so the mask
        // shrinks away but stays active. Without animation, the mask is shown exactly when the
        // wing is locked.
        if (unlock && anmt) {
            TweenScale ts = NGUITools.AddMissingComponent<TweenScale>(buyMask);
            ts.from = UnityEngine.Vector3.zero;
            ts.to = UnityEngine.Vector3.one;
            ts.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringOneIn);
            ts.duration = 0.5f;
            ts.delay = 0.5f;
            ts.ResetToBeginning();
            ts.PlayReverse();
        }else {
            buyMask.SetActiveRecursively(!unlock);
        }
    }

    void UIEffect_ChooseWing() {
        UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.InStage3, true);
    }

    void FreeChooseWing() {
        dragWindow = null;
    }

    void TouchWingIcon(int id) {
        // Writes wingType even for locked wings. TouchWing later restores selectedWing if the wing
        // is still locked.
        Player.wingType = id;
        WingData wingDat = Player.WingDat;
        Player.Instance.ChangeWings(Player.wingType);

        tempGo = GameObject.Find(OBJ_WING_FOCUS);
        // Focus x is 62.5 + 90*id, so id 2 sits at 242.5.
        tempGo.transform.localPosition = new UnityEngine.Vector3(62.5f + 90 * (id), 317f);
        tempGo.animation.Play();

        UILabel label = GameObject.Find(OBJ_WING_INFO).GetComponent<UILabel>();
        // The score bonus line is followed by the description keyed by "僚机描述" plus the id.
        label.text = gameText["积分加成", wingDat.Score] + "\n" + gameText["僚机描述" + id];
        if (wingDat.Unlock) {
            // Alpha 0 hides the unlock overlay for owned wings. Locked wings show it together with
            // the price.
            GameObject.Find(OBJ_WING_UNLOCK).GetComponent<UISprite>().alpha = 0;
        }else {
            GameObject.Find(OBJ_WING_UNLOCK).GetComponent<UISprite>().alpha = 1;
            SetUINumber(OBJ_WING_UNLOCK_PRICE, wingDat.Price);
        }

        // Sprite names are 1-based: id 0 uses "name1".
        SetUISprite(OBJ_WING_NAME, "name" + (id + 1));

        // The star count is id+1: id 0 gives "*" and id 3 gives "****".
        string levelText = "*";
        for (int i = 0; i < id; i++) {
            levelText += "*";
        }
        SetUINumber(OBJ_WING_LEVEL, levelText);

        UpdateWingProperty();
    }
    bool wingWizardTouch(string name) {

        // Always returns true, so wing buttons are never blocked. It only closes the wizard if
        // that wizard is showing.
        if (MainScript.playerWizardWingToggle) {
            closeWingWizard();
        }
        return true;
    }

    void closeWingWizard() {
        // The guard makes repeat calls no-ops. The done flag is set before Record.Save so it gets
        // persisted.
        if (!MainScript.playerWizardWingToggle) {
            return;
        }
        hideWizardInWing();
        MainScript.playerWizardWingToggle = false;
        MainScript.playerWizardWing = true;

        Record.Save();
    }

    void closePlaneWizard() {
        if (!MainScript.playerWizardPlaneToggle) {
            return;
        }
        hideWizardInPlane();
        // The plane wizard also clears showOnce.
        showOnce = false;
        MainScript.playerWizardPlaneToggle = false;
        MainScript.playerWizardPlane = true;

        Record.Save();
    }

    void TouchWing(GameObject button) {
        // Button sound, then dispatch on the button's name.
        if (wingWizardTouch(button.name)) {
            Sound.PlaySound(Sound.BUTTON);
            TouchWing(button.name);
        }
    }

    void TouchWing(string buttonName) {
        switch (buttonName) {
            case "Flash Sale":
                if (!IsFlashsaleDate()) {
                    break;
                }

                // A locked current wing reverts to the last confirmed selectedWing; an unlocked
                // one becomes the new selectedWing.
                if (!Player.WingDat.Unlock) {
                    Player.wingType = selectedWing;
                } else {
                    selectedWing = Player.wingType;
                }

                // This re-reads the wing after the revert, so the unlock prompt appears only when
                // the restored wing is also locked.
                if(!Player.WingDat.Unlock) {
                    TouchWing("Unlock");
                    break;
                }

                FreeChooseWing();
                UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.OutStage3, false);
                UIEffect(GameObject.Find(OBJ_FLASHSALE), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                // The player is disabled before the state change, as in every exit branch below.
                DisablePlayer();

                Scene.SetNextState(Scene.ST_FLASHSALE);
                break;
            case "Shop":
                if (!Player.WingDat.Unlock) {
                    Player.wingType = selectedWing;
                } else {
                    selectedWing = Player.wingType;
                }

                if(!Player.WingDat.Unlock) {
                    TouchWing("Unlock");
                    break;
                }

                FreeChooseWing();
                UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.OutStage3, false);
                DisablePlayer();
                UIEffect(GameObject.Find(OBJ_SHOP), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                Scene.SetNextState(Scene.ST_SHOP);
                break;
            case "X":
                if (!Player.WingDat.Unlock) {
                    Player.wingType = selectedWing;
                } else {
                    selectedWing = Player.wingType;
                }

                if(!Player.WingDat.Unlock) {
                    TouchWing("Unlock");
                    break;
                }

                FreeChooseWing();
                UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.OutStage3, false);
                UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                DisablePlayer();
                // X and Next both save and go to the rank screen. Next has no unlock check, so it
                // leaves even when the restored wing is locked.
                Record.Save();
                Scene.SetNextState(Scene.ST_RANK);
                break;

            case "Next":
                if (!Player.WingDat.Unlock) {
                    Player.wingType = selectedWing;
                } else {
                    selectedWing = Player.wingType;
                }

                FreeChooseWing();
                UIEffect(GameObject.Find(OBJ_WING), PanelEffectType.OutStage3, false);
                UIEffect(GameObject.Find(OBJ_RANK), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
                UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);
                DisablePlayer();
                Record.Save();

                Scene.SetNextState(Scene.ST_RANK);
                break;
            case "Unlock":
                // Reads Data.WingDatas directly and returns early for an owned wing.
                WingData wingDat = Data.WingDatas[Player.wingType];
                if(wingDat.Unlock) {
                    return;
                }
                // Raises the tip camera's depth so the tip draws above the choose screen.
                Tip.RootCamera.depth = 100;
                FixedTip fixedTip;
                // Wing 4, when gold is short, gets a separate tip type with a fixed price text.
                // Every other locked wing gets the standard tip showing its price.
                if (Player.wingType==4 && !MainScript.HasMoney(wingDat.Price)) {
                    fixedTip = InitTip(FixedTip.TipType.UnlockPlaneByRMB, TouchTipOfUnlockWingByRMB);
                    fixedTip.Number = wingDat.Price.ToString();
                    fixedTip.Info = gameText["人民币解锁僚机"];
                    fixedTip.Price = "20";
                }else {
                    fixedTip = InitTip(FixedTip.TipType.UnlockWing, TouchTipOfUnlockWing);
                    fixedTip.Number = wingDat.Price.ToString();
                    fixedTip.Info = gameText["解锁僚机", wingDat.Price];
                }


                // Icon names are 1-based, like the name sprites.
                fixedTip.Icon = "lj"+(1+Player.wingType);
                break;
            default:
                clickScreen = false;
                // Wing buttons are identified by their last character only: "Wing 3" gives 3. A
                // name that does not end in a digit makes Convert.ToInt32 throw. Tapping the
                // current wing does nothing.
                int temp = Convert.ToInt32(buttonName.Substring(buttonName.Length - 1));
                if (temp == Player.wingType) {
                    return;
                }
                TouchWingIcon(temp);
                break;
        }
    }
    #endregion

    #region ChoosePlane
    ///<summary>
    ///是否已经选择飞机
    ///<summary>
    bool HasSelectedPlane {
        get {
            // -1 is the "not chosen" sentinel, also used by HasSelectedWing.
            return !(selectedPlane == -1);
        }
    }
    ///<summary>
    ///是否已经选择僚机
    ///<summary>
    bool HasSelectedWing {
        get {
            return !(selectedWing == -1);
        }
    }

    void InitPlane() {
        if (!HasSelectedPlane) {
            // Plane ids are clamped to 0..3. The preview starts on the selection.
            selectedPlane = Mathf.Clamp(Player.planeType, 0, 3);
        }

        previewPlane = selectedPlane;

        // The flag is cleared first so only the first entry subscribes UpdateRankMoney to onMoney.
        // Later calls would otherwise add duplicate handlers.
        if (isStartPlane) {
            isStartPlane = false;
            GameObject.Find(OBJ_GOLD).SetActiveRecursively(true);
            GameObject.Find(OBJ_COUNTDOWN_MINI).SetActiveRecursively(true);
            UpdateRankMoney();
            MainScript.onMoney += UpdateRankMoney;
            UIEffect(GameObject.Find(OBJ_COUNTDOWN_MINI), PanelEffectType.InStage3, true);
            UIEffect(GameObject.Find(OBJ_GOLD), PanelEffectType.InStage3, true);

            InitFlashsaleDate();
            UpdateCountdownMini();
        }

        int planeId = this.selectedPlane;

        Index index = new Index(0, 0, 2, 0f, 0.3f, true, true);
        index.focus = planeId;
        index.next = planeId;
        Rect rect = new Rect(0, 150, planWidth, 850);
        dragWindow = new Window(index, rect, rect, 740, 600, null);

        GameObject.Find(OBJ_PLANE).SetActiveRecursively(true);
        ChangeScreenBackground(UI.ScreenBackground.Rank, PanelEffectType.BackgroundFadeIn, PanelEffectType.BackgroundFadeOut);

        // A new Plane Groups instance is made on each call and destroyed in FreeChoosePlane, so
        // the two must pair up or copies accumulate.
        UnityEngine.Object groups = Resources.Load("Prefabs/UI/Choose/Plane Groups");
        planeGroups = Instantiate(groups) as GameObject;
        planeGroups.name = OBJ_PLANE_GROUPS;
        
        dragWindow.dragWindowHandler += OnDragPlaneWindow;
        dragWindow.changeWindowHandler += OnReleasedPlaneWindow;
        SetPlaneName(Player.planeType);
        SetPlaneLevel(PlaneData.GetInstance(Player.planeType).Upgrade);

        if (Scene.LastState != Scene.ST_RANK) {
            // Unless the previous state was the rank screen, the release handler runs once to
            // apply the starting window position.
            OnReleasedPlaneWindow(dragWindow);
        }

        if (MainScript.enableFlashGift && !Data.WingDatas[4].Unlock && !IsFlashsaleDate()) {
            // The gift effect shows only when flash gift is enabled, wing 4 is locked and no sale
            // is running.
            me.SetGiftEffect();
        }

        if (!IsFlashsaleDate()) {
            print(OBJ_PLANE_PUBLIC_TOP_FLASHSALE);
            GameObject go = GameObject.Find(OBJ_PLANE_PUBLIC_TOP_FLASHSALE);
            if (go) {
                go.collider.enabled = false;
            }
        }
        showWizard();
    }

    void FreeChoosePlane() {
        dragWindow = null;
        // Also drops dragWindow, so its drag and release handlers stop being reached through it.
        Destroy(planeGroups);
    }

    ///<summary>
    ///升级指定飞机的等级
    ///<param name="planeType">飞机编号</param>
    ///<param name="targetLv">目标级别</param>
    ///<summary>
    void UpgradePlaneLevel(int planeType, int targetLv) {
        // Paid upgrade; the three-argument form takes isFree.
        UpgradePlaneLevel(planeType, targetLv, false);
    }
    void UpgradePlaneLevel(int planeType, int targetLv, bool isFree) {
        GameObject effectHalo = GameObject.Find(OBJ_PLANE_HALO);
        // Step one puts the halo at (240,550), scales it 0 to 1 and fades alpha 0.5 to 1.
        // AddMissingComponent reuses tweens already on the halo.
        effectHalo.transform.localPosition = new Vector3(240f, 550f, 0f);
        TweenScale ts = NGUITools.AddMissingComponent<TweenScale>(effectHalo);
        ts.from = Vector3.zero;
        ts.to = Vector3.one;
        ts.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringOneIn);
        ts.duration = 1f;
        ts.ResetToBeginning();
        ts.PlayForward();
        TweenAlpha ta = NGUITools.AddMissingComponent<TweenAlpha>(effectHalo);
        ta.from = 0.5f;
        ta.to = 1f;
        ta.duration = 1f;
        ta.ResetToBeginning();
        ta.PlayForward();

        TweenTime tt = NGUITools.AddMissingComponent<TweenTime>(effectHalo);
        tt.duration = 0.1f;
        tt.ResetToBeginning();
        tt.PlayForward();
        // The 0.1 s timer finishes before the 1 s tweens. Its one-shot callback then restarts the
        // same ts and ta as step two: the halo moves to (240,325), scales back to 0 and fades to
        // 0.5.
        EventDelegate.Add(tt.onFinished, delegate() {
            ///第一步置顶结束
            TweenPosition haloTP = NGUITools.AddMissingComponent<TweenPosition>(effectHalo);
            haloTP.from = effectHalo.transform.localPosition;
            haloTP.to = new Vector3(240f, 325f, 0f);
            haloTP.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);
            haloTP.duration = 1f;
            haloTP.ResetToBeginning();
            haloTP.PlayForward();

            ts.from = Vector3.one;
            ts.to = Vector3.zero;
            ts.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);
            ts.duration = 1f;
            ts.ResetToBeginning();
            ts.PlayForward();

            ta.from = 1f;
            ta.to = 0.5f;
            ta.duration = 1f;
            ta.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);
            ta.ResetToBeginning();
            ta.PlayForward();

            // When the step-two alpha tween ends, the level bar animation starts, so the bar moves
            // only after the halo has gone.
            EventDelegate.Add(ta.onFinished, delegate() {
                ///第二步结束
                ///刷新
                UpgradePlaneBarEffect(planeType, targetLv, isFree);

            }, true);

        }, true);

    }

    void UpgradePlaneBarEffect(int planeType, int targetLv, bool isFree) {
        GameObject bar = GameObject.Find(OBJ_PLANE_LEVEL);
        GameObject haloBar = GameObject.Find(OBJ_PLANE_LEVEL_HALO);
        UISprite barSprite = bar.GetComponent<UISprite>();
        UISprite haloSprite = haloBar.GetComponent<UISprite>();
        float barFillAmount = barSprite.fillAmount;
        // The fill is tweened linearly over 0.3 s from its current value to targetLv/5: for
        // targetLv 3, that is 0.6.
        float targetFillAmount = targetLv / 5f;
        TweenTime tt = NGUITools.AddMissingComponent<TweenTime>(bar);
        tt.duration = 0.3f;
        tt.onUpdate = delegate(float time, bool isfinished) {
            barSprite.fillAmount = barFillAmount + (targetFillAmount - barFillAmount) * time;
            haloSprite.fillAmount = barSprite.fillAmount;
        };

        // Clears the input flags, unlocks the window and re-enables tempButton, stored by
        // TouchPlane. UpgradePlane runs before SetPlaneLevel so the bars read the upgraded stats,
        // and the result is saved.
        EventDelegate.Add(tt.onFinished, delegate() {
            isUpgrade = false;
            clickScreen = false;
            keyBack = false;
            if (dragWindow != null) {
                dragWindow.islock = false;
            }
            tempButton.collider.enabled = true;
            Player.Instance.UpgradePlane(targetLv, false, isFree);
            UpdatePlaneInfo(Player.planeType);
            Record.Save();
            SetPlaneLevel(targetLv);
        }, true);
        tt.ResetToBeginning();
        tt.PlayForward();
    }

    /// <summary>
    ///设置飞机名称显示 
    /// </summary>
    /// <param name="planeType">飞机编号</param>
    void SetPlaneName(int planeType) {
        GameObject imageName = GameObject.Find(OBJ_PLANE_NAME);
        GameObject imageNameAlpha = GameObject.Find(OBJ_PLANE_NAMEAlPHA);
        UISprite a = imageName.GetComponent<UISprite>();
        UISprite b = imageNameAlpha.GetComponent<UISprite>();
        // Sprite names are indexed by plane id into three entries.
        string[] names = new string[] { "火羽凤凰", "冰尘新星", "雷霄战神" };
        a.spriteName = names[planeType];
        b.spriteName = names[planeType];
        // The name fades in while its alpha copy fades out.
        UIEffect(imageName, PanelEffectType.FadeIn, true);
        UIEffect(imageNameAlpha, PanelEffectType.FadeOut, false);
    }

    /// <summary>
    ///设置飞机等级 
    /// </summary>
    /// <param name="level">飞机等级</param>
    void SetPlaneLevel(float level) {

        GameObject haloBar = GameObject.Find(OBJ_PLANE_LEVEL_HALO);
        GameObject bar = GameObject.Find(OBJ_PLANE_LEVEL);


        // The level bar is level/UPGRADE_MAX. Stat bars divide by fixed 140, 60 and 545, then map
        // into 0.368..1: Atk 70 gives 0.684.
        float amount = level / PlaneData.UPGRADE_MAX;
        UISprite sprite = bar.GetComponent<UISprite>();
        sprite.fillAmount = amount;
        haloBar.GetComponent<UISprite>().fillAmount = amount;

        PlaneData planeData = Player.PlaneDat;
        UnityEngine.GameObject bar_atk = UnityEngine.GameObject.Find(OBJ_PLANE_ATK);
        amount = planeData.Atk / 140f;
        bar_atk.GetComponent<UISprite>().fillAmount = amount * 0.632f + 0.368f;

        UnityEngine.GameObject bar_def = UnityEngine.GameObject.Find(OBJ_PLANE_DEF);
        amount = planeData.Dep / 60f;
        bar_def.GetComponent<UISprite>().fillAmount = amount * 0.632f + 0.368f;

        UnityEngine.GameObject bar_hp = UnityEngine.GameObject.Find(OBJ_PLANE_HP);
        amount = planeData.Hp / 545f;
        bar_hp.GetComponent<UISprite>().fillAmount = amount * 0.632f + 0.368f;
    }

    bool wizardPlaneTouch(string name) {
        // While the plane wizard is on, only "Upgrade" passes; any other button calls resetLock
        // and is dropped. Outside the wizard every button passes.
        bool isRtn = false;

        if (MainScript.playerWizardPlaneToggle) {
            if (name == "Upgrade") {
                isRtn = true;
            } else {
                resetLock();
            }
        } else {
            isRtn = true;
        }
        return isRtn;
    }

    void TouchPlane(GameObject button) {
        if (wizardPlaneTouch(button.name)) {
            // Kept so the upgrade bar callback can re-enable this button's collider.
            tempButton = button;
            TouchPlane(button.name);
        }
    }
    #endregion
}
