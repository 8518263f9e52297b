/*
 * Builds popup tip panels out of NGUI widgets and exposes their parts by enum. AddFixedTip returns
 * an existing tip with the same name or creates one: it lays out a frame with SetTipStyle, fills
 * in the title, icon and numbers for the tip type, then attaches the listener. Style widgets are
 * named after their enum value, so the indexers and the Icon, Info, Number and Price properties
 * find them by that name through the string indexer. Layout steps chain through the tempTexture,
 * tempNumber and tempLabel fields, with each part placed at the position of the widget created
 * just before it, so the order of calls inside each setter matters.
 */
using UnityEngine;

public class FixedTip : Tip
{
    public enum TipType
    {
        BuySkill,
        BuyShield,
        BuyGold,
        BuyRelive,
        BuyRelivePackage,

        FullUpgradePlane,
        UpgradePlane,
        UnlockPlane,
        UnlockPlaneByRMB,
        UnlockWing,
        Quit,

        TextTip,
    }

    public enum TipStyle
    {
        BuySingle,
        BuySingleByMoney,
        BuySingleButNumber,
        BuySingleButByMoneyNumber,
        BuySingleWithGirl,
        BuyTreble,

        TextTip,

        Quit,
    }
    public enum TextureSytle
    {
        Tittle,
        Icon,
        BackGround,
        Confirm,
        X,

        PriceFrame,
        SingleIconFrame,
        SingleNumberFrame,
        SingleInfoFrame,
        SingleIconFrameLeftTop,
        SingleNumberFrameRightTop,
        Girl,
        InfoBorder,
    }
    public enum NumberSytle
    {
        Number,
        Price,
    }

    public enum TextStyle
    {
        Info,
    }

    /// <summary>
    /// Set only by the type-taking constructor; tips built from a name alone keep the default,
    /// BuySkill.
    /// </summary>
    private TipType fixedTipType;


    protected FixedTip(string name): base(name)
    {
    }

    /// <summary>
    /// Path support
    /// </summary>
    protected FixedTip(string path,string name) : base(path,name)
    {
    }

    protected FixedTip(string name, TipType tipType)
        : base(name)
    {
        fixedTipType = tipType;
    }

    public string Icon
    {
        get
        {
			// Returns an empty string when there is no icon widget or it has no texture yet.
			UITexture iconTexture = this[TextureSytle.Icon];
			if(!iconTexture || !iconTexture.mainTexture)
			{
				return string.Empty;	
			}
			return iconTexture.mainTexture.name;
        }
        // Reads the current icon name through the getter before replacing the texture, so path
        // plus the old name can be passed to loader.Free; the new texture is then loaded by name
        // with GetResource.
        set
        {
            // Remove the previous
            loader.Free(path + Icon);

            // Added new
            this[TextureSytle.Icon].mainTexture = GetResource<Texture>(value);
        }
    }

    public string Info
    { 
        get
        {
            return this[TextStyle.Info].text;
        }
        set
        {
            this[TextStyle.Info].text = value;
        }
    }

    public string Number
    {
        get
        {
            return this[NumberSytle.Number].Number;
        }
        set
        {
            this[NumberSytle.Number].Number = value;
        }
    }

    public string Price
    {
        get
        {
            return this[NumberSytle.Price].Number;
        }
        set
        {
            this[NumberSytle.Price].Number = value;
        }
    }


    
    static public FixedTip GetTip(TipType type)
    {
        // Looks the tip up by the type's name; as yields null when the stored tip is not a
        // FixedTip.
        return GetTip(type + string.Empty) as FixedTip;
    }

    //Indexer
    public UITexture this[TextureSytle style]
    {
        // Each indexer looks the widget up by the enum value's name and casts with as, so a
        // missing widget or one of another type gives null.
        get
        {
            return this[style + string.Empty] as UITexture;
        }
    }
    public UINumber this[NumberSytle style]
    {
        get
        {
            return this[style + string.Empty] as UINumber;
        }
    }
    public UILabel this[TextStyle style]
    {
        get
        {
            return this[style + string.Empty] as UILabel;
        }
    }

    public TipType FixedTipType
    {
        get
        {
            return fixedTipType;
        }
    }


