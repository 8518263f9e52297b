/*
 * Runs tutorial steps drawn with Unity's immediate-mode GUI. Each Course subscribes TryToShow and
 * TryToEnd to a Teach's register event when built. When that event is raised, the first course
 * whose start check passes while none is showing pauses time if asked, sets Teach.IsTeaching,
 * swaps to the show event and caches its textures from Resources. Each show event calls the
 * subclass's ShowView, which draws from the CourseContent dialog list and handles taps; the stage
 * animation then decides whether to advance or finish. Finishing resets the time scale, clears the
 * flag, unsubscribes, saves the course as done and drops dialog textures.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 教学课程的基类.子类两种显示方式。1：就我一个在显示。2显示的最后面。
/// </summary>
public abstract class Course
{
    public Index stage = new Index(0f, 1f);//进退场的动画
    private string path = "Prefabs/Teach/";//所有图片的路径
    public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();//所有的图片
    protected abstract void ShowView(Teach teach);//显示
    /// <summary>
    /// Blank style that makes the full-screen GUI.Button invisible, so a tap anywhere counts as a
    /// click.
    /// </summary>
    public static GUIStyle STYLE_NULL = new GUIStyle();
    private const byte COURSE_NONE = 0;
    private const byte COURSE_FINISHED = 2;
    /// <summary>
    /// TryToShow invokes this without a null check, so a handler must be attached before Teach
    /// raises its register event.
    /// </summary>
    public event CheckStartHandler checkStartHandler;//检查是否可以开始
    public event CheckEndHandler checkEndHandler;//检查是否可以结束
    public event DefaultClickHandler defaultClickHandler;//提示框点击事件
    public event GUIAdderHandler guiAdderHandler;//UI显示在最上方
    private CourseContent courseContent;
    /// <summary>
    /// Index into courseContent.Dialogs of the line being shown. Dialog.Draw and Show advance it.
    /// </summary>
    private int courseIndex;
    public CourseName courseName;
    private bool pauseTime;//是否暂停时间
    public System.Action OnStart, OnFinish;
    public Course(CourseName courseName, Teach teach, CourseContent courseContent)
    {
        this.courseName = courseName;
        this.courseContent = courseContent;
        pauseTime = true;
        // Several courses can share one Teach, and the static Teach.IsTeaching lets only one of
        // them show at a time.
        teach.registTeachHandler += TryToShow;//显示完将事件交给自己，得到之后的操作权
        teach.registTeachHandler += TryToEnd;
        courseIndex = 0;
    }
    public Course(CourseName courseName, Teach teach, CourseContent courseContent, bool pauseTime)
        : this(courseName, teach, courseContent)
    {
        // Runs after the chained constructor has set pauseTime to true, so this value wins.
        this.pauseTime = pauseTime;
    }
    public void OnEvent(System.Action action)
    {
        if (action != null)
            action();
    }
    private bool OnCheckEndEvent()//检查结束方法
    {
        // With no handler, the course never ends through TryToEnd. FreeShow nulls the handler so
        // that a course ended by its animation is not finished a second time.
        if (checkEndHandler == null)
            return false;
        return checkEndHandler(courseName);
    }
    private void LoadTextures(string[] textureNames)
    {
        LoadTexture("girl");
        LoadTexture("bg-1");
        foreach (string name in textureNames)
            LoadTexture(name);
    }
    /// <summary>
    /// 加载纹理，当前教学阶段要求的纹理
    /// </summary>
    private void LoadTextures(CourseContent courseContent)
    {
        LoadTexture("girl");
        LoadTexture("boy");
        LoadTexture("bg-1");
        // Dialog Text values are texture names, not literal text, so each line's image is loaded
        // here. TextName is optional and may be null.
        if (courseContent.TextName!=null)
        foreach (string name in courseContent.TextName)
            LoadTexture(name);
        foreach (DialogContent dialogContent in courseContent.Dialogs)
            LoadTexture(dialogContent.Text);
    }
    private void LoadTexture(string textureName)
    {
        // Existing keys are kept, so repeated loads cost nothing. A missing resource is stored as
        // a null entry, which DrawDialog checks before drawing.
        if (!textures.ContainsKey(textureName))
            textures.Add(textureName, Resources.Load(path + textureName) as Texture);
    }
    private void FreeTexture(string[] textureNames)
    {
        foreach (string name in textureNames)
            textures.Remove(name);
    }
    /// <summary>
    /// 释放纹理，当前阶段无用教学纹理
    /// </summary>
    private void FreeTexture(CourseContent courseContent)
    {
        // Only dialog textures are dropped; girl, boy, bg-1 and TextName entries stay in the
        // dictionary.
        foreach (DialogContent dialogContent in courseContent.Dialogs)
            textures.Remove(dialogContent.Text);
    }
    public static bool IsCoursed(CourseName courseName)
    {
        return true;
    }
    public static void CourseFinished(CourseName courseName)
    {
        // The key uses the enum member's name, for example Course.Wing, so renaming a CourseName
        // member changes the saved key.
        PlayerPrefs.SetInt("Course." + courseName.ToString(), COURSE_FINISHED);
    }
    public void OnDefaultClickEvent()
    {
        if (defaultClickHandler != null)
            defaultClickHandler(courseName);
    }
    private void OnGUIAdderEvent()
    {
        if (guiAdderHandler != null)
            guiAdderHandler(this);
    }
    protected void TryToShow(object sender)
    {
        // This is checked before the start handler, so while any course is showing, other courses'
        // start checks are not consulted.
        if (Teach.IsTeaching)
            return;
        if (!checkStartHandler(courseName))
            return;
        if (pauseTime)
            Time.timeScale = 0f;
        Teach.IsTeaching = true;
        Teach teach = sender as Teach;
        // Removing itself stops re-entry on later register events, and subscribing Show hands this
        // course the per-frame drawing.
        teach.registTeachHandler -= TryToShow;
        teach.showTeachHandler += Show;
        LoadTextures(courseContent);
        OnEvent(OnStart);
    }
    protected void TryToEnd(object sender)
    {
        // TryToEnd stays subscribed from construction until this check passes, so it can finish
        // the course whether or not the course has been shown.
        if (!OnCheckEndEvent())
            return;
        Teach teach = sender as Teach;
        teach.registTeachHandler -= TryToEnd;
        FreeShow(teach);
    }
    private void FreeShow(Teach teach)
    {
        OnEvent(OnFinish);
        // Time is set back to 1 even when this course did not pause it.
        Time.timeScale = 1f;
        Teach.IsTeaching = false;
        teach.showTeachHandler -= Show;
        CourseFinished(courseName);
        FreeTexture(courseContent);
        checkEndHandler = null;
    }
    private void Show(object sender)
    {
        Teach teach = sender as Teach;
        ShowView(teach);
        OnGUIAdderEvent();
        // After drawing, stage decides the next step. IsEnd finishes the course. IsFeel sets the
        // direction with true and advances courseIndex, which is how a speaker change started by a
        // click in Draw reaches the next line.
        if (stage.IsEnd())
        {
            FreeShow(teach);
        }
        else if(stage.IsFeel())
        {
            stage.SetDirection(true);
            courseIndex++;
        }
    }
    protected float TimeDelay
    {
        get
        {
            // Time.deltaTime is 0 while Time.timeScale is 0, so paused courses step their
            // animations by a fixed 0.05 per call instead.
            return pauseTime ? 0.05f : Time.deltaTime;
        }
    }
    public void DrawArrow(Index index, Rect target)
    {
        Texture texture;
        Rect rect;

        // Both images follow LackTime. For example, 0.5 gives a kuangsan frame of 140 * 1.5 = 210
        // units and lifts the arrow by 25 units.
        float arrowScale = index.LackTime();
        texture = textures["kuangsan"];//bling按钮
        rect = Element.GetRect(140f * (1f + arrowScale), 140f * (1f + arrowScale), target);
        GUI.DrawTexture(rect, texture);

        texture = textures["jiantou"];//箭头图片
        rect = Element.GetRect(140f, -140f, target);
        rect.y -= (target.height * 2f + rect.height) / 2f - index.LackTime() * 50f;
        // ToMax steps the index forward. Once IsBusy reports true, time resets to 0, so the pulse
        // loops.
        index.ToMax(TimeDelay);
        if (index.IsBusy())//一定时间之后会恢复0
            index.time = 0f;
        GUI.DrawTexture(rect, texture);
    }
    public void DrawTalkBox(Index stage,string textName,bool leftGril)//教学界面背景框
    {
        Texture texture;
        Rect rect;
        float scale = stage.LackTime();
        texture = textures["bg-1"];
        // The box height is 250 scaled by LackTime, so it grows and shrinks with the stage
        // animation.
        rect = Element.GetRect(720f, 250 * (scale), 0f, 1030f, 720f, 250f);
        GUI.DrawTexture(rect, texture);
        texture = textures["girl"];
        // The girl slides in from the chosen side. For example, LackTime 0.5 puts the left image
        // at x -360 and the right one at 1080, where a negative width mirrors it.
        if (leftGril)
            rect = Element.GetRect((-720f + 720f * scale), 808f, 222f, 280f);
        else
            rect = Element.GetRect((1440f - 720f * scale), 808f, -222f, 280f);
        GUI.DrawTexture(rect, texture);
        // The caption texture is drawn only while the stage is busy; the stage is then stepped by
        // TimeDelay.
        if (stage.IsBusy())
        {
            texture = textures[textName];
            rect = Element.GetRect(670, 286, 0f, 1030f, 720f, 250f);
            GUI.DrawTexture(rect, texture);
        }
        stage.ToChange(TimeDelay);
    }
    public class Talker
    {
        public enum IconPlace{
            LeftTop,LeftBottom,RightTop,RightBottom
        }
        /// <summary>
        /// Shared presets. Icon is a texture key, so girl and boy must both be in textures, which
        /// LoadTextures(CourseContent) ensures.
        /// </summary>
        public static Talker girl = new Talker("girl", IconPlace.LeftTop);
        public static Talker boy = new Talker("boy", IconPlace.RightBottom);
        private string icon;
        private IconPlace place;

        public Talker(string icon, IconPlace place)
        {
            this.icon = icon;
            this.place = place;
        }

        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        public IconPlace Place
        {
            get { return place; }
            set { place = value; }
        }
        /// <summary>
        /// LeftTop and LeftBottom count as left; LeftTop and RightTop count as top.
        /// </summary>
        public bool IsLeftIcon()
        {
            return place == IconPlace.LeftTop || place == IconPlace.LeftBottom;
        }
        public bool IsTopIcon()
        {
            return place == IconPlace.LeftTop || place == IconPlace.RightTop;
        }
    }
    public class DialogContent
    {

        private Talker talker;
        /// <summary>
        /// Texture key of the line's image, loaded and freed together with the course.
        /// </summary>
        private string text;
        public DialogContent(Talker talker, string text)
        {
            this.talker = talker;
            this.text = text;
        }

        public Talker Talker
        {
            get { return talker; }
            set { talker = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }
    }
    public class CourseContent
    {
        private string[] textName;
        List<DialogContent> dialogs;
        public CourseContent()
        {
            dialogs = new List<DialogContent>();
        }

        /// <summary>
        /// Builds the dialog list for each course. Names with no case, such as Course1, Course2 and
        /// ChallengeMode, get an empty list and a null TextName.
        /// </summary>
        public static CourseContent CreateContent(CourseName courseName)
        {
            CourseContent courseContent = new CourseContent();
            switch (courseName)
            {
                case CourseName.ChangeWeapon:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course2-0"));
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course2-1"));
                    break;
                case CourseName.SlowMode:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course3-0"));
                    break;
                case CourseName.Shield:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, ""));
                    break;
                case CourseName.Skill:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, ""));
                    break;
                case CourseName.Wing:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course5-0"));
                    courseContent.Dialogs.Add(new DialogContent(Talker.boy, "Course5-1"));
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course5-2"));
                    courseContent.Dialogs.Add(new DialogContent(Talker.boy, "Course5-3"));
                    break;
                case CourseName.Win:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course6-0"));
                    courseContent.Dialogs.Add(new DialogContent(Talker.boy, "Course6-1"));
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course6-2"));
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course6-3"));
                    break;
                case CourseName.ChoosePlane:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course7-0"));
                    // TextName lists extra textures that LoadTextures loads with the course and
                    // FreeTexture leaves cached.
                    courseContent.TextName = new string[] { "jiantou", "shouzhi" };
                    break;
                case CourseName.ChoosePlaneEnd:
                    courseContent.Dialogs.Add(new DialogContent(Talker.boy, "Course7-1"));
                    break;
                case CourseName.ChooseWing:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course8-1"));
                    courseContent.TextName = new string[] { "kuang" };
                    break;
                case CourseName.UpgradeFrame:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course9-0"));
                    courseContent.TextName = new string[] { "kuang" };
                    break;
                case CourseName.Wing2Rank:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course9-1"));
                    courseContent.TextName = new string[] { "kuang" };
                    break;
                case CourseName.ChooseWingEnd:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, "Course8-1"));
                    break;
                case CourseName.Anger:
                    courseContent.Dialogs.Add(new DialogContent(Talker.girl, ""));
                    break;
            }
            return courseContent;
        }
        public List<DialogContent> Dialogs
        {
            get { return dialogs; }
            set { dialogs = value; }
        }

        public string[] TextName
        {
            get { return textName; }
            set { textName = value; }
        }
    }//当前阶段教学内容，对话的内容和人物等内容
    /// <summary>
    /// 对话是指没有Slider Button之类，最基本的教学提示。
    /// </summary>
    public class Dialog : Course
    {
        /// <summary>
        /// Area the dialog is drawn in; it defaults to Element.fullRect.
        /// </summary>
        protected Rect dialogGroup;
        public Dialog(CourseName courseName, Teach teach, CourseContent args)
            : base(courseName, teach, args)
        {
            dialogGroup = Element.fullRect;
        }
        public Dialog(CourseName courseName, Teach teach, CourseContent args, bool pauseTime)
            : base(courseName, teach, args, pauseTime)
        {
            dialogGroup = Element.fullRect;
        }
        public Dialog(CourseName courseName, Teach teach, CourseContent args, bool pauseTime, Rect dialogGroup)
            : base(courseName, teach, args, pauseTime)
        {
            this.dialogGroup = dialogGroup;
        }
        protected override void ShowView(Teach teach)
        {
            Draw();
        }
        protected void Draw()
        {
            // A click anywhere is handled in one of three ways. If the next line has a different
            // speaker, the stage direction flips and Show advances the index later. If the same
            // speaker follows, the index advances at once. On the last line the closing animation
            // starts and the default click handler fires. For example, Wing alternates girl and
            // boy, so every click but the last takes the first path.
            if (GUI.Button(Element.fullRect, "", STYLE_NULL))
            {
                //如果前后谈话人不同
                if (courseIndex < courseContent.Dialogs.Count - 1 && courseContent.Dialogs[courseIndex].Talker.Icon != courseContent.Dialogs[courseIndex + 1].Talker.Icon)
                {
                    stage.SetDirection(false);
                    // Returning here skips drawing the dialog for this call.
                    return;
                }
                //如果该阶段还存在对话
                if (courseIndex < courseContent.Dialogs.Count - 1)
                    courseIndex++;
                else
                {
                    stage.SetLastDirection(false);
                    OnDefaultClickEvent();
                    return;
                }
            }
            GUI.BeginGroup(dialogGroup);
            DrawDialog(stage, courseContent.Dialogs[courseIndex]);
            GUI.EndGroup();
        }
        protected void DrawDialog(Index stage, DialogContent dialogContent)
        {
            Texture texture;
            Rect rect;
            float downWidth = 273;
            float scale = stage.LackTime();
            // Coordinates below are relative to this 720 by 1280 group.
            Rect parent = Element.GetRect(0, 0, 720, 1280);
            GUI.BeginGroup(parent);
            texture = textures["bg-1"];
            // The background height is downWidth (273) times LackTime, anchored at y 872.
            rect = Element.GetRect(588f, downWidth * scale, 0f, 872f, 720f, downWidth);
            GUI.DrawTexture(rect, texture);

            texture = textures[dialogContent.Talker.Icon];
            // As LackTime goes from 0 to 1, left talkers slide from x -653 to 67. Right talkers
            // slide from 1373 to 653, with a negative width that mirrors the image.
            if (dialogContent.Talker.IsLeftIcon())
                rect = Element.GetRect((-653f + 720f * scale), 621, 234f, 271f);
            else
                rect = Element.GetRect((1373f - 720f * scale), 621, -234f, 271f);
            GUI.DrawTexture(rect, texture);
            if (stage.IsBusy())
            {
                texture = textures[dialogContent.Text];
                rect = Element.GetRect(527, 120, 0f, 872f, 720f, downWidth);
                // The texture may be null when its resource was not found, so it is checked before
                // drawing.
                if (texture)
                    GUI.DrawTexture(rect, texture);
            }
            GUI.EndGroup();
            stage.ToChange(TimeDelay);
        }
    }
    /// <summary>
    /// 带有引导按钮的课程。
    /// </summary>
    public class GuideDialog : Dialog
    {
        public delegate void GuideButtonHandler(CourseName courseName);
        /// <summary>
        /// Guide buttons are keyed by dialog index. While the current index has one, only that
        /// button reacts, not the full-screen tap.
        /// </summary>
        public Dictionary<int, GuideButton> buttons;
        public event GuideButtonHandler guideButtonHandler;
        private Index arrow;
        public GuideDialog(CourseName courseName, Teach teach, CourseContent courseContent)
            : base(courseName, teach, courseContent)
        {
            buttons = new Dictionary<int, GuideButton>();
            // DrawArrow reads jiantou and kuangsan from the dictionary, so each constructor loads
            // them up front; FreeTexture never removes them.
            LoadTexture("jiantou");
            LoadTexture("kuangsan");
            arrow = new Index(0f, 2f);
        }
        public GuideDialog(CourseName courseName, Teach teach, CourseContent courseContent, bool pauseTime)
            : base(courseName, teach, courseContent, pauseTime)
        {
            buttons = new Dictionary<int, GuideButton>();
            LoadTexture("jiantou");
            LoadTexture("kuangsan");
            arrow = new Index(0f, 2f);
        }
        public GuideDialog(CourseName courseName, Teach teach, CourseContent courseContent, bool pauseTime, Rect dialogGroup)
            : base(courseName, teach, courseContent, pauseTime, dialogGroup)
        {
            buttons = new Dictionary<int, GuideButton>();
            LoadTexture("jiantou");
            LoadTexture("kuangsan");
            arrow = new Index(0f, 2f);
        }

        protected override void ShowView(Teach teach)
        {
            //如果当前教学阶段被添加了引导按钮
            if (buttons.ContainsKey(courseIndex))
            {
                GuideButton button = buttons[courseIndex];
                if (DrawGuideButton(button.buttonRect, button.buttonTexture))//是否被点击
                {
                    //按钮的功能
                    OnClickEvent();
                    //按钮的引导功能下也一定有教学效果(对话)
                    buttons.Remove(courseIndex);
                    stage.SetLastDirection(false);
                    return;
                }
            }
            else if (GUI.Button(Element.fullRect, "", STYLE_NULL))
            {
                //如果前后谈话人不同
                if (courseIndex < courseContent.Dialogs.Count-1 && courseContent.Dialogs[courseIndex].Talker.Icon != courseContent.Dialogs[courseIndex + 1].Talker.Icon)
                {
                    stage.SetDirection(false);
                    return;
                }
                //如果该阶段还存在对话
                if (courseIndex < courseContent.Dialogs.Count-1)
                    courseIndex++;
                else
                {
                    stage.SetLastDirection(false);
                    OnDefaultClickEvent();
                    return;
                }
            }
            //如果该教学阶段没有对话并且有引导按钮，就不显示对话框
            if (courseContent.Dialogs.Count > 0)
            {
                GUI.BeginGroup(dialogGroup);
                DrawDialog(stage, courseContent.Dialogs[courseIndex]);
                GUI.EndGroup();
            }
            else
                stage.ToChange(TimeDelay);
        }

        private void OnClickEvent()
        {
            if (guideButtonHandler != null)
                guideButtonHandler(courseName);
        }
        private bool DrawGuideButton(Rect rect, GUIStyle style)
        {
            DrawArrow(arrow, rect);
            // The arrow is drawn before the button, so the button is drawn over it.
            return GUI.Button(rect, string.Empty, style);
        }
    }
    public class GuideButton
    {
        public Rect buttonRect;
        public GUIStyle buttonTexture;

        public GuideButton(Rect buttonRect, GUIStyle buttonTexture)
        {
            this.buttonRect = buttonRect;
            this.buttonTexture = buttonTexture;
        }
    }
    public class Course2 : Dialog
    {
        /// <summary>
        /// Drives the finger's swing; its time advances by 0.005 per call regardless of TimeDelay.
        /// </summary>
        private Index shouzhi = new Index(0f, 1f, -1f, 1f);
        public Course2(CourseName courseName, Teach teach, CourseContent args)
            : base(courseName, teach, args)
        {
        }
        protected override void ShowView(Teach teach)
        {
            Rect rect;
            Texture texture = textures["shouzhi"];
            // PpTime ping-pongs between 0 and 1, so the x offset runs from -90 to +90. It is read
            // before it is updated, so each draw uses the previous call's value.
            rect = Element.GetRect(317f, 321f, 0f + (shouzhi.PpTime - 0.5f) * 180f, 0f, 720f, 1280f);
            GUI.DrawTexture(rect, texture);
            shouzhi.PpTime = Mathf.PingPong(shouzhi.time, 1f);
            shouzhi.time += 0.005f;

            // The same texture is drawn twice, the second time with a negative width to mirror it.
            // shouzhi and zhishijiantou-1 must already be in textures, or the indexer throws
            // KeyNotFoundException.
            texture = textures["zhishijiantou-1"];
            rect = Element.GetRect(50f, 600f, 83f, 50f);
            GUI.DrawTexture(rect, texture);

            texture = textures["zhishijiantou-1"];
            rect = Element.GetRect(670f, 600f, -83f, 50f);
            GUI.DrawTexture(rect, texture);

            DrawDialog(stage, courseContent.Dialogs[courseIndex]);

            // Any tap starts closing, without advancing courseIndex or firing the default click
            // handler.
            if (GUI.Button(Element.fullRect, "", STYLE_NULL))
            {
                stage.SetLastDirection(false);
            }
        }

    }
    public enum CourseName
    {
        Course1,Course2,ChangeWeapon,SlowMode,Skill,Shield,Wing,Win,ChoosePlane,ChoosePlaneEnd,ChooseWing,UpgradeFrame,Wing2Rank,ChooseWingEnd,ChallengeMode,Anger
    }
    /// <summary>
    /// 检查当前阶段是否可以开始和随便切换
    /// </summary>
    /// <param name="name">当前阶段名字</param>
    /// <returns>是否可以</returns>
    public delegate bool CheckStartHandler(CourseName name);
    /// <summary>
    /// 检查当前阶段最后是否可以结束,比如死亡可以结束当前阶段,让新对象继续该阶段
    /// </summary>
    /// <param name="name">当前阶段名字</param>
    /// <returns>是否可以</returns>
    public delegate bool CheckEndHandler(CourseName name);
    /// <summary>
    /// Raised when the last dialog line of a Dialog or GuideDialog is clicked.
    /// </summary>
    public delegate void DefaultClickHandler(CourseName courseName);
    /// <summary>
    /// game1的变量赋值，以创建显示效果
    /// </summary>
    /// <param name="course">在game1（this）调用</param>
    public delegate void GUIAdderHandler(Course course);
}
