/*
 * Shows one countdown panel at a time. view(true, t) creates it if needed and restarts the count
 * from t. Update counts down each frame and shows the rounded-up seconds, and at zero it calls
 * view(false) to dismiss and destroy the panel.
 */
using UnityEngine;

// 부활 카운트다운
public class Counter : MonoBehaviour {
	public static Counter instance = null;
	public UIPanel panel;
	public SpriteText txt_count;
	public float cnt;

	public static void view(bool isflag, float time) {
		if (isflag) {
			if (instance == null) {
				GameObject obj = (GameObject)Instantiate(Resources.Load("panel/counter"));
				instance = obj.transform.Find("script").GetComponent<Counter>();
				instance.panel.BringIn();
			}
			instance.cnt = time;
			instance.txt_count.Text = "" + Mathf.CeilToInt(time);
		}
		else if (instance != null) {
			instance.panel.Dismiss();
			Destroy(instance.panel.gameObject);
			instance = null;
		}
	}

	void Update() {
		// Clamping at 0 lets the exact zero test below end the count; 2.3 seconds left shows as 3.
		cnt = Mathf.Max(0, cnt - Time.deltaTime);
		txt_count.Text = "" + Mathf.CeilToInt(cnt);
		if (cnt == 0) view(false, 0);
	}
}
