/*
 * Models a horizontally sliding strip of rectangles in which member i sits (i - focus) slots of
 * width space from the base rectangle. While a touch that began inside the window drags sideways,
 * every rect is offset by the drag; otherwise each Update steps the rects toward the slots for
 * index.next or eases a short drag back. Released decides from the drag length whether to advance
 * the index, and then notifies the listener and the change handlers.
 */
using UnityEngine;
using System;
using System.Linq;

public class Window
{
	public const byte DIRECTION_UD = 0x00;

	public const byte DIRECTION_LR = 0x01;

	private Index index;

	public Rect[] members;

	public Rect[] dragingMembers;

	public bool islock;

	private float space;

	private float speed;

	private Rect window;

	private Rect member;

	private Vector2 begin;

	private Vector2 drag;

	public delegate void ChangeWindowHandler(Window window);

	public delegate void DragWindowHandler(Window window);

	public event DragWindowHandler dragWindowHandler;

	public event ChangeWindowHandler changeWindowHandler;

	private float triggerOffset = 20;

	private Window.WindowListener listener;

	public Rect Member
	{
		get { return member; }
		set { member = value; }
	}

	public Index Index
	{
		get { return this.index; }
		set { this.index = value; }
	}

	public float WindowSpace
	{
		get { return this.space; }
		set { this.space = value; }
	}

	public Window(Index index, Rect member, float frame)
	{
		this.index = index;
		this.member = member;
		this.window = member;
		// A drag must exceed a tenth of the member width to count, e.g. 12 units for a 120-wide
		// member.
		this.triggerOffset = member.width / 10;
		this.space = member.width;

		members = new Rect[index.focusLen];
		dragingMembers = new Rect[index.focusLen];

		for (int i = 0; i < members.Length; i++)
		{
			members[i] = new Rect((i - index.focus) * space + member.x, member.y, space, member.height);
			dragingMembers[i] = members[i];
		}
		
		// Speed is in units per second, so sliding one slot takes frame seconds.
		this.speed = space / frame;
	}
	
	public Window(Index index, Rect window, Rect member, float space, float frame, WindowListener windowListener)
	{
		this.index = index;
		this.member = member;
		this.window = window;
		this.triggerOffset = member.width / 10;
		this.space = space;

		members = new Rect[index.focusLen];
		dragingMembers = new Rect[index.focusLen];

		for (int i = 0; i < members.Length; i++)
		{
			members[i] = new Rect((i - index.focus) * space + member.x, member.y, member.width, member.height);
			dragingMembers[i] = members[i];
		}

		// Here speed is twice the last argument, in units per second, independent of space.
		speed = frame * 2;

		this.listener = windowListener;
	}

	private void OnDragWindowEvent()
	{
		if (dragWindowHandler != null)
		{
			dragWindowHandler(this);
		}
	}

	private void OnChangeWindowEvent()
	{
		if (changeWindowHandler != null)
		{
			changeWindowHandler(this);
		}
	}

	public void Update(Vector2 begin, Vector2 drag)
	{
		if (!islock && IsDrag(begin, drag))
		{
			Drag(begin, drag);
			OnDragWindowEvent();
		}
		else
		{
			Run();
		}
	}

	private bool IsDrag(Vector2 begin, Vector2 drag)
	{
		// Maps the touch start from screen pixels into the plan's coordinate size before testing
		// the window rect.
		Vector2 p = new Vector2(begin.x * UI.planWidth / Screen.width, begin.y * UI.planHeight / Screen.height);
		return window.Contains(p) && drag.x != 0;
	}

	private void Drag(Vector2 begin, Vector2 drag)
	{
		this.drag = drag;

		for (int i = 0; i < dragingMembers.Length; i++)
		{
			// Offsets are taken from members, which hold the resting positions, so each call
			// replaces the drag rather than adding to it.
			dragingMembers[i].x = members[i].x + drag.x;
		}
	}

	public void Run()
	{
		if (index.next == index.focus)
		{
			Reset();
			return;
		}

		float x;

		for (int i = 0; i < dragingMembers.Length; i++)
		{
			// Target x for member i once next becomes the focus; when a member is found already on
			// its target, the index commits and drag is cleared.
			x = (i - index.next) * space + member.x;
			if (dragingMembers[i].x == x)
			{
				index.SetIndex(index.next);
				drag = Vector2.zero;
				return;
			}

			dragingMembers[i].x = To(dragingMembers[i].x, x, speed * Time.deltaTime);
			members[i] = dragingMembers[i];
		}
	}

	public float GetOffset(int memberId)
	{
		// E.g. 0 for the focused member at rest and space for the one after it.
		return dragingMembers[memberId].x - member.x;
	}

	private void Reset()
	{
		if (drag.x == 0)
		{
			return;
		}

		// Eases a drag that was too short back to zero while the members keep their resting
		// positions.
		drag.x = To(drag.x, 0, speed * Time.deltaTime);

		for (int i = 0; i < dragingMembers.Length; i++)
		{
			dragingMembers[i].x = members[i].x + drag.x;
		}
	}

	public bool Released()
	{
		bool isValid = Mathf.Abs(drag.x) > triggerOffset;

		if (isValid)
		{
			// Dragging right, with positive x, moves the index back one; dragging left moves it
			// forward.
			int sign = Math.Sign(drag.x);
			Next(-sign);

			if (listener != null)
			{
				listener.Released(this, isValid);
			}
		}
		else
		{
			OnChangeWindowEvent();
		}

		return isValid;
	}

	public void Next(int offset)
	{
		index.Next(offset);
		OnChangeWindowEvent();
	}

	private float To(float source, float target, float speed)
	{
		if (source == target)
			return target;

		// Steps by speed and snaps once within one step, e.g. 10 toward 0 at speed 4 gives 6, then
		// 2, then 0.
		if (Mathf.Abs(target - source) < Mathf.Abs(speed))
		{
			return target;
		}

		if (source > target)
		{
			source -= speed;
		}
		else
		{
			source += speed;
		}

		return source;
	}

	public abstract class WindowListener
	{
		internal abstract void Released(Window window, bool isValid);
	}
}
