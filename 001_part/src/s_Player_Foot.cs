/*
 * Plays the footstep sound when the foot trigger touches anything under the root "Map", except
 * while crouched.
 */
using UnityEngine;

public class s_Player_Foot : MonoBehaviour {

	private s_Player user;
	public AudioSource snd;
	
	void OnTriggerEnter (Collider col) {
		if(col.transform.root.name != "Map")
			return;
		
		if(user == null)
			user = transform.root.GetComponent<s_Player>();
		
		if(user.state.btn_Stand == false)
			return;
		
		snd.Play();
	}
}
