/*
 * Part of the UI class that holds the fixed data its other parts work from: skin indexes, full
 * scene-hierarchy paths for the menu, plane, wing, rank, shop, lottery, gift, daily, statistics
 * and in-play panels, byte keys for animation and motion slots, and the fields that carry UI
 * state. Many fields are static, so UI.me, the scale factors, the score display and flags such as
 * killcnt, isBoom and isAngerOn have one value shared by every UI instance and, where public,
 * reachable from other classes. The only logic shown is ScreenLock, which reads and writes the
 * depth of the UIPanel on the object fetched as Screen Lock: depth 100 counts as locked and -100
 * as unlocked.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public partial class UI : GameContraler {
    //Skin
    public const byte SKIN_FIRST = 0;
    /// <summary>
    /// Four consecutive byte values, 0 through 3, named by order; they are public, so code outside
    /// UI can use the same numbers.
    /// </summary>
    public const byte SKIN_SECOND = 1;
    public const byte SKIN_THIRD = 2;
    public const byte SKIN_FOURTH = 3;

    //Global
    const string OBJ_GLOBAL = "UI Root (3D)/Global";
    /// <summary>
    /// Each string spells the whole path from UI Root (3D) rather than being built from a parent
    /// constant, so renaming or moving one object in the hierarchy means editing every string that
    /// contains it; Choose Plane, for example, appears in over twenty of them.
    /// </summary>
    const string OBJ_SCREENLOCK = "UI Root (3D)/Global/Screen Lock";
    const string OBJ_BACKGROUND = "UI Root (3D)/Global Panel/Back Ground";
    const string OBJ_MENU = "UI Root (3D)/Global Panel/Menu Panel";
    const string OBJ_ABOUT = "UI Root (3D)/Global Panel/About";

    /// <summary>
    /// A different object from OBJ_MASK further down: this one sits under Global Panel, that one
    /// under Global, so the two names must not be swapped.
    /// </summary>
    const string OBJ_MASK_WIZARD = "UI Root (3D)/Global Panel/Mask";

    const string OBJ_AIRCRAFT = "UI Root (3D)/Global Panel/Menu Panel/Panel/Menu Aircraft";
    const string OBJ_CHOOSE = "UI Root (3D)/Global Panel/Choose Panel";
    const string OBJ_PLANE = "UI Root (3D)/Global Panel/Choose Plane";
    const string OBJ_PLANE_PUBLIC_TOP_FLASHSALE = "UI Root (3D)/Global Panel/Choose Plane/Content/Panel/Buttons/Flash Sale";
    const string OBJ_PLANE_HALO = "UI Root (3D)/Global Panel/Choose Plane/Panel/Halo";
    const string OBJ_PLANE_LEVEL = "UI Root (3D)/Global Panel/Choose Plane/Panel/Level";
    const string OBJ_PLANE_LEVEL_HALO = "UI Root (3D)/Global Panel/Choose Plane/Panel/Level/Halo";
    const string OBJ_PLANE_GROUPS_POSITION = "UI Root (3D)/Global Panel/Choose Plane/Choose Center/Plane Groups Position";
    /// <summary>
    /// Unlike its neighbours this is a bare object name with no path, so it does not locate
    /// anything from the scene root on its own; the path of the place it sits under is
    /// OBJ_PLANE_GROUPS_POSITION.
    /// </summary>
    const string OBJ_PLANE_GROUPS = "Plane Groups";
    const string OBJ_PLANE_ATK = "UI Root (3D)/Global Panel/Choose Plane/Panel/Properties/Attack";
    const string OBJ_PLANE_DEF = "UI Root (3D)/Global Panel/Choose Plane/Panel/Properties/Defense";
    const string OBJ_PLANE_HP = "UI Root (3D)/Global Panel/Choose Plane/Panel/Properties/Hp";
    const string OBJ_PLANE_NAME = "UI Root (3D)/Global Panel/Choose Plane/Panel/Name/Name";
    const string OBJ_PLANE_NAMEAlPHA = "UI Root (3D)/Global Panel/Choose Plane/Panel/Name/Name Alpha";
    const string OBJ_PLANE_UNLOCK = "UI Root (3D)/Global Panel/Choose Plane/Panel/Buttons/Unlock";
    const string OBJ_PLANE_UPGRADE = "UI Root (3D)/Global Panel/Choose Plane/Panel/Buttons/Upgrade";
    const string OBJ_PLANE_FULL = "UI Root (3D)/Global Panel/Choose Plane/Panel/Buttons/Full";
    const string OBJ_PLANE_INFO = "UI Root (3D)/Global Panel/Choose Plane/Panel/Info";
    const string OBJ_PLANE_INDEXS = "UI Root (3D)/Global Panel/Choose Plane/Panel/Indexs";
    const string OBJ_PLANE_LOCK = "UI Root (3D)/Global Panel/Choose Plane/Panel/Lock";
    const string OBJ_PLANE_GOLD = "UI Root (3D)/Global Panel/Choose Plane/Panel/Gold";
    const string OBJ_PLANE_NUMBER = "UI Root (3D)/Global Panel/Choose Plane/Panel/Gold Number";
    const string OBJ_PLANE_INFOMAX = "UI Root (3D)/Global Panel/Choose Plane/Panel/Info Max";
    const string OBJ_PLANE_WIZARD = "UI Root (3D)/Global Panel/Choose Plane/Panel/W";
    const string OBJ_WING = "UI Root (3D)/Global Panel/Choose Wing";
    const string OBJ_WING_PUBLIC_TOP_FLASHSALE = "UI Root (3D)/Global Panel/Choose Wing/Content/Panel/Buttons/Flash Sale";
    const string OBJ_WING_FRAMES = "UI Root (3D)/Global Panel/Choose Wing/Panel/Content/Frames";
    const string OBJ_WING_UNLOCK = "UI Root (3D)/Global Panel/Choose Wing/Panel/Unlock Frame";
    const string OBJ_WING_UNLOCK_PRICE = "UI Root (3D)/Global Panel/Choose Wing/Panel/Unlock Frame/Price";
    const string OBJ_WING_PROPERTY = "UI Root (3D)/Global Panel/Choose Wing/Panel/Property";
    const string OBJ_WING_BUTTONS = "UI Root (3D)/Global Panel/Choose Wing/Panel/Buttons";
    const string OBJ_WING_INFO = "UI Root (3D)/Global Panel/Choose Wing/Panel/Info";
    const string OBJ_WING_NAME = "UI Root (3D)/Global Panel/Choose Wing/Panel/Name";
    const string OBJ_WING_LEVEL = "UI Root (3D)/Global Panel/Choose Wing/Panel/Level";
    const string OBJ_WING_FOCUS = "UI Root (3D)/Global Panel/Choose Wing/Panel/Focus";
    const string OBJ_WING_WIZARD = "UI Root (3D)/Global Panel/Choose Wing/Panel/W";
    const string OBJ_RANK = "UI Root (3D)/Global Panel/Choose Rank";
    const string OBJ_RANK_PRIVATE = "UI Root (3D)/Global Panel/Choose Rank/Private";
    const string OBJ_RANK_FIRSIGIFT = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/Buttons/First Gift";
    const string OBJ_RANK_GIFT = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/Buttons/Gift";
    const string OBJ_RANK_PUBLIC = "UI Root (3D)/Global Panel/Choose Rank/Public";
    const string OBJ_RANK_PUBLIC_BOTTOM = "UI Root (3D)/Global Panel/Choose Rank/Public/Bottom";
    const string OBJ_RANK_PUBLIC_TOP = "UI Root (3D)/Global Panel/Choose Rank/Public/Content";
    const string OBJ_RANK_PUBLIC_TOP_FLASHSALE = "UI Root (3D)/Global Panel/Choose Rank/Public/Content/Panel/Buttons/Flash Sale";
    /// <summary>
    /// This button lives under Global/Flash Sale, while the *_PUBLIC_TOP_FLASHSALE constants point
    /// at separate Flash Sale buttons inside the plane, wing, rank, lottery and shop panels.
    /// </summary>
    const string OBJ_FLASHSALE_BT = "UI Root (3D)/Global/Flash Sale/Panel/Button";
    const string OBJ_RANK_FOCUS = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/Focus";
    const string OBJ_RANK_START = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/Start";
    const string OBJ_RANK_SV = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/Scroll View";
    const string OBJ_RANK_UIGrid = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/Scroll View/UIGrid";
    const string OBJ_RANK_BORDER = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/Scroll ViewBoss Border";
    const string OBJ_RANK_WIZARD = "UI Root (3D)/Global Panel/Choose Rank/Private/Panel/W";
    const string OBJ_EQUIP = "UI Root (3D)/Global/Equipment";
    const string OBJ_EQUIP_PLANE = "UI Root (3D)/Global/Equipment/Panel/Frame/Plane";
    const string OBJ_EQUIP_NAME = "UI Root (3D)/Global/Equipment/Panel/Frame/Name";
    const string OBJ_EQUIP_LEVEL = "UI Root (3D)/Global/Equipment/Panel/Frame/Level";
    const string OBJ_EQUIP_PROPERTY = "UI Root (3D)/Global/Equipment/Panel/Frame/Property";
    const string OBJ_EQUIP_SHIELD = "UI Root (3D)/Global/Equipment/Panel/Frame/ShieldNumber";
    const string OBJ_EQUIP_SKILL = "UI Root (3D)/Global/Equipment/Panel/Frame/SkillNumber";
    const string OBJ_EQUIP_WINGICON = "UI Root (3D)/Global/Equipment/Panel/Frame/WingIcon";
    const string OBJ_EQUIP_WINGLEVEL = "UI Root (3D)/Global/Equipment/Panel/Frame/WingLevel";
    const string OBJ_EQUIP_WINGNAME = "UI Root (3D)/Global/Equipment/Panel/Frame/WingName";
    const string OBJ_GOLD = "UI Root (3D)/Global/Gold";
    const string OBJ_GOLD_NUMBER = "UI Root (3D)/Global/Gold/Panel/Gold";
    const string OBJ_LOTTERY = "UI Root (3D)/Global Panel/Lottery";
    const string OBJ_LOTTERY_FOCUS = "UI Root (3D)/Global Panel/Lottery/Panel/Circle/Focus";
    const string OBJ_LOTTERY_PUBLIC_TOP_FLASHSALE = "UI Root (3D)/Global Panel/Lottery/Panel/Content/Panel/Buttons/Flash Sale";
    const string OBJ_LOTTERY_TURNTABLE = "UI Root (3D)/Global Panel/Lottery/Panel/Circle/Turntable";
    const string OBJ_LOTTERY_BUTTONS_FREE = "UI Root (3D)/Global Panel/Lottery/Panel/Buttons/Free Lottery";
    const string OBJ_LOTTERY_BUTTONS_FREE_NUMBER = "UI Root (3D)/Global Panel/Lottery/Panel/Buttons/Free Lottery/Number";
    const string OBJ_SHOP = "UI Root (3D)/Global Panel/Shop";
    const string OBJ_SHOP_PUBLIC_TOP_FLASHSALE = "UI Root (3D)/Global Panel/Shop/Panel/Content/Panel/Buttons/Flash Sale";
    const string OBJ_SHOP_LEFTGIFT = "UI Root (3D)/Global Panel/Shop/Panel/Gift Left";
    const string OBJ_SHOP_LEFTGIFT_SELLOUT = "UI Root (3D)/Global Panel/Shop/Panel/Gift Left/Sellout";
    const string OBJ_SHOP_LEFTGIFT_BUTTON = "UI Root (3D)/Global Panel/Shop/Panel/Gift Left/Button";
    const string OBJ_SHOP_RIGHTGIFT = "UI Root (3D)/Global Panel/Shop/Panel/Gift Right";
    const string OBJ_SHOP_RIGHTGIFT_BUTTON = "UI Root (3D)/Global Panel/Shop/Panel/Gift Right/Button";
    const string OBJ_SHOP_RIGHTGIFT_SELLOUT = "UI Root (3D)/Global Panel/Shop/Panel/Gift Right/Sellout";
    const string OBJ_SHOP_SKILL_NUMBER = "UI Root (3D)/Global Panel/Shop/Panel/Form Top/Number";
    const string OBJ_SHOP_SHIELD_NUMBER = "UI Root (3D)/Global Panel/Shop/Panel/Form Bottom/Number";
    const string OBJ_GIFT = "UI Root (3D)/Global/Gift";
    const string OBJ_GIFT_TITLE = "UI Root (3D)/Global/Gift/Panel/Title";
    const string OBJ_GIFT_GOLD_NUMBER = "UI Root (3D)/Global/Gift/Panel/Icon 0/Number";
    const string OBJ_GIFT_SHIELD_NUMBER = "UI Root (3D)/Global/Gift/Panel/Icon 1/Number";
    const string OBJ_GIFT_SKILL_NUMBER = "UI Root (3D)/Global/Gift/Panel/Icon 2/Number";
    const string OBJ_FG = "UI Root (3D)/Global/First Gift";
    const string OBJ_FG_TITLE = "UI Root (3D)/Global/First Gift/Panel/Title";
    const string OBJ_FG_BUTTON = "UI Root (3D)/Global/First Gift/Panel/Button";
    const string OBJ_FG_GOLD_NUMBER = "UI Root (3D)/Global/First Gift/Panel/Icon 0/Number";
    const string OBJ_FG_SHIELD_NUMBER = "UI Root (3D)/Global/First Gift/Panel/Icon 1/Number";
    const string OBJ_FG_SKILL_NUMBER = "UI Root (3D)/Global/First Gift/Panel/Icon 2/Number";
    const string OBJ_FLASHSALE = "UI Root (3D)/Global/Flash Sale";
    const string OBJ_COUNTDOWN_MINI = "UI Root (3D)/Global/Countdown Mini";
    const string OBJ_DAILY = "UI Root (3D)/Global Panel/Daily Panel";
    const string OBJ_DAILY_BG = "UI Root (3D)/Global Panel/Daily Panel/Panel/BG";
    const string OBJ_DAILY_CONTENT = "UI Root (3D)/Global Panel/Daily Panel/Panel/Content";
    const string OBJ_DAILY_ICONS = "UI Root (3D)/Global Panel/Daily Panel/Panel/Content/Icons";
    const string OBJ_DAILY_FOCUS = "UI Root (3D)/Global Panel/Daily Panel/Panel/Content/Focus";
    const string OBJ_DAILY_NEW = "UI Root (3D)/Global Panel/Daily Panel/Panel/Content/New";
    const string OBJ_TREASURE = "UI Root (3D)/Global/Treasure";
    const string OBJ_TREASURE_FOCUS = "UI Root (3D)/Global/Treasure/Panel/Focus";
    const string OBJ_TREASURE_BUTTON = "UI Root (3D)/Global/Treasure/Panel/Button";
    const string OBJ_STATISTICS = "UI Root (3D)/Global/Statistics";
    const string OBJ_STATISTICS_TITLE = "UI Root (3D)/Global/Statistics/Panel/Title";
    const string OBJ_STATISTICS_LABELS = "UI Root (3D)/Global/Statistics/Panel/Labels";
    const string OBJ_STATISTICS_INFO = "UI Root (3D)/Global/Statistics/Panel/Info";
    const string OBJ_STATISTICS_WIZARD1 = "UI Root (3D)/Global/Statistics/Panel/Buttons/Wizard1";
    const string OBJ_STATISTICS_WIZARD2 = "UI Root (3D)/Global/Statistics/Panel/Buttons/Wizard2";
    const string OBJ_STATISTICS_WIZARD3 = "UI Root (3D)/Global/Statistics/Panel/Buttons/Wizard3";
    const string OBJ_RECORD = "UI Root (3D)/Global/Record";
    const string OBJ_RECORD_NUMBER = "UI Root (3D)/Global/Record/Panel/Frame/Number";
    /// <summary>
    /// Public, like OBJ_PLAY_ANGER, so other classes can use this path; most other path constants
    /// here have no modifier and are private to UI.
    /// </summary>
    public const string OBJ_PLAY = "UI Root (3D)/Global/Play";
    const string OBJ_PLAY_ICON = "UI Root (3D)/Global/Play/Panel/Icon";
    /// <summary>
    /// These button names contain Chinese characters; the strings must match the scene object names
    /// character for character, so keep them exactly as written.
    /// </summary>
    const string OBJ_PLAY_SHIELD = "UI Root (3D)/Global/Play/Panel/Button 盾";
    const string OBJ_PLAY_SHIELD_HALO = "UI Root (3D)/Global/Play/Panel/Button 盾/Halo";
    const string OBJ_PLAY_SKILL = "UI Root (3D)/Global/Play/Panel/Button 必杀";
    const string OBJ_PLAY_SKILL_HALO = "UI Root (3D)/Global/Play/Panel/Button 必杀/Halo";
    public const string OBJ_PLAY_ANGER = "UI Root (3D)/Global/Play/Panel/Button 狂暴";
    /// <summary>
    /// The anger button's glow points at a child named RMask, not Halo as the shield and skill
    /// buttons use, so renaming children by analogy would break this path.
    /// </summary>
    const string OBJ_PLAY_ANGER_HALO = "UI Root (3D)/Global/Play/Panel/Button 狂暴/RMask";
    const string OBJ_PLAY_ANGER_SHADOW = "UI Root (3D)/Global/Play/Panel/Button 狂暴/Shadow";
    const string OBJ_PLAY_ANGER_ARCS = "UI Root (3D)/Global/Play/Panel/Button 狂暴/Arcs";
    const string OBJ_COUNTDOWN = "UI Root (3D)/Global/Countdown";
    const string OBJ_TESTDRIVE = "UI Root (3D)/Global/TestDrive";
    const string OBJ_TESTDRIVE_OLD = "UI Root (3D)/Global/TestDrive/Panel/ProOld";
    const string OBJ_TESTDRIVE_NEW = "UI Root (3D)/Global/TestDrive/Panel/ProNew";
    const string OBJ_TESTDRIVEOVER = "UI Root (3D)/Global/TestDriveEnd";
    const string OBJ_TESTDRIVE_ICON = "UI Root (3D)/Global/TestDrive/Panel/Icon1";
    const string OBJ_WIN = "UI Root (3D)/Global/Win";
    const string OBJ_WIN_CENTER = "UI Root (3D)/Global/Win/Panel/Win Text/Center";
    const string OBJ_WIN_HALO = "UI Root (3D)/Global/Win/Panel/Win Text Halo";
    const string OBJ_BOSSNAME = "UI Root (3D)/Global/BossName";
    const string OBJ_BOSSNAME_LABEL = "UI Root (3D)/Global/BossName/Panel/Label";
    const string OBJ_ANGERADD = "UI Root (3D)/Global/AngerAdd";
    const string OBJ_ANGERADD_TEXTS = "UI Root (3D)/Global/AngerAdd/Panel/Texts";
    const string OBJ_ANGERADD_TEXTS_MID = "UI Root (3D)/Global/AngerAdd/Panel/Texts/Mid";
    const string OBJ_ANGERINTO = "UI Root (3D)/Global/AngerInto";
    const string OBJ_ANGERINTO_TITLE_HALO = "UI Root (3D)/Global/AngerInto/Panel/Sprite/Sprite";
    const string OBJ_READY = "UI Root (3D)/Global/Ready";
    const string OBJ_GO = "UI Root (3D)/Global/Go";
    const string OBJ_MASK = "UI Root (3D)/Global/Mask";
    const string OBJ_SF = "UI Root (3D)/Global/ScreenFlash";
    const string OBJ_SF_WHITE = "UI Root (3D)/Global/ScreenFlash/White";
    const string OBJ_SF_WL = "UI Root (3D)/Global/ScreenFlash/White Line";
    const string OBJ_BOSSHP = "UI Root (3D)/Global/BossHp";
    const string OBJ_BOSSHP_HALO = "UI Root (3D)/Global/BossHp/Panel/Boss Hp Title";
    const string OBJ_COMBO = "UI Root (3D)/Global/Play/Panel/Combo";
    const string OBJ_COMBO_POWER_BAR = "UI Root (3D)/Global/Play/Panel/Combo/Bar BG/Bar";
    const string OBJ_COMBO_POWER_HALO = "UI Root (3D)/Global/Play/Panel/Combo/Bar BG/Halo";
	const string OBJ_MIDMENU = "UI Root (3D)/Global/Midmenu";
	const string OBJ_MIDMENU_GIFT = "UI Root (3D)/Global/Midmenu/Panel/BG/Icon1";
	const string OBJ_MIDMENU_MUSIC = "UI Root (3D)/Global/Midmenu/Panel/BG/Left/0";
	const string OBJ_MIDMENU_SOUND = "UI Root (3D)/Global/Midmenu/Panel/BG/Left/1";
	const string OBJ_MIDMENU_PANEL = "UI Root (3D)/Global/Midmenu/Panel";
	const string OBJ_MIDMENU_BG = "UI Root (3D)/Global/Midmenu/Panel/BG";
	const string OBJ_MIDMENU_LEFT = "UI Root (3D)/Global/Midmenu/Panel/BG/Left";
	const string OBJ_MIDMENU_BOTTOM = "UI Root (3D)/Global/Midmenu/Panel/BG/Bottom";

    /// <summary>
    /// Created once when the class is first initialised and shared by every UI instance because it
    /// is static.
    /// </summary>
    static ResourceLoader resourceLoader = new ResourceLoader();
    public static UI me;//全局变量，UI GameObject
    public static GameText gameText;//对应GameText
    /// <summary>
    /// Starts at 0; being static, any value written later is seen by all code reading UI.platform.
    /// </summary>
    public static byte platform = 0;//平台
    public GUISkin[] skin;
    private static Index[] indexs;
    private static Index eyesIndex;
    private static Index eyesIndex2;
    /// <summary>
    /// Static and public, so these three scale values are shared with other classes rather than
    /// kept per UI instance.
    /// </summary>
    public static float autoScaleWidth;//自动宽度调整比例
    public static float autoScaleHeight;//自动高度调整比例
    public static Vector3 autoScale;

    /// <summary>
    /// Internal, so other classes in the same assembly can read and add GUITexture entries, while
    /// uiObjects below is private to UI.
    /// </summary>
    internal Dictionary<string, GUITexture> guiTxs = new Dictionary<string, GUITexture>();//GUITexture字典
    Dictionary<string, GameObject> uiObjects = new Dictionary<string, GameObject>();//GameObject字典

    float time;
    bool keyBack;
    public bool clickScreen;//当点击屏幕时
    int isGUI = 1;//当前GUI，从 1 开始：OnGUI 成对调用（先布局后事件），只在事件（含重绘）时绘制
    float shockTime = 0;//抖动时间
    float shockRange = 0;//抖动范围
    /// <summary>
    /// Starts at zero, so no shake displacement applies until a shake sets it.
    /// </summary>
    Vector2 shockOffset = new Vector2(0, 0);//抖动偏移
    /// <summary>
    /// The shake rectangle starts at the full planWidth by planHeight design resolution, so the
    /// shaken area covers the screen.
    /// </summary>
    Rect shockRect = new Rect(0f, 0f, planWidth, planHeight);

    static Texture2D colorTexture;
    static Tip tip;
    bool isTextTip;
    bool isTip;//是否有提示消息

    /// <summary>
    /// Starts empty rather than null, so it can be read or added to before anything fills it.
    /// </summary>
    private List<FixedTip.TipType> openTips = new List<FixedTip.TipType>();//提示消息列表

    /// <summary>
    /// Three slots, matching TOP_TIP 0, TOP_TIPWAIT 1 and TOP_MIDMENU 2; TOP_321GO has the same
    /// value 2 as TOP_MIDMENU, so both names refer to the third slot.
    /// </summary>
    static Index[] topindexs = new Index[3];
    const byte TOP_TIP = 0;
    const byte TOP_TIPWAIT = 1;
    const byte TOP_MIDMENU = 2;
    const byte TOP_321GO = 2;

    Index shouzhi = new Index(0f, 1f, -1f, 1f);

    const byte Daily_Frame = 0;
    const byte Daily_RewardGold = 1;

    /// <summary>
    /// These three are public statics, so their values are shared with other classes and stay as
    /// they are across UI instances until some code writes them again.
    /// </summary>
    public static int killcnt = 0;
    public static bool isBoom = false;
    public static bool isAngerOn = false;

    const byte Pay_Stage = 0;

    /// <summary>
    /// Eight consecutive keys, 0 through 7, so any array indexed by them needs at least eight
    /// entries.
    /// </summary>
    const byte Menu_Title = 0;
    const byte Menu_Plane2Right = 1;
    const byte Menu_Plane2Left = 2;
    const byte Menu_Options = 3;
    const byte Menu_PlaneLeave = 4;
    const byte Menu_Other = 5;
    const byte Menu_Frame = 6;
    const byte Menu_Line = 7;
    /// <summary>
    /// Static and not initialised here, so it stays null until some code assigns it.
    /// </summary>
    static int[] menuMotion;

    AnimationCurve tempCurve;
    Rect tempRect;

    static Window dragWindow;
    static Player player;
    /// <summary>
    /// Both are const, which is why the shockRect initializer above can use them although they are
    /// declared below it; the design canvas is 720 by 1280, and 720 / 1280 = 0.5625, a 9:16
    /// portrait layout.
    /// </summary>
    public const float planWidth = 720f;
    public const float planHeight = 1280f;
    int planeOffAngle = 120;
    GameObject planeGroups;
    GameObject tempButton;
    /// <summary>
    /// -1 is outside any zero-based index, so it can mark that no plane is selected yet;
    /// selectedWing below starts the same way.
    /// </summary>
    int selectedPlane = -1;
    bool isUpgrade;
    int previewPlane;
    bool showOnce;
    UISpriteAnimation lastSpriteAnimation;

    int selectedWing = -1;
    /// <summary>
    /// These keys start at 1 and run to 3; no wing key uses 0.
    /// </summary>
    const byte Wing_Animation_Bar = 1;
    const byte Wing_Animation_Halo = 2;
    const byte Wing_Animation_Halo_PP = 3;
    bool eqBack;
    DateTime startFlashsale;
    DateTime endFlashsale;
    bool isInTime;
    bool unlockFlashSale;
    bool isLottery;
    bool isBackWingFromShop;

    static bool isStartPlane;
    static int uie_cnt = 0;
    /// <summary>
    /// Three consecutive keys 0 through 2 for the rank panel.
    /// </summary>
    const byte Rank_World = 0;
    const byte Rank_Map = 1;
    const byte Rank_Halo = 2;

    /// <summary>
    /// The values skip 2 (Play_BossIcon is 1, Play_BossStay is 3) and run up to 12, so an array
    /// indexed by these keys needs 13 entries, and slot 2 goes unused by them.
    /// </summary>
    const byte Play_Ready = 0;
    const byte Play_BossIcon = 1;
    const byte Play_BossStay = 3;
    const byte Play_BossWaring = 4;
    const byte Play_CB_Mask = 5;
    const byte Play_CB_Clock = 6;
    const byte Play_Challenge_Clock = 7;
    const byte Play_Challenge_Phase = 8;
    const byte Play_PlayerHurt = 9;
    const byte Play_Challenge_Bomb = 10;
    const byte Play_Unlock = 11;
    const byte Play_Win = 12;

    const byte Trea_Click = 0;
    /// <summary>
    /// Static, so one score display is shared by every UI instance.
    /// </summary>
    static UINumber playScore;//分数
    /// <summary>
    /// Public and static, and null until some code assigns a handler; invoking it while null
    /// throws, so callers must check it first, for example with onRUpdate?.Invoke().
    /// </summary>
    public static Action onRUpdate;

    bool isSkill;
    bool isShield;
    bool hpShow;
    GameObject bossHpGo;
    bool isChangeBoss;
    bool isWarning;
    public bool isShowTestDriveOver;

    /// <summary>
    /// These keys take the values 10 to 12; Choose_PingPong shares the value 10 with
    /// Play_Challenge_Bomb, so the two sets cannot be told apart by value if they index the same
    /// array.
    /// </summary>
    const byte Choose_PingPong = 10;
    const byte Choose_PlaneWindow = 11;
    const byte Choose_WingWindow = 12;

    private int prePlaneType;

    Vector3 v_fill;
    GameObject tempGo;
    UISprite tempSprite;
    int tempInt;

    /// <summary>
    /// Static, so the amount survives from one UI instance to the next until code resets it.
    /// </summary>
    static int earnedMoney;
    bool moneyShow;
    /// <summary>
    /// UI_Stage is 13 and UI_Max is 16, both as byte constants.
    /// </summary>
    const byte UI_Stage = 13;
    const byte UI_Max = 16;

    /// <summary>
    /// The object is fetched by the name Screen Lock, not by the OBJ_SCREENLOCK path, and each get
    /// or set fetches it and its UIPanel again; if the fetch returns null or the object has no
    /// UIPanel, reading or writing depth throws.
    /// </summary>
    static bool ScreenLock {
        get {
            // Locked means the depth is exactly 100; any other depth, including values left by
            // other code such as 50, reads as unlocked.
            return SceneObject.Get("Screen Lock").GetComponent<UIPanel>().depth == 100;
        }
        set {
            // Setting true writes depth 100 and setting false writes -100, so after ScreenLock =
            // false the getter compares -100 with 100 and returns false.
            if (value) {
                SceneObject.Get("Screen Lock").GetComponent<UIPanel>().depth = 100;
            }
            else {
                SceneObject.Get("Screen Lock").GetComponent<UIPanel>().depth = -100;
            }
        }
    }
}
