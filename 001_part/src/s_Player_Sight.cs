/*
 * Drives a player's look direction and first-person camera. set_Sight, set_Sight_Ai and set_Gyro
 * accumulate into _rotation, where x is yaw and y is pitch. Update clamps it and turns the body
 * directly for the local player; remote players instead step toward it at the rate that
 * set_ReceiveCheck derives from network state. Update also scrubs the SIGHT animation by pitch.
 * LateUpdate then moves the camera toward the hint_camera point under the head bone and applies
 * recoil from set_Shake and set_ShakeSniper.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class s_Player_Sight : MonoBehaviour
{
	private enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}

	Transform head;
	Transform hint_camera;
	s_Player player;
	RotationAxes axes = RotationAxes.MouseXAndY;
	float sensitivityX = 1f;
	float sensitivityY = 1f;
	float minimumX = -360F;
	float maximumX = 360F;
	public Vector2 _rotation = new Vector2 ();
	float minimumY = -70F;           
	float maximumY = 60F;
	public float addy = 0;

	string ANI_SIGHT = "SIGHT";
	Quaternion originalRotation;
	float amount_shake;
	public float _frame_angle;
	public float f_turn;
	void Start() 
	{
		player = transform.GetComponent<s_Player>();


		// Both bones must exist, since set_CameraHintPos and LateUpdate read these transforms
		// every frame.
		string head_name = "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Neck/Bip01 Neck1/Bip01 Head";
		head = transform.Find (head_name);
		hint_camera = transform.Find (head_name+"/hint_camera");

		if (rigidbody)
		{
			rigidbody.freezeRotation = true;
		}
		// Every later yaw in _rotation.x is applied on top of this starting local rotation.
		originalRotation = transform.localRotation;
		transform.localRotation = originalRotation * Quaternion.Euler (0, _rotation.x, 0);

		_frame_angle = 0;
	}

	public void set_Sensitive(float set_value)
	{
		// Maps the option value linearly: 0 gives 2, 0.5 gives 6 and 1 gives 10.
		sensitivityX = 2 + set_value * 8;
		sensitivityY = 2 + set_value * 8;
	}

	public void set_ReceiveCheck(int frame)
	{
		PlayerBuffer buffer = player.state;

		#region angle
		float angle = transform.rotation.eulerAngles.y;
		float target_angle = buffer.info_sight.x;
		
		// Finds the shortest difference across the 0/360 wrap: for angle 350 and target 10,
		// abs_dis is 340 and abs_dis2 is 10 + 360 - 350 = 20, so 20 is used.
		float abs_dis = Mathf.Abs (angle - target_angle);
		float abs_dis2 = Mathf.Abs (Mathf.Min (angle, target_angle) + 360 - Mathf.Max (angle, target_angle));
		float angle_by = Mathf.Min (abs_dis, abs_dis2);
		// Spreads the difference over the frame count, so 20 degrees over 4 frames gives a
		// 5-degree step per Update; a frame of 0 gives infinity, or NaN when the angles already
		// match.
		_frame_angle = angle_by / frame;
		#endregion

		#region pos
		float pos_by = Vector3.Distance(transform.position, buffer.info_position);
		float _frame_pos = pos_by / (frame+1);
		#endregion

		player.ai.frame_net = frame;
	}

	void Update ()
	{
		if(player.is_Play() == false)
			return;

		if (axes == RotationAxes.MouseXAndY)
		{
			set_Sensitive(UserData.instance.option.speed);

			// ClampAngle wraps once by 360 and then clamps, so yaw limits of ±360 only wrap, while
			// pitch is held in -70..60.
			_rotation.x = ClampAngle (_rotation.x, minimumX, maximumX);
			_rotation.y = ClampAngle (_rotation.y, minimumY, maximumY);

			Quaternion r = originalRotation * Quaternion.Euler (0, _rotation.x, 0);
			if(player.isPlayer == true)
			{
				transform.localRotation = r;
				// A pending f_turn is used up at no more than 1000 degrees per second, at most 16
				// degrees in a 0.016 s frame. Because r was built before the increment, the added
				// yaw shows on the next frame.
				if(f_turn > 0)
				{
					float cur_deg = Mathf.Min(f_turn, Time.deltaTime * 1000);
					f_turn -= cur_deg;
					_rotation.x += cur_deg;
				}
			}
			else
			{
				// Remote players only rotate toward the networked yaw by the per-frame step set in
				// set_ReceiveCheck; NaN or zero leaves the rotation unchanged, while the camera hint
				// and sight animation below still follow the pitch.
				if(float.IsNaN(_frame_angle) == false && _frame_angle != 0)
					transform.localRotation = Quaternion.RotateTowards(transform.localRotation, r, _frame_angle);
			}
		}

		set_CameraHintPos(player.get_Weapon().type_weapon);
		
		#region timing_sight
		// Pitch is mapped to a rate from 0 at -70 to 1 at 60, which picks a normalized time from
		// 0.03 to 0.73; pitch -5 gives rate 65/130 = 0.5 and time 0.38.
		float range = maximumY - minimumY;
		float rate = (_rotation.y - minimumY) / range;
		// 고각 / 저각
		float s0 = 0f;
		float s1 = 0.7f;
		float v = 0.03f + rate * (s1 - s0) + s0;
		AnimationState aniState = animation[ANI_SIGHT];
		aniState.normalizedTime = v;
		animation.Play(ANI_SIGHT);
		#endregion
	}

	/// <summary>
	/// Offsets the camera hint from the head along the hint's own axes. Types 0, 1, 2, 4 and 5
	/// share one offset, type 3 sits higher and further forward, and any other value leaves the
	/// position unchanged.
	/// </summary>
	public void set_CameraHintPos(int wtype)
	{
		switch(wtype)
		{
		case 0: //rifle
		case 1:
			hint_camera.transform.position = head.position - hint_camera.transform.forward / 10 + hint_camera.transform.up / 5.5f - hint_camera.transform.right / 12;
			break;
		case 3: //guange
			hint_camera.transform.position = head.position + hint_camera.transform.forward / 50 + hint_camera.transform.up / 4 - hint_camera.transform.right / 20;
			break;
		case 4: //mg
			hint_camera.transform.position = head.position - hint_camera.transform.forward / 10 + hint_camera.transform.up / 5.5f - hint_camera.transform.right / 12;
			break;
		case 2: //sniper
			hint_camera.transform.position = head.position - hint_camera.transform.forward / 10 + hint_camera.transform.up / 5.5f - hint_camera.transform.right / 12;
			break;
		case 5: //lazer
			hint_camera.transform.position = head.position - hint_camera.transform.forward / 10 + hint_camera.transform.up / 5.5f - hint_camera.transform.right / 12;
			break;
		}
	}

	void LateUpdate()
	{
		Transform target_camera = player.get_Camera ();
		if (target_camera == null)
			return;

		if (player.get_Hp () > 0) 
		{
			// While alive, the camera covers half the remaining distance to the hint each frame
			// and takes pitch as a local rotation about Vector3.left; on death it snaps to the
			// hint's full pose and the look angles reset.
			target_camera.position = Vector3.Lerp(target_camera.position, hint_camera.position, 0.5f);
			target_camera.localRotation = Quaternion.AngleAxis (_rotation.y, Vector3.left);
		} 
		else 
		{
			target_camera.position = hint_camera.position;
			target_camera.rotation = hint_camera.rotation;
			_rotation = Vector2.zero;
		}

		if (amount_shake > 0) 
		{
			// Adds random yaw and pitch jitter within ±amount_shake and decays it by 0.1 per
			// frame, so 1.0 lasts about ten frames.
			target_camera.rotation *= Quaternion.AngleAxis (Random.Range (-amount_shake, amount_shake), Vector3.up);
			target_camera.rotation *= Quaternion.AngleAxis (Random.Range (-amount_shake, amount_shake), Vector3.left);
			amount_shake-=0.1f;
		}

		if (addy != 0)
		{
			// Tilts the camera by addy degrees and decays it by 3 per second, so the 3.0 set on a
			// zoomed sniper shot fades within one second.
			target_camera.rotation *= Quaternion.AngleAxis(addy, Vector3.left);
			addy = Mathf.Max(0, addy - Time.deltaTime * 3);
		}
	}
	// 저격 반동
	public void set_ShakeSniper(float v)
	{
		addy = v;
	}
	// 각종 사대 포대 반동
	public void set_Shake(float amount)
	{
		amount_shake = amount;
	}

	public void set_Sight(Vector2 v_sight)
	{
		// Update refreshes the sensitivity from the options each frame, so the same input turns
		// further at higher settings.
		_rotation.x += v_sight.x * sensitivityX;
		_rotation.y += v_sight.y * sensitivityY;
	}

	public void set_Sight_Ai(Vector2 rot)
	{
		_rotation.x = rot.x;
		// AI yaw is taken as given, while pitch moves 20 percent of the way per call to smooth it.
		_rotation.y = Mathf.Lerp (_rotation.y, rot.y, 0.2f);
	}

	public void set_Gyro()
	{
		Vector3 v_g = Constant.get_Gyro ();
		// The gyro reading is scaled by the gyro option times 10 before it is added to both
		// angles.
		v_g *= UserData.instance.option.gyro * 10;
		_rotation.x += v_g.x;
		_rotation.y += v_g.y;
	}

	public Vector2 get_Sight()
	{
		return _rotation;
	}

	public static float ClampAngle (float angle, float min, float max) 
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp(angle, min, max);
	}
}
