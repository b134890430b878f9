using UnityEngine;

/// <summary>
/// Promotion panel loaded from "panel/logo_promotion". view(true) only creates it. The panel
/// appears when setTexture is given an image, and Update never closes it. btn opens the stored link
/// and closes the panel only when the link is non-empty. btn_Exit closes it regardless.
/// </summary>
public class Logo_TruePromotion : MonoBehaviour
{
	public static Logo_TruePromotion instance = null;
	public static void view(bool flag)
	{
		if (flag)
		{
			if (instance!=null)
				return;
			
			GameObject obj = (GameObject)Instantiate(Resources.Load("panel/logo_promotion"));
			instance = obj.transform.Find("script").GetComponent<Logo_TruePromotion>();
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

	public UIPanel panel;
	public SpriteText txt;
	public SimpleSprite img;
	float time_display;

    public string link;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		time_display += Time.deltaTime;
	}

	public void btn() 
	{
        time_display = 9;
		// With a null or empty link the press does nothing visible and the panel stays open.
		if (link != null && link.Length>0)
		{
    		Debug.Log("=== url link :" + link);
		    Application.OpenURL(link);
            Logo_TruePromotion.view(false);
		}
	}
    public void btn_Exit()
    {
        Logo_TruePromotion.view(false);
    }
	public void setTexture(Texture2D texture)
	{
		this.img.SetTexture(texture);
		panel.BringIn();
	}
}
