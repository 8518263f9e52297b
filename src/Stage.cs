/*
 * Tours cameras. Start switches to "Camera Move" and moves from the main camera to the first named
 * camera. Each stop then waits delays[i] + lookTime before moving on to the next, and the last
 * stop returns to "Main Camera". delays needs one more entry than cameraNames.
 */
using UnityEngine;

public class Stage : MonoBehaviour
{
    public string[] cameraNames;
	public float[] delays;
	public float lookTime;		// 观察时间
	
	private int cameraIndex;
	private float delay = -1;
	
	void Start()
	{
		SecurityCamera.ChangeCamera("Camera Move");
		SecurityCamera.currentScript.TransfromTowards("Main Camera", cameraNames[0], delays[0]);

		cameraIndex = 0;
		delay = GetDelay(cameraIndex);
	}

	void FixedUpdate()
	{
		if (delay == -1)
		{
			return;
		}
		
		if (delay > 0)
		{
			delay -= Time.deltaTime;
			return;
		}

		cameraIndex ++;
		// With two cameras, index 1 moves between them, index 2 returns to the main camera and
		// index 3 stops.
		if (cameraIndex > cameraNames.Length)
		{
			enabled = false;
			return;
		}

		// 最后一次返回
		if (cameraIndex == cameraNames.Length)
		{
			SecurityCamera.currentScript.CameraTowards(cameraNames[cameraIndex - 1], "Main Camera", delays[cameraIndex]);
		}
		else
		{
			SecurityCamera.currentScript.TransfromTowards(cameraNames[cameraIndex - 1], cameraNames[cameraIndex], delays[cameraIndex]);
		}

		delay = GetDelay(cameraIndex);
	}
	
	private float GetDelay(int index)
	{
		return delays[index] + lookTime;
	}

}
