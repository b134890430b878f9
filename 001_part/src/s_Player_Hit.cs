/*
 * Pushes the character back to its last recorded position while this trigger overlaps anything not
 * under a "Player"-tagged root, and zeroes its fall and vertical speed.
 */
using UnityEngine;

public class s_Player_Hit : MonoBehaviour {

	public Vector3 pos = Vector3.zero;
	public int cnt = 0;

	void Update () {
		// The recorded position is frozen for 10 frames after a contact: a hit at frame 100 blocks
		// updates until frame 110.
		if(Time.frameCount < cnt + 10)
			return;
		
		pos = transform.position;
	}

	void OnTriggerStay(Collider col)
	{
		if(col.transform.root.tag == "Player")
			return;
		
		transform.parent.position = pos;
		cnt = Time.frameCount;
		
		s_Player _user = transform.parent.GetComponent<s_Player>();
		_user.set_Fall(0);
		
		_user.ai.set_MoveDirectionY(0);
	}
}
