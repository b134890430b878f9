// Stand-in for the gyro sensor plugin: no sensor here, so the reading stays zero.
using UnityEngine;

public static class Sensor
{
	public enum Type { Gyroscope }

	public static Vector3 gyroscope { get { return Vector3.zero; } }

	public static void Activate(Type type) { }
}
