/*
 * Draws a number string as a row of sprites from one atlas, with one sprite per character.
 * Assigning Number resizes the sprite list to the string length and creates any missing sprites.
 * Each sprite then gets the widget's size, depth, color and atlas, a sprite name from
 * GetFormatNumber, and a position from GetLocalPosition. Digits become prefix + (digit + offset) +
 * postfix, while other characters go through the pairs registered with SetCustomFormater. Changes
 * to Prefix, Postfix, Offset, Margin or Zero2ten only reach the sprites on the next Number
 * assignment.
 */
using UnityEngine;
using System.Collections.Generic;

public class UINumber : UIWidget
{
    [SerializeField, HideInInspector]
    UIAtlas mAtlas;
    [SerializeField, HideInInspector]
    string mNumber;

    [SerializeField, HideInInspector]
    int mMargin;

    [SerializeField, HideInInspector]
    string prefix;
    [SerializeField, HideInInspector]
    string postfix;
    [SerializeField, HideInInspector]
    int offset = 0;
    [SerializeField, HideInInspector]
    bool  zero2ten = false;

    [SerializeField, HideInInspector]
    List<UISprite> mSprites = new List<UISprite>();

    // 自定义字符,由0~9及负号和小数点组成
    [SerializeField, HideInInspector]
    List<string> mCustomKey = new List<string>();
    /// <summary>
    /// Parallel to mCustomKey: the value at an index is the sprite name for the key at the same
    /// index.
    /// </summary>
    [SerializeField, HideInInspector]
    List<string> mCustomValue = new List<string>();

    public string Number
    {
        get { return mNumber; }
        set
        {
            mNumber = value;
            SetNumber(mNumber);
        }
    }

    public string Prefix
    {
        get { return prefix; }
        set { prefix = value; }
    }
    public string Postfix
    {
        get { return postfix; }
        set { postfix = value; }
    }
    public int Offset
    {
        get { return offset; }
        set { offset = value; }
    }
    public int Margin
    {
        get { return mMargin; }
        set { mMargin = value; }
    }
    public bool Zero2ten
    {
        get { return zero2ten; }
        set { zero2ten = value; }
    }

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            mAtlas = value;
            // Pushes the new atlas onto sprites that already exist. Sprites built later take
            // mAtlas in AddSprite and again in SetNumber.
            DoSprites(
                (sprite) =>
                {
                    sprite.atlas = value;
                });
        }
    }

    public string GetFormatNumber(int num)
    {
        int tempOffset = offset;
        // With zero2ten, digits 1..9 map to 0..8 and 0 maps to 9. For example, with offset 0 and
        // prefix "n", 3 gives "n2" and 0 gives "n9".
        if (zero2ten)
        {
            tempOffset -= 1;
            if (num == 0)
            {
                tempOffset += 10;
            }
        }
        return prefix + (num + tempOffset) + postfix;
    }

    public string GetFormatNumber(string num)
    {
        int tempNum;
        // Characters that do not parse as an integer, such as "-" or ".", fall through to the
        // custom table.
        if (int.TryParse(num, out tempNum))
        {
            return GetFormatNumber(tempNum);
        }
        else
        {
            return GetCustomNumber(num);
        }

    }
    public string GetCustomNumber(string num)
    {
        for (int i = 0; i < mCustomKey.Count; i++)
        {
            if (mCustomKey[i].Equals(num))
            {
                return mCustomValue[i];
            }
        }
        // A key that was never registered is returned unchanged and used as the sprite name
        // directly.
        return num;
    }

    public void SetCustomFormater(string key, string value)
    {
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
        {
            return;
        }

        // Duplicate keys are ignored, so the first value registered for a key stays. Adding to
        // both lists together keeps their indices aligned.
        if (mCustomKey.Contains(key))
        {
            return;
        }

        mCustomKey.Add(key);
        mCustomValue.Add(value);
    }

    void DoSprites(System.Action<UISprite> action)
    {
        if (this.mSprites == null)
        {
            return;
        }

        foreach (var sprite in this.mSprites)
        {
            action(sprite);
        }
    }

    public UISprite AddSprite() {
        return NGUITools.AddSprite(gameObject, mAtlas, string.Empty);
    }

    public Vector3 GetLocalPosition(int i,int count)
    {
        return GetLocalPosition(i, count, Pivot.Center);
    }

    public Vector3 GetLocalPosition(int i, int count, Pivot pivot)
    {
        Vector2 pos = Vector2.zero;
        int step = width + mMargin;
        // Example: width 20, margin 4 and count 3 give a step of 24 and a total of 48. Center
        // places the sprites at -24, 0 and 24; other pivots place them at 0, 24 and 48. Integer
        // division rounds an odd total down.
        int totalWidth = (count - 1) * step;

        pos.x = i * step;
        switch (pivot)
        {
            case UIWidget.Pivot.Center:
                pos.x -= totalWidth / 2;
                break;
            default:
                break;
        }

        return pos;
    }

    void SetNumber(string numberString)
    {
        // A null or empty string removes every sprite.
        if (string.IsNullOrEmpty(numberString))
        {
            SetSpritesLength(string.Empty);
            return;
        }
        int curLength = numberString.Length;
        SetSpritesLength(numberString);
        // After SetSpritesLength the list has exactly one slot per character, so Substring(i, 1)
        // stays in range.
        for (int i = 0, imax = mSprites.Count; i < imax; i++)
        {
            string numberChar = numberString.Substring(i, 1);

            // Unity's null check also catches sprites that were destroyed elsewhere, and those
            // slots are rebuilt.
            if (!mSprites[i])
            {
                mSprites[i] = AddSprite();
            }
            var temp = mSprites[i];
            temp.name = numberChar;
            temp.spriteName = GetFormatNumber(numberChar);
            temp.width = width;
            temp.height = height;
            temp.depth = depth;
            temp.atlas = mAtlas;
            temp.color = color;
            temp.transform.localPosition = GetLocalPosition(i, curLength,pivot);
        }
    }

  
    void SetSpritesLength(string numberString)
    {
        int length = numberString.Length;

        if (this.mSprites == null)
        {
            return;
        }

        // The decrement and increment cancel out, so i stays at length while RemoveAt shrinks the
        // list until Count equals length.
        for (int i = length; i < this.mSprites.Count; i--, i++ )
        {
            UISprite sprite = this.mSprites[i];
            if (sprite)
            {
                // Destroy is not allowed outside play mode, so DestroyImmediate is used there
                // instead.
                if (Application.isPlaying)
                {
                    Destroy(sprite.gameObject);
                }
                else
                {
                    DestroyImmediate(sprite.gameObject);
                }
            }
            this.mSprites.RemoveAt(i);
        }

        int spritesLength = mSprites.Count;
        // Growing the list adds null placeholders, which SetNumber then fills with new sprites.
        for (int i = spritesLength; i < length; i++)
        {
            this.mSprites.Add(null);
        }
    }
}
