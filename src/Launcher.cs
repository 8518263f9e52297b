/*
 * Runs the opening launch sequence. It spawns the player as its own child, waits, glides forward
 * to the end point, then releases the player and flies back to the start point. At the end it
 * destroys itself and hands over control. The static state moves Start, Emit, End as iTween
 * completion callbacks call Emit and End by name, so renaming those methods breaks the chain.
 */
using UnityEngine;
using System.Collections;

public class Launcher : MonoBehaviour
{
    public enum StateEnum
    {
        Start, Emit, End
    }

    /// <summary>
    /// Static so other code can query IsStage while the launcher runs; Show sets it back to Start.
    /// </summary>
    public static StateEnum state = StateEnum.Start;

    Vector3 end = new Vector3(0, 5.0f, -24.0f);
    Vector3 start = new Vector3(0, 5.0f, -50.0f);
    float showDelay;

    void Start()
    {
        CreatePlayer();
        showDelay = 2.0f;
        StartCoroutine(WaitAndShow(showDelay));
    }
    IEnumerator WaitAndShow(float waitTime)
    {
        yield return new WaitForSeconds(showDelay);
        Show();
    }

    void Show()
    {
        state = StateEnum.Start;
        iTween.MoveTo(gameObject, iTween.Hash("position", end, "time", 2.0f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "Emit"));
    }

    void Emit()
    {
        state = StateEnum.Emit;

        if (Map.me)
        {
            Map.me.SetFastMove(3.0f, 0, 2.0f);
        }

        // Detaching first keeps the player from following the launcher back out and from being
        // destroyed with it in End.
        Player.Instance.transform.parent = null;
        iTween.MoveTo(gameObject, iTween.Hash("position", start, "time", 3.0f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "End"));
        Player.Instance.ComeInStage();
    }

    void End()
    {
        state = StateEnum.End;
        Destroy(gameObject);

        if (Teach.IsFirstTeaching() && !Sound.isFast)
        {
        }

        Player.Instance.ChangeWings(Player.wingType);
        EnemyRunner.IsRun = true;
        Player.CanControl = true;
    }

    public static bool IsStage()
    {
        return state != StateEnum.End;
    }

    public void CreatePlayer()
    {
        // Reuses an existing player instead of creating a second one.
        if (Player.Instance)
        {
            return;
        }

        Object obj = Resources.Load("Prefabs/Player/Player");
        GameObject g = Instantiate(obj, transform.position + new Vector3(0, 4, 0), transform.rotation) as GameObject;
        g.name = "Player";
        g.transform.parent = transform;
        Player.Instance.enabled = true;
        MainScript.me.role = Player.Instance;
    }
}
