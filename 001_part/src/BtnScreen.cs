/*
 * Keeps one lazily built screen panel whose button works as a timed latch: view arms it and
 * returns false, then returns true until set_Disable hides it after f_time seconds.
 */
using UnityEngine;
using System.Collections;

public class BtnScreen : MonoBehaviour
{
	public UIPanel		panel;
	public UIButton		btn;
	
	static BtnScreen	instance = null;
	static public bool view(float f_time)
	{
		if(instance == null)
		{
			GameObject screen = (GameObject)Instantiate(Resources.Load("panel/screen"));
			instance = screen.transform.Find("script").GetComponent<BtnScreen>();
			instance.panel.BringIn();
			// Starting hidden makes the first view call take the arming branch.
			instance.btn.gameObject.active = false;
		}
		
		if(!instance.btn.gameObject.active)
		{
			instance.btn.gameObject.active = true;
			instance.StartCoroutine(instance.set_Disable(f_time));
			return false;
		}
		return true;
	}
	
	IEnumerator set_Disable(float f_time)
	{
		yield return new WaitForSeconds(f_time);
		btn.gameObject.active = false;
	}
}
