/*
 * Shows the particle overlay that goes with the purchase reward popup. It follows the same
 * single-instance pattern: view(true) loads the prefab, takes the component from its "script"
 * child and brings the panel in, and view(false) dismisses and destroys the panel and clears
 * instance. The overlay closes itself five seconds after Start.
 */
using UnityEngine;
using System.Collections;

public class Info_Shop_Bomb_Particle : MonoBehaviour
{
	public UIPanel panel;	
	
	public static Info_Shop_Bomb_Particle instance = null;
	
	public static void view(bool isflag)
    {
        if (isflag)
        {
            if(instance != null)
                return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/info_shop_bomb_particle"));
            instance = obj.transform.Find("script").GetComponent<Info_Shop_Bomb_Particle>();			
            instance.panel.BringIn();				
		} 
		else 
		{
            if (instance != null)
            {
                instance.panel.Dismiss();
                DestroyImmediate(instance.panel.gameObject);
                instance = null;
            }
        }
    }
	
		
	// Use this for initialization
	void Start () {
        // This timer runs separately from the reward popup, so the overlay can outlive a popup
        // that was clicked away, or close before it.
        StartCoroutine(set_Destroy());
	}
		
    IEnumerator set_Destroy()
    {
        yield return new WaitForSeconds(5.0f);
        view(false);
    }
}