    static public FixedTip AddFixedTip(TipType type, System.Action<GameObject> listener)
    {
        // Is there
        Tip tip;
        // An existing tip of this type is returned as is; its layout and listener are not touched
        // again.
        if (GetTip(type + string.Empty, out tip))
        {
            return tip as FixedTip;
        }
        
        // Layout style comes first, then content, because the content setters look up and position
        // against widgets the style created.
        FixedTip fixedTip = new FixedTip(type + string.Empty, type);

        switch (type)
        {
            //The next plug with player style-immediate purchase to complete the basic
            case TipType.TextTip:
                // TipStyle.TextTip has no case in SetTipStyle, so only the empty Panel exists
                // before SetTextTip adds the border and label; there is no mask or background.
                fixedTip.SetTipStyle(TipStyle.TextTip);
                fixedTip.SetTextTip();
                break;
            case TipType.BuySkill:
                fixedTip.SetTipStyle(TipStyle.BuySingle);
                fixedTip.SetBuySkill();
                break;
            case TipType.BuyShield:
                fixedTip.SetTipStyle(TipStyle.BuySingle);
                fixedTip.SetBuyShield();
                break;
            case TipType.BuyGold:
                fixedTip.SetTipStyle(TipStyle.BuySingle);
                fixedTip.SetBuyGold();
                break;
            case TipType.BuyRelive:
                fixedTip.SetTipStyle(TipStyle.BuySingleWithGirl);
                fixedTip.SetBuyRelive();
                break;
            case TipType.BuyRelivePackage:
                fixedTip.SetTipStyle(TipStyle.BuyTreble);
                fixedTip.SetBuyRelivePackage();
                break;

            //Plug equipment style-have a price is determined to buy
            case TipType.FullUpgradePlane:
                fixedTip.SetTipStyle(TipStyle.BuySingleButNumber);
                fixedTip.SetFullUpgradePlane();
                break;
            case TipType.UpgradePlane:
                fixedTip.SetTipStyle(TipStyle.BuySingle);
                fixedTip.SetUpgradePlane();
                break;
            case TipType.UnlockPlane:
                fixedTip.SetTipStyle(TipStyle.BuySingle);
                fixedTip.SetUnlockPlane();
                break;
            // Shares the UnlockPlane content but uses the money layout, which adds a price frame
            // and price number.
            case TipType.UnlockPlaneByRMB:
                fixedTip.SetTipStyle(TipStyle.BuySingleByMoney);
                fixedTip.SetUnlockPlane();
                break;
            case TipType.UnlockWing:
                fixedTip.SetTipStyle(TipStyle.BuySingle);
                fixedTip.SetUnlockWing();
                break;

            case TipType.Quit:
                fixedTip.SetTipStyle(TipStyle.Quit);
                fixedTip.SetQuit();
                break;
        }


        // Only newly created tips reach this point, so a listener passed for an existing tip is
        // not attached.
        fixedTip.SetListener(listener);

        return fixedTip;
    }


    static public FixedTip AddTempletTip(string name,TipStyle tipStyle)
    {
        // Builds the layout alone, with no content, no listener and the default tip type.
        FixedTip fixedTip = new FixedTip(name);
        
        fixedTip.SetTipStyle(tipStyle);

        return fixedTip;
    }


