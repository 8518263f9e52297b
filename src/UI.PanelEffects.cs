/*
 * Plays show and hide animations on NGUI panels and offers static helpers that find a UI object by
 * path and set its number, sprite, color or component. UIEffect configures the tween components
 * for the chosen effect, hooks the main tweener's finish to a completion step, then restarts every
 * configured tween. Hide effects are counted in uie_cnt, and the input flags keyBack and
 * clickScreen are cleared when a show finishes or the last pending hide ends, subject to further
 * state flags.
 */
using UnityEngine;

public partial class UI : GameContraler
{
	private enum SceneObjects
	{
		PlaneAxis,
		FirstGiftOfRank,
		RankTop,
		RankBottom,
		ScreenLock,
	}

	private enum ScreenBackground : int
	{
		Menu = 0,
		Daily = 1,
		Plane = 2,
		Rank = 3,
	};

	/* 系统效果 */
	public enum PanelEffectType
	{
		OutStage2Top,
		InStage3,
		OutStage3,
		InStage4,
		OutStage4,
		FadeOut,
		FadeIn,
		NumFadeOut,
		NumFadeIn,
		BackgroundFadeOut,
		BackgroundFadeIn,
		RotationFadeIn,
		RotationFadeOut,
		CountdownNumFI,
		CountdownNumFO,
		ScrollIn,
		ScrollOut,
		GiftIn,
		GiftOut,
		BuyFadeOut,
		BuyFadeIn,
		/// <summary>
		/// Types with no case in UIEffect (BuyFadeOut, BuyFadeIn, NONE) add no tweens, so the show
		/// or hide completion runs at once.
		/// </summary>
		NONE,
	};

	private class PlaneWindowListener : Window.WindowListener
	{
		/// <summary>
		/// Ignores every release, valid or not.
		/// </summary>
		internal override void Released(Window window, bool isValid) { }
	}

	private class WingsWindowListener : Window.WindowListener
	{
		internal override void Released(Window window, bool isValid)
		{
			if (!isValid)
			{
				return;
			}
			// Window.Released calls this after moving the index, so next already holds the newly
			// chosen wings slot.
			player.ChangeWings(window.Index.next);
		}
	}

	/// <summary>
	/// Returns the tweener whose finish drives completion, or null when the effect type has no
	/// case. noDisableSelf keeps the panel's own object active after a hide while its children stay
	/// off.
	/// </summary>
	public static UITweener UIEffect(GameObject panel, PanelEffectType panelEffectType, bool enabled, bool noDisableSelf)
	{
		if (enabled == false)
		{
			// Counts a pending hide; each hide's completion decrements it, e.g. two overlapping
			// hides raise it to 2 and input is released only when the second one ends.
			uie_cnt++;
		}

		UITweener uiTweener = null;

		TweenTransform fromTransformToTransform = null;

		TweenAlpha tweenAlpha = null;

		TweenRotation tweenRotation = null;

		TweenScale tweenScale = null;

		TweenPosition tweenPosition = null;
		// Most cases use AddMissingComponent, which reuses a tween already on the panel, so
		// settings not assigned here, such as duration, delay or curve, carry over from the last
		// effect played on it.
		switch (panelEffectType)
		{
			case PanelEffectType.GiftIn:
				tweenPosition = panel.AddMissingComponent<TweenPosition>();
				tweenPosition.from = panel.transform.localPosition;
				// Drops 20 units below the current local position while growing from zero scale.
				tweenPosition.to = panel.transform.localPosition + Vector3.up * -20;
				tweenPosition.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringOneIn);

				tweenScale = panel.AddMissingComponent<TweenScale>();
				tweenScale.from = Vector3.zero;
				tweenScale.to = Vector3.one;
				tweenScale.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringOneIn);

