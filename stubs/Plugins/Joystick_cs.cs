// Stand-in for the on-screen joystick script: its position and taps come from the host's `stick` and `tap`.
using UnityEngine;

public class Joystick_cs : MonoBehaviour, IHostStick
{
	public Vector2 position;
	public int tapCount;

	public void HostStick(float x, float y) { position = new Vector2(x, y); }

	public void HostTap() { tapCount++; }
}
