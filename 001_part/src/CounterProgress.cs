/*
 * Counts a five-second timer down each frame and drains the respawn bar from full to empty in
 * step.
 */
using UnityEngine;

public class CounterProgress : MonoBehaviour {
	private GameObject CounterPanel;
	public UIPanel panel;
	public float cnt;

	public SpriteText txt_count;

	public AudioClip clip_heart;

	public UIProgressBar resPawnBar;
	private s_Player player;
	float max=0;
	float per=100;
	public float barMax=1;

	static CounterProgress instance  = null;

	void Start(){
		cnt =5f;
		max= cnt;
		resPawnBar.Value = barMax ;
	}	

	void Update(){
		int currentSecond= (int)cnt;
		int nextSecond= (int)(cnt-Time.deltaTime);
		if(currentSecond!=nextSecond){
		}
		cnt = Mathf.Max(0, cnt - Time.deltaTime);
		float gab =1/max;
		// Value equals cnt/max; with max 5 and cnt 2, gab is 0.2, giving 1 - 0.2*3 = 0.4.
		resPawnBar.Value = 1-(gab * (max-cnt) );  
	}
}
