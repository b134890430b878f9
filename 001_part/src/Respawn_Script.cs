/*
 * Removes its object as soon as the assigned particle system stops playing.
 */
using UnityEngine;

public class Respawn_Script : MonoBehaviour {
	
	public ParticleSystem particle;
	void Start () {
	
	}
	
	void Update () {
		if(!particle.isPlaying){
			DestroyImmediate(gameObject);
		}
	}
}
