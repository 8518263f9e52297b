/*
 * Static helpers for GUI layout: building, centering and scaling Rects, turning a rect into
 * screen-centered y-up coordinates, and drawing non-negative integers cut from a strip image of
 * the digits 0-9. DrawDigit splits a number into characters and hands each one, with its offset
 * cell, to DrawSingleDigit, which clips the strip down to a single digit.
 */
using UnityEngine;



public class Element
{
    static public Rect fullRect = new Rect(0, 0, 720, 1280);
    /// <summary>
    /// Scratch rect shared by several builders; Rect is a struct, so each return hands out a copy
    /// that later calls don't alter.
    /// </summary>
    static Rect tempRect = new Rect();

    static public Rect GetRect(float x, float y, float width, float height)
    {
        tempRect.x = x;
        tempRect.y = y;
        tempRect.width = width;
        tempRect.height = height;

        return tempRect;
    }

    /// <summary>
    /// Centers a tw*th rect inside the w*h rect at x, y
    /// </summary>
    static public Rect GetRect(float tw, float th, float x, float y, float w, float h)
    {
        // Example: a 100x50 rect centered in (0, 0, 200, 100) gives (50, 25, 100, 50).
        return new Rect(x + (w - tw) / 2, y + (h - th) / 2, tw, th);
    }

    static public Rect GetRect(float tw, float th, Rect rect)
    {
        return GetRect(tw, th, rect.x, rect.y, rect.width, rect.height);
    }


    static public Rect GetGUITxRect(Vector2 autoScale, Rect rect)
    {
        rect.x *= autoScale.x;
        rect.y *= autoScale.y;
        rect.width *= autoScale.x;
        rect.height *= autoScale.y;

        // After scaling, moves the origin to the screen center and flips y so it grows upward.
        // Example: on a 720x1280 screen, (0, 0, 100, 50) at scale 1 becomes (-360, 590, 100, 50).
        rect.x = rect.x - Screen.width / 2;
        rect.y = -rect.y + Screen.height / 2 - rect.height;

        return rect;
    }

    /// <summary>
    /// Scales the rect around the point sx, sy
    /// </summary>
    static public Rect GetScaleRect(float scale, float sx, float sy, float x, float y, float w, float h)
    {
        tempRect.x = sx + (x - sx) * scale;
        tempRect.y = sy + (y - sy) * scale;
        tempRect.width = w * scale;
        tempRect.height = h * scale;

        return tempRect;
    }

	static public Rect GetScaleRect(float scale, Vector2 center, float x, float y, float w, float h)
	{
		return GetScaleRect(scale, center.x, center.y, x, y, w, h);
	}
	

    /// <summary>
    /// Scales the rect around its own center
    /// </summary>
    static public Rect GetScaleRect(float scale, float x, float y, float w, float h)
    {
        // Example: scale 2, x = 10, w = 20 gives x = 0 and width 40, so the center stays at 20.
        tempRect.x = x - w * (scale - 1) / 2;
        tempRect.y = y - h * (scale - 1) / 2;
        tempRect.width = w * scale;
        tempRect.height = h * scale;

        return tempRect;
    }

    static public Rect GetScaleRect(float scale, Rect rect)
    {
        // Six float arguments resolve to the separate x/y scale overload, which returns a new Rect
        // rather than tempRect.
        return GetScaleRect(scale, scale, rect.x, rect.y, rect.width, rect.height);
    }

    static public Rect GetScaleRect(Vector2 scale, Rect rect)
    {
        return GetScaleRect(scale.x, scale.y, rect.x, rect.y, rect.width, rect.height);
    }

    static public Rect GetScaleRect(float xscale, float yscale, float x, float y, float w, float h)
    {
        return new Rect(x - w * (xscale - 1) / 2, y - h * (yscale - 1) / 2, w * xscale, h * yscale);
    }


    //Scale each increase of 10, 10 to stop
    //Eg: index = 0, 1, 2, ... indexMax = 10, offset = 10, the result are: 0, 1, 2, ... 10
    static public int GetMoveValue(int index, int indexMax, int offset)
    {
        // Multiplies before dividing: index 3, indexMax 4, offset 10 gives 7. An indexMax of zero
        // throws DivideByZeroException.
        return index * offset / indexMax;
    }

    static public Color Alpha(float alpha, Color resource)
    {
        // Color is a struct, so only this copy changes; the caller's color keeps its alpha.
        resource.a = alpha;
        return resource;
    }



    static public void DrawDigit(int num, Rect drawRect, float drawSpace, GUIStyle style)
    {
        //The picture holds the digits 0-9
        num = Mathf.Max(0, num);
        string numS = num + string.Empty;
        int bit = numS.Length;
        int single;
        for (int i = 0; i < bit; i++)
        {
            single = System.Convert.ToInt32(numS.Substring(i, 1));
            // drawRect.width spans all ten digits; each cell is width/10 wide and the next starts
            // width/10 + drawSpace further right. Example: width 200 and drawSpace 2 put the
            // digits of 345 at x, x + 22 and x + 44.
            DrawSingleDigit(single, new Rect(drawRect.x + (drawRect.width / 10 + drawSpace) * i, drawRect.y, drawRect.width, drawRect.height), style);
        }
    }


    static public void DrawDigit(int num, Rect drawRect, float drawSpace, Texture texture)
    {
        //The picture holds the digits 0-9
        num = Mathf.Max(0, num);
        string numS = num + string.Empty;
        int bit = numS.Length;
        int single;
        for (int i = 0; i < bit; i++)
        {
            single = System.Convert.ToInt32(numS.Substring(i, 1));

            //Set the start position
            DrawSingleDigit(single, new Rect(drawRect.x + (drawRect.width / 10 + drawSpace) * i, drawRect.y, drawRect.width, drawRect.height), texture);
        }
    }

    static public void DrawDigit(int num, int bit, Rect drawRect, float drawSpace, GUIStyle style)
    {
        num = Mathf.Max(0, num);
        string numS = num + string.Empty;

        // Left-pads with zeros, so 7 with bit 3 draws 007; numbers longer than bit are drawn in
        // full.
        for (int i = numS.Length; i < bit; i++)
        {
            numS = "0" + numS;
        }

        int length = numS.Length;
        int single;
       
        for (int i = 0; i < length; i++)
        {
            single = System.Convert.ToInt32(numS.Substring(i, 1));

            DrawSingleDigit(single, new Rect(drawRect.x + (drawRect.width / 10 + drawSpace) * i, drawRect.y, drawRect.width, drawRect.height), style);
        }
    }

    static public void DrawSingleDigit(int num, Rect drawRect, GUIStyle style)
    {
        GUI.BeginGroup(new Rect(drawRect.x, drawRect.y, drawRect.width / 10, drawRect.height));
        {
            // Shifting the strip left by num cells shows only digit num through the clipped group.
            // Example: width 200 and num 3 place the strip at -60, exposing its 60-80 slice.
            GUI.Box(new Rect(-drawRect.width / 10 * num, 0, drawRect.width, drawRect.height), string.Empty, style);
        }
        GUI.EndGroup();
    }

    static public void DrawSingleDigit(int num, Rect drawRect, Texture texture)
    {
        GUI.BeginGroup(new Rect(drawRect.x, drawRect.y, drawRect.width / 10, drawRect.height));
        {
            GUI.DrawTexture(new Rect(-drawRect.width / 10 * num, 0, drawRect.width, drawRect.height), texture);
        }
        GUI.EndGroup();
    }

    static public void ResetTransform(Transform transform)
    {
        transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
    }


}
