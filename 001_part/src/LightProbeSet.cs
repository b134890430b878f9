/*
 * At start, replaces the scene's light probes with the assigned set, if any.
 */
using UnityEngine;
public class LightProbeSet : MonoBehaviour {

	public LightProbes probe;
	

	
	
	void Start () {

		if(probe != null){

			LightmapSettings.lightProbes =probe;
		}
	}


}