    private void SetTipStyle(TipStyle tipStyle)
    {
        // Creates the Panel child that the layout hangs from, offset by (-240, -400) from the tip
        // root.
        relativeRoot = NGUITools.AddChild(thisRoot);
        relativeRoot.transform.localPosition = Vector2.right * -240 + Vector2.up * -400;

        relativeRoot.name = "Panel";



        // Styles without a case, such as TextTip, leave the Panel empty.
        switch (tipStyle)
        {
            case TipStyle.BuySingle:
                SetBuySingle();
                break;
            case TipStyle.BuySingleByMoney:
                SetBuySingleByMoney();
                break;
            case TipStyle.BuySingleButNumber:
                SetBuySingleButNumber();
                break;
            case TipStyle.BuySingleWithGirl:
                SetBuySingleWithGirl();
                break;
            case TipStyle.BuyTreble:
                SetBuyTreble();
                break;
            // Quit has a mask, background and close button but no confirm button; SetQuit adds its
            // own Quit and Cancel buttons.
            case TipStyle.Quit:
                SetMask();
                AddStyleTexture("31", TextureSytle.BackGround);
                AddStyleTexture("13", TextureSytle.X);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Needs a BuySingle layout: the icon is placed at the SingleIconFrame widget and the amount is
    /// written into the Number widget that layout created.
    /// </summary>
    private void SetBuySkill()
    {
        //To increase the clear screen picture
        AddUITextureOfInheritPosition("Icon", "icon4", 88, 88, this[TextureSytle.SingleIconFrame]);
        //To increase the tide category picture
        AddStyleTexture("1", TextureSytle.Tittle);

        //To increase the clear screen of the amount of
        this[NumberSytle.Number].Number = "3190";
    }

    private void SetBuyShield()
    {
        AddUITextureOfInheritPosition("Icon", "icon5", 88, 88, this[TextureSytle.SingleIconFrame]);
        AddStyleTexture("2", TextureSytle.Tittle);
    }

    private void SetBuyGold()
    {
        // This icon is 72 by 74, unlike the 88 by 88 of the others.
        AddUITextureOfInheritPosition("Icon", "icon23", 72, 74, this[TextureSytle.SingleIconFrame]);
        AddStyleTexture("3", TextureSytle.Tittle);
    }

    /// <summary>
    /// The BuySingleButNumber layout has no Number widget, so only a title is added.
    /// </summary>
    private void SetFullUpgradePlane()
    {
        AddStyleTexture("4", TextureSytle.Tittle);

    }

    private void SetUpgradePlane()
    {
        AddStyleTexture("6", TextureSytle.Tittle);
    }

    private void SetUnlockPlane()
    {
        AddStyleTexture("7", TextureSytle.Tittle);
    }



    private void SetUnlockWing()
    {
        AddStyleTexture("7", TextureSytle.Tittle);
    }

    private void SetBuyRelivePackage()
    {
        // Title is placed directly instead of through the Tittle style, at a position of its own.
        AddUITexture("Title", "8", 133, 659, 313, 63,TextureAnchor.LeftTop);

        string[] numbers = new string[] { "x1","x2","x2"};
        for (int i = 0; i < 3; i++)
        {
            // Slot 0 uses icon(1 + Player.planeType), while slots 1 and 2 use icon4 and icon5.
            // Example: planeType 2 gives icon3.
            AddUITextureOfInheritPosition("Icon" + i, "icon" + (i == 0 ? 1 + Player.planeType : 3 + i), 88, 88, this["IconFrame" + i] as UITexture);

            // Number0 to Number2 were created by SetBuyTreble, which must have run first.
            tempNumber = this[NumberSytle.Number.ToString() + i] as UINumber;
            tempNumber.Number =  numbers[i];
        }


        Price = "4";
    }

    private void SetBuyRelive()
    {
        // Places the icon at the left-top frame that the BuySingleWithGirl layout adds.
        AddStyleTexture("icon3", TextureSytle.Icon, this[TextureSytle.SingleIconFrameLeftTop]);
        AddStyleTexture("9", TextureSytle.Tittle);

        this[NumberSytle.Number].Number = "x1";
    }


    private void SetQuit()
    {
        AddStyleTexture("5", TextureSytle.Tittle);

        AddUITexture("Frame", "27", 240, 430, 328, 198);
        AddUITexture("Quit", "26", 320, 195, 187, 62);
        // The button goes on tempTexture, which must still hold the texture just added for Quit
        // and Cancel to become buttons.
        AddStandardButton(tempTexture.gameObject);

        AddUITexture("Cancel", "25", 240, 290, 207, 62);
        AddStandardButton(tempTexture.gameObject);
    }


    private void SetTextTip()
    {
        AddStyleTexture("xian", TextureSytle.InfoBorder);

        // Resizes the border just added to 347 by 100 at (240, 200); the label below shares that
        // center with a 240 by 200 area.
        SetUIWidge(tempTexture, 240, 200, 347, 100,TextureAnchor.None);

        AddStyleLabel(TextStyle.Info);
        SetUIWidge(tempLabel, 240, 200, 240, 200, TextureAnchor.None);
    }

    private void SetMask()
    {
        Material temp = GetResource<Material>("Mask");

        // A half-transparent black texture at depth -1, sized 600 by 1000 with a LeftBottom
        // anchor.
        UITexture mask = NGUITools.AddWidget<UITexture>(relativeRoot);
        mask.name = "Mask";
        mask.material = temp;
        mask.color = new Color(0, 0, 0, 0.5F);
        mask.depth = -1;

        SetUIWidge(mask, Vector3.zero, 600, 1000, TextureAnchor.LeftBottom);


        RecordUIObject("Mask",mask);

        // Gives the mask a collider so it takes part in NGUI input over its area.
        NGUITools.AddWidgetCollider(mask.gameObject);
    }

    /// <summary>
    /// Shared frame for the purchase layouts: mask, background, confirm button and close button.
    /// </summary>
    private void SetBase()
    {
        SetMask();
        //BaseForm
        AddStyleTexture("31", TextureSytle.BackGround);
        //Affirm
        AddStyleTexture("10", TextureSytle.Confirm);
        //X
        AddStyleTexture("13", TextureSytle.X);
      
    }

    /// <summary>
    /// Each frame is added right before the part placed on it; Icon and Number take tempTexture's
    /// position, so the order of the frames matters.
    /// </summary>
    private void SetBuySingle()
    {
        SetBase();
 
        //Icon frame
        AddStyleTexture("28", TextureSytle.SingleIconFrame);
       
        //Icon
        AddStyleTexture(string.Empty, TextureSytle.Icon, tempTexture);

        //Number frame
        AddStyleTexture("29", TextureSytle.SingleNumberFrame);
        
        //Number
        AddStyleNumber("Tip Number Atlas", NumberSytle.Number, tempTexture);

        //Info frame
        AddStyleTexture("30", TextureSytle.SingleInfoFrame);

        //Info
        AddStyleLabel(TextStyle.Info);

        // tempTexture now holds the info frame, so the label is centered there at 240 by 70 and
        // pivoted on its left.
        SetUIWidge(tempLabel, tempTexture.transform.localPosition, 240, 70, TextureAnchor.None);
        tempLabel.pivot = UIWidget.Pivot.Left;
    }

    private void SetBuySingleByMoney()
    {
        SetBuySingle();

        // Extra price frame
        AddStyleTexture("23", TextureSytle.PriceFrame);

        // Extra price Mark 
        AddStyleNumber("Tip Number Atlas", NumberSytle.Price, tempTexture);
    }

    /// <summary>
    /// Like BuySingle without the Number widget, adding a price frame and a Price number instead.
    /// </summary>
    private void SetBuySingleButNumber()
    {
        SetBase();
        //Icon frame
        AddStyleTexture("28", TextureSytle.SingleIconFrame);

        //Icon
        AddStyleTexture(string.Empty, TextureSytle.Icon, tempTexture);

        //Price frame
        AddStyleTexture("23", TextureSytle.PriceFrame);

        //Info frame
        AddStyleTexture("30", TextureSytle.SingleInfoFrame);

        //Info
        AddStyleLabel(TextStyle.Info);
        // tempTexture is the info frame here too, so the label is centered on it.
        SetUIWidge(tempLabel, tempTexture.transform.localPosition, 240, 70, TextureAnchor.None);

        // Extra price frame
        AddStyleTexture("23", TextureSytle.PriceFrame);

        // Extra price Mark 
        AddStyleNumber("Tip Number Atlas", NumberSytle.Price, tempTexture);
    }

    /// <summary>
    /// Number is placed through the indexer on the right-top frame, and the label gets a fixed
    /// left-top position instead of following a frame.
    /// </summary>
    private void SetBuySingleWithGirl()
    {
        SetBase();

        //Girl picture
        AddStyleTexture("12", TextureSytle.Girl);
        //Icon frame
        AddStyleTexture("28", TextureSytle.SingleIconFrameLeftTop);
        //Number frame
        AddStyleTexture("29", TextureSytle.SingleNumberFrameRightTop);
        //Number
        AddStyleNumber("Tip Number Atlas", NumberSytle.Number, this[TextureSytle.SingleNumberFrameRightTop]);
        //Info
        AddStyleLabel(TextStyle.Info);
        SetUIWidge(tempLabel, 85, 415, 146, 134, TextureAnchor.LeftTop);
    }

    /// <summary>
    /// Three rows, each 106 units lower: icon frames at y 573, 467 and 361, number frames at 547,
    /// 441 and 335.
    /// </summary>
    private void SetBuyTreble()
    {
        SetBase();

        //Price frame
        tempTexture = AddStyleTexture("23", TextureSytle.PriceFrame);
        // Extra price Mark 
        AddStyleNumber("Tip Number Atlas", NumberSytle.Price, tempTexture);


        for (int i = 0; i < 3; i++)
        {
            AddUITexture("IconFrame" + i, "24", 105, 573 - i * 106, 103, 103, TextureAnchor.LeftTop);
            tempTexture = AddUITexture("NumberFrame" + i, "29", 222, 547 - i * 106, 155, 50, TextureAnchor.LeftTop);
            // Named Number0, Number1 and Number2 so SetBuyRelivePackage can find each row's number
            // by name.
            AddStyleNumber(NumberSytle.Number.ToString() + i, "Tip Number Atlas", NumberSytle.Number, tempTexture);
        }

    }

    /// <summary>
    /// Each TextureSytle gets its own fixed placement, named after the style; only Icon takes its
    /// position from localPosition, and Confirm and X are also made buttons.
    /// </summary>
    public UITexture AddStyleTexture(string sourceName, TextureSytle style, Vector3 localPosition)
    {
        switch (style)
        {
            case TextureSytle.Tittle:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 305f, 623.5f, 211, 63);
                break;
            case TextureSytle.Icon:
                tempTexture = AddUITexture(style + string.Empty, sourceName, localPosition, 88, 88,TextureAnchor.None);
                break;
            case TextureSytle.BackGround:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 52, 666, 397, 515, TextureAnchor.LeftTop);
                break;
            case TextureSytle.Confirm:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 217, 227, 207, 62,TextureAnchor.LeftTop);
                AddStandardButton(tempTexture.gameObject);
                break;
            case TextureSytle.X:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 409, 599, 35, 35, TextureAnchor.LeftTop);
                AddStandardButton(tempTexture.gameObject);
                break;
            case TextureSytle.PriceFrame:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 93, 220, 122, 59, TextureAnchor.LeftTop);
                break;
            case TextureSytle.SingleIconFrame:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 186, 550, 114, 114, TextureAnchor.LeftTop);
                break;
            case TextureSytle.SingleIconFrameLeftTop:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 102, 545, 114, 114, TextureAnchor.LeftTop);
                break;
            case TextureSytle.SingleNumberFrame:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 164, 426, 155, 50, TextureAnchor.LeftTop);
                break;
            case TextureSytle.SingleNumberFrameRightTop:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 225, 513, 155, 50, TextureAnchor.LeftTop);
                break;
            case TextureSytle.SingleInfoFrame:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 78, 367, 328, 98, TextureAnchor.LeftTop);
                break;
            case TextureSytle.Girl:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 230, 440, 182, 194, TextureAnchor.LeftTop);
                break;
            case TextureSytle.InfoBorder:
                tempTexture = AddUITexture(style + string.Empty, sourceName, 347, 59);
                break;
        }

        // Also left in tempTexture so the next call can place its part at this widget.
        return tempTexture;
    }

    //Otherwise each location of standard
    public UITexture AddStyleTexture(string sourceName, TextureSytle style)
    {
        return AddStyleTexture(sourceName, style, Vector3.zero);
    }

    public UITexture AddStyleTexture(string sourceName, TextureSytle style, UIWidget content)
    {
        return AddStyleTexture(sourceName, style, content.transform.localPosition);
    }


    /// <summary>
    /// Number and Price get fixed widget sizes and settings, and Number also gets a custom
    /// formatter for x. Any other style returns null and sets no position.
    /// </summary>
    public UINumber AddStyleNumber(string name, string sourceName, NumberSytle style, Vector3 localPosition)
    {
        tempNumber = null;

        switch (style)
        {
            case NumberSytle.Number:
                tempNumber = AddUINumber(name, sourceName);

                tempNumber.Offset = 102;
                tempNumber.Zero2ten = true;
                tempNumber.width = 18;
                tempNumber.height = 32;
                tempNumber.SetCustomFormater("x", "101");
                break;
            case NumberSytle.Price:
                tempNumber = AddUINumber(name, sourceName);
                tempNumber.Offset = 13;
                tempNumber.Zero2ten = true;
                tempNumber.width = 21;
                tempNumber.height = 28;
                break;
            default:
                tempNumber = null;
                break;
        }
        
        // Unity's object bool check; the position is set only when a widget was created.
        if(tempNumber)
        {
            tempNumber.transform.localPosition = localPosition;
        }

        return tempNumber;
    }

    public UINumber AddStyleNumber(string sourceName, NumberSytle style, Vector3 localPosition)
    {
        // Names the widget after the style so the NumberSytle indexer finds it.
        return AddStyleNumber(style.ToString(), sourceName, style, localPosition);
    }

    public UINumber AddStyleNumber(string sourceName, NumberSytle style, UIWidget numberFrame)
    {
        return AddStyleNumber(sourceName, style, numberFrame.transform.localPosition);
    }


    public UINumber AddStyleNumber(string name,string sourceName, NumberSytle style, UIWidget numberFrame)
    {
        return AddStyleNumber(name,sourceName, style, numberFrame.transform.localPosition);
    }

    public UILabel AddStyleLabel(TextStyle style)
    {
        // Named after the style so the TextStyle indexer and the Info property find it.
        return AddStyleLabel(style + string.Empty, style);
    }

    public UILabel AddStyleLabel(string name, TextStyle style)
    {
        tempLabel = null;

        switch (style)
        {
            case TextStyle.Info:
                // Info is the only style; any other leaves tempLabel null.
                tempLabel = AddUILabel(name, "Game Font");
                tempLabel.fontSize = 20;
                break;
        }

        return tempLabel;
    }


}