				uiTweener = tweenPosition;
				break;
			case PanelEffectType.GiftOut:
				tweenPosition = panel.AddMissingComponent<TweenPosition>();
				tweenPosition.from = panel.transform.localPosition;
				// Flies to the fixed point (240, 800) while shrinking to nothing.
				tweenPosition.to = new Vector3(240, 800, 0);
				tweenPosition.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);

				tweenScale = panel.AddMissingComponent<TweenScale>();
				tweenScale.from = Vector3.one;
				tweenScale.to = Vector3.zero;
				tweenScale.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringOneIn);

				uiTweener = tweenPosition;
				break;
			case PanelEffectType.OutStage2Top:
				{
					// AddComponent adds fresh TweenTransform and TweenAlpha components on every
					// call, even if the panel already has some.
					fromTransformToTransform = panel.AddComponent<TweenTransform>();

					tweenAlpha = panel.AddComponent<TweenAlpha>();

					fromTransformToTransform.from = panel.transform;

					fromTransformToTransform.to = SceneObject.GameObjects["Panel Position Top"].transform;

					tweenAlpha.from = 1f;

					tweenAlpha.to = 0.5f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.OutStage3:
				{
					tweenRotation = panel.AddMissingComponent<TweenRotation>();
					// Turns from the current rotation to 180 degrees about Y while receding to
					// depth 1000 toward the upper left; unlike the other stage cases it sets its
					// fade to 0.75 seconds and returns the rotation tweener.
					tweenRotation.from = tweenRotation.transform.localEulerAngles;
					tweenRotation.to = Vector3.up * 180;

					tweenPosition = panel.AddMissingComponent<TweenPosition>();
					tweenPosition.from = new Vector3(0f, 0f, 0);
					tweenPosition.to = new Vector3(-240f, 400f, 1000);

					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 1f;
					tweenAlpha.to = 0f;
					tweenAlpha.duration = 0.75f;

					uiTweener = tweenRotation;
					break;
				}
			case PanelEffectType.InStage3:
				{
					tweenRotation = panel.AddMissingComponent<TweenRotation>();
					// Mirror of OutStage3: turns back from 180 degrees and arrives from the upper
					// right at depth 1000 while fading in.
					tweenRotation.from = Vector3.up * 180;
					tweenRotation.to = Vector3.zero;

					tweenPosition = panel.AddMissingComponent<TweenPosition>();
					tweenPosition.from = new Vector3(240f, 400f, 1000);
					tweenPosition.to = new Vector3(0, 0, 0);

					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 0f;
					tweenAlpha.to = 1f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.InStage4:
				{
					tweenRotation = panel.AddMissingComponent<TweenRotation>();
					tweenRotation.from = Vector3.up * 180;
					tweenRotation.to = Vector3.zero;

					tweenPosition = panel.AddMissingComponent<TweenPosition>();
					// Same as InStage3 but from the wider corner (360, 640), the mirror of
					// OutStage4's exit point.
					tweenPosition.from = new Vector3(360f, 640f, 1000);
					tweenPosition.to = new Vector3(0, 0, 0);

					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 0f;
					tweenAlpha.to = 1f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.OutStage4:
				{
					tweenRotation = panel.AddMissingComponent<TweenRotation>();
					tweenRotation.from = tweenRotation.transform.localEulerAngles;
					tweenRotation.to = Vector3.up * 180;

					tweenPosition = panel.AddMissingComponent<TweenPosition>();
					tweenPosition.from = new Vector3(0f, 0f, 0);
					tweenPosition.to = new Vector3(-360f, 640, 1000);

					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 1f;
					tweenAlpha.to = 0f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.FadeOut:
				{
					// FadeOut, BackgroundFadeOut and RotationFadeOut differ only in duration
					// (0.25, 1 and 0.5 seconds): each fades to clear while growing to 1.5 times
					// size, and the Rotation variant adds no rotation.
					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 1f;
					tweenAlpha.to = 0f;
					tweenAlpha.duration = 0.25f;

					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.from = Vector3.one;
					tweenScale.to = Vector3.one * 1.5f;
					tweenScale.duration = 0.25f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.FadeIn:
				{
					// The fade-in counterparts reverse this, shrinking from 1.5 times size to
					// normal as they appear.
					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 0f;
					tweenAlpha.to = 1f;
					tweenAlpha.duration = 0.25f;

					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.from = Vector3.one * 1.5f;
					tweenScale.to = Vector3.one;
					tweenScale.duration = 0.25f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.NumFadeOut:
				{
					// The Num effects use Tools.AddComponent instead and double the scale over 0.4
					// seconds.
					tweenAlpha = Tools.AddComponent<TweenAlpha>(panel);
					tweenAlpha.from = 1f;
					tweenAlpha.to = 0f;
					tweenAlpha.duration = 0.4f;

					tweenScale = Tools.AddComponent<TweenScale>(panel);
					tweenScale.from = Vector3.one;
					tweenScale.to = Vector3.one * 2;
					tweenScale.duration = 0.4f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.NumFadeIn:
				{
					tweenAlpha = Tools.AddComponent<TweenAlpha>(panel);
					tweenAlpha.from = 0f;
					tweenAlpha.to = 1f;
					tweenAlpha.duration = 0.4f;

					tweenScale = Tools.AddComponent<TweenScale>(panel);
					tweenScale.from = Vector3.one * 2;
					tweenScale.to = Vector3.one;
					tweenScale.duration = 0.4f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.BackgroundFadeOut:
				{
					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 1f;
					tweenAlpha.to = 0f;
					tweenAlpha.duration = 1f;

					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.from = Vector3.one;
					tweenScale.to = Vector3.one * 1.5f;
					tweenScale.duration = 1f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.BackgroundFadeIn:
				{
					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 0f;
					tweenAlpha.to = 1f;
					tweenAlpha.duration = 1f;

					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.from = Vector3.one * 1.5f;
					tweenScale.to = Vector3.one;
					tweenScale.duration = 1f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.RotationFadeOut:
				{
					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 1f;
					tweenAlpha.to = 0f;
					tweenAlpha.duration = 0.5f;

					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.from = Vector3.one;
					tweenScale.to = Vector3.one * 1.5f;
					tweenScale.duration = 0.5f;

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.RotationFadeIn:
				{
					tweenRotation = panel.AddMissingComponent<TweenRotation>();
					// Spins about Y from the current angle plus planWidth degrees back to the
					// current angle over 0.75 seconds, longer than its 0.5-second fade, and the
					// rotation is returned so completion waits for the spin.
					tweenRotation.from = panel.transform.localEulerAngles + Vector3.up * planWidth;
					tweenRotation.to = panel.transform.localEulerAngles;
					tweenRotation.duration = 0.75f;
					tweenRotation.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);

					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 0f;
					tweenAlpha.to = 1f;
					tweenAlpha.duration = 0.5f;

					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.from = Vector3.one * 1.5f;
					tweenScale.to = Vector3.one;
					tweenScale.duration = 0.5f;

					uiTweener = tweenRotation;
					break;
				}
			case PanelEffectType.CountdownNumFO:
				{
					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 1f;
					tweenAlpha.to = 0f;
					tweenAlpha.duration = 0.50f;
					// Holds the number for half a second before fading and growing, so the whole
					// exit lasts one second.
					tweenAlpha.delay = 0.5f;

					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.from = Vector3.one;
					tweenScale.to = Vector3.one * 1.5f;
					tweenScale.duration = 0.50f;
					tweenScale.delay = 0.5f;
					tweenScale.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringOneIn);

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.CountdownNumFI:
				{
					tweenRotation = panel.AddMissingComponent<TweenRotation>();
					// One full turn in 0.35 seconds; the zero delays undo any delay left by
					// CountdownNumFO on a reused component.
					tweenRotation.from = panel.transform.localEulerAngles + Vector3.up * 360;
					tweenRotation.to = panel.transform.localEulerAngles;
					tweenRotation.duration = 0.35f;
					tweenRotation.delay = 0f;
					tweenRotation.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.In0Out0);

					tweenAlpha = panel.AddMissingComponent<TweenAlpha>();
					tweenAlpha.from = 0f;
					tweenAlpha.to = 1f;
					tweenAlpha.duration = 0.50f;
					tweenAlpha.delay = 0f;

					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.from = Vector3.one * 1.5f;
					tweenScale.to = Vector3.one;
					tweenScale.duration = 0.50f;
					tweenScale.delay = 0f;
					tweenScale.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringOneIn);

					uiTweener = tweenAlpha;
					break;
				}
			case PanelEffectType.ScrollIn:
				{
					tweenScale = panel.AddMissingComponent<TweenScale>();
					// Unrolls horizontally from zero width, at 0.8 height, while sliding in from
					// 480 units left; ScrollOut runs the same path backwards.
					tweenScale.from = new Vector3(0f, 0.8f, 1f);
					tweenScale.to = Vector3.one;
					tweenScale.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringTwoOut);

					tweenPosition = panel.AddMissingComponent<TweenPosition>();
					tweenPosition.from = -480 * Vector3.right;
					tweenPosition.to = Vector3.zero;
					tweenPosition.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringTwoOut);

					uiTweener = tweenPosition;
					break;
				}
			case PanelEffectType.ScrollOut:
				{
					tweenScale = panel.AddMissingComponent<TweenScale>();
					tweenScale.to = new Vector3(0f, 0.8f, 1f);
					tweenScale.from = Vector3.one;
					tweenScale.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringTwoOut);

					tweenPosition = panel.AddMissingComponent<TweenPosition>();
					tweenPosition.to = -480 * Vector3.right;
					tweenPosition.from = Vector3.zero;
					tweenPosition.animationCurve = Tools.CreateAnimCurve(Tools.AnimCurveName.SpringTwoOut);

					uiTweener = tweenPosition;
					break;
				}
		}
		if (enabled)
		{
			// The panel is shown at once, and the tweens then animate it into place.
			panel.SetActiveRecursively(true);
			print(">>>>>>>>>>  start:" + me.keyBack + " isTip:" + me.isTip);
			// The third argument makes the callback one-shot, so reusing the same tweener on later
			// calls does not stack old completion handlers.
			if (uiTweener)
				EventDelegate.Add(uiTweener.onFinished, () =>
				{
					if (me.isTip && !me.isUpgrade)
					{
						me.clickScreen = false;
						me.keyBack = false;
					}
				}, true);
			else if (me.isTip && !me.isUpgrade)
			{
				// Without a tweener the tip case releases input immediately.
				me.clickScreen = false;
				me.keyBack = false;
			}
		}
		else
		{
			if (uiTweener)
				EventDelegate.Add(uiTweener.onFinished, () =>
				{
					// Hiding resets only local position and rotation; scale and alpha stay where
					// the tween left them until the next effect's from values overwrite them.
					panel.SetActiveRecursively(false);
					panel.transform.localPosition = Vector3.zero;
					panel.transform.localEulerAngles = Vector3.zero;
					// SetActiveRecursively turned the root off as well; this turns just the root
					// back on and leaves its children inactive.
					if (noDisableSelf)
						panel.active = true;

					// The floor at zero keeps extra completions from driving the count negative.
					if (uie_cnt > 0)
						uie_cnt--;
					// Input is released when no hide is pending and no lottery, upgrade or
					// text-tip state is set; returning from the wing shop also drops
					// Tip.RootCamera back to depth 0.
					if (uie_cnt == 0 && !me.isLottery && !me.isUpgrade && !me.isTextTip)
					{
						me.keyBack = false;
						me.clickScreen = false;
						if (me.isBackWingFromShop)
						{
							Tip.RootCamera.depth = 0;
							me.isBackWingFromShop = false;
						}
					}

					print("<<<<<<<<<<<<<<<<<<  end:" + uie_cnt);
				}, true);
			else
			{
				// Same completion as the tweened hide, run immediately because there is no tweener
				// to wait for.
				panel.SetActiveRecursively(false);
				panel.transform.localPosition = Vector3.zero;
				panel.transform.localEulerAngles = Vector3.zero;
				if (noDisableSelf)
					panel.active = true;

				if (uie_cnt > 0)
					uie_cnt--;
				if (uie_cnt == 0 && !me.isLottery && !me.isUpgrade && !me.isTextTip)
				{
					me.keyBack = false;
					me.clickScreen = false;
					if (me.isBackWingFromShop)
					{
						Tip.RootCamera.depth = 0;
						me.isBackWingFromShop = false;
					}
				}

				print("<<<<<<<<<<<<<<<<<<  end:" + uie_cnt);
			}
		}
		// Every configured tween is rewound and started, including ones not returned; the
		// completion callbacks were registered above, before play begins.
		if (fromTransformToTransform)
		{
			fromTransformToTransform.ResetToBeginning();

			fromTransformToTransform.PlayForward();
		}

		if (tweenAlpha)
		{
			tweenAlpha.ResetToBeginning();

			tweenAlpha.PlayForward();
		}

		if (tweenScale)
		{
			tweenScale.ResetToBeginning();

			tweenScale.PlayForward();
		}

		if (tweenRotation)
		{
			tweenRotation.ResetToBeginning();

			tweenRotation.PlayForward();
		}

		if (tweenPosition)
		{
			tweenPosition.ResetToBeginning();

			tweenPosition.PlayForward();
		}

		return uiTweener;
	}

	private UINumber SetUINumber(string path, int number)
	{
		return SetUINumber(path, number.ToString());
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so a hidden path yields null; a found object
	/// without UINumber also returns null and nothing is set.
	/// </summary>
	public static UINumber SetUINumber(string path, string numberString)
	{
		GameObject go = GameObject.Find(path);

		if (!go)
		{
			return null;
		}
		UINumber number = go.GetComponent<UINumber>();

		if (number)
		{
			number.Number = numberString;
		}

		return number;
	}

	/// <summary>
	/// Same lookup as SetUINumber, but assigns the string as the sprite name.
	/// </summary>
	public static UISprite SetUISprite(string path, string numberString)
	{
		GameObject uiobj = GameObject.Find(path);

		if (!uiobj)
		{
			return null;
		}
		UISprite uisp = uiobj.GetComponent<UISprite>();

		if (uisp)
		{
			uisp.spriteName = numberString;
		}

		return uisp;
	}

	/// <summary>
	/// Returns null when the path is not found or the object lacks T.
	/// </summary>
	public static T GetComponent<T>(string path) where T : Component
	{
		GameObject uiobj = GameObject.Find(path);

		if (!uiobj)
		{
			return null;
		}

		return uiobj.GetComponent<T>();
	}

	/// <summary>
	/// Tints the widget found at path; returns null when the object or the widget is missing.
	/// </summary>
	public static UIWidget SetUIColor(string path, Color color)
	{
		GameObject uiobj = GameObject.Find(path);

		if (!uiobj)
		{
			return null;
		}
		UIWidget widget = uiobj.GetComponent<UIWidget>();
		
		if (widget)
		{
			widget.color = color;
		}

		return widget;
	}
}
