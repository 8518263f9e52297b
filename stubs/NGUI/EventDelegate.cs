// Stands in for NGUI's EventDelegate: a callback kept in a list (UITweener.onFinished), optionally one-shot.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	public bool oneShot;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public void Execute()
	{
		if (mCallback != null) mCallback();
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	// The same callback is kept once per list.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null || callback == null) return null;
		foreach (EventDelegate ed in list)
			if (callback.Equals(ed.mCallback)) return ed;
		EventDelegate added = new EventDelegate(callback);
		added.oneShot = oneShot;
		list.Add(added);
		return added;
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		Add(list, callback);
	}

	// Runs the entries present when called; one-shot entries leave the list before they run. Entries a callback
	// adds run next time, entries it removes are skipped.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate ed in list.ToArray())
		{
			if (!list.Contains(ed)) continue;
			if (ed.oneShot) list.Remove(ed);
			ed.Execute();
		}
	}
}
