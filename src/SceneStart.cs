using UnityEngine;

/// <summary>
/// Menu scene that tilts cj with the device's sideways acceleration.
/// </summary>
public class SceneStart : SceneBase
{
	public Transform cj;

	private Vector3 accer = Vector3.zero;
	private Vector3 curAngles = Vector3.zero;
	private float originX;
	private float speed = 1;
	private float targetZ;
	private bool rotate;
	private float direction = 1;

	// Use this for initialization
	void Start()
	{
		MicData data = new MicData("BGmenu", true);

		MSGCenter.GetInstance().RunListener("PLAY_BGM", data);
		ManagerScene.CurScene = transform;
	}

	// Update is called once per frame
	void Update()
	{
		accer = Input.acceleration;
		// Changes below 0.04 are ignored, so sensor noise doesn't retarget the tilt.
		if (Mathf.Abs(accer.x - originX) > 0.04f)
		{
			direction = -1;
			// The way to turn is from the current angle to the new target.
			if (accer.x * 20 > curAngles.z)
			{
				direction = 1;
			}
			originX = accer.x;
			rotate = true;
			// The target is 20 degrees per unit of acceleration, clamped to ±20. For example, x =
			// 0.5 gives 10 degrees.
			targetZ = accer.x * 20;
			if (targetZ > 20)
			{
				targetZ = 20;
			}
			if (targetZ < -20)
			{
				targetZ = -20;
			}
			if (targetZ < 340 && targetZ > 180)
			{
				targetZ = 340;
			}
		}
		if (rotate)
		{
			// Eases toward the target by 1 degree per frame, the way direction points.
			curAngles += new Vector3(0, 0, speed * direction);
			if (direction > 0)
			{
				if (curAngles.z >= targetZ)
				{
					curAngles.z = targetZ;
					rotate = false;
				}
			}
			else
			{
				if (curAngles.z <= targetZ)
				{
					curAngles.z = targetZ;
					rotate = false;
				}
			}
			cj.localEulerAngles = curAngles;
		}
	}
}
