using System.Collections.Generic;
using UnityEngine;

public class LoadingBar : MonoBehaviour {

	/// <summary>
	/// Single live loading bar: each view overload returns early while it is set, and view(false)
	/// clears it so the next call can create a new one.
	/// </summary>
	public static LoadingBar instance = null;
	
	public UIPanel panel;
	
	public PackedSprite img;
	
	public SpriteText txtTip;
    public PackedSprite[] skill;
    private int skillIndex = -1;
	
	public float limit_time;
	
	private float rate;
	
	private float time_scroll;
	
	private bool bSkill = false;

	/// <summary>
	/// Passing true opens the bar with no own timeout (limit_time keeps its serialized value);
	/// false dismisses it and destroys the panel object, not only the script's child.
	/// </summary>
	public static void view(bool isflag)
	{
		if( isflag )
		{
			if( instance != null ) return;
			
			GameObject go = Instantiate(Resources.Load("panel/loadingbar")) as GameObject;
			// The LoadingBar component sits on a child named "script", so instance points below
			// the prefab root.
			instance = go.transform.Find("script").GetComponent<LoadingBar>();
            
            instance.panel.BringIn();
            instance.bSkill = false;
		}
		else
		{
			if( instance != null )
			{
                instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance.bSkill = false;
                instance = null;
                Debug.Log("LoadingBar false");
			}
		}
	}
	
	/// <summary>
	/// Opens the bar so that Update closes it once time_close seconds pass; 0 leaves only the
	/// 20-second network check.
	/// </summary>
	public static void view(float time_close)
	{
		if( instance != null ) return;
		
		GameObject go = Instantiate(Resources.Load("panel/loadingbar")) as GameObject;
		instance = go.transform.Find("script").GetComponent<LoadingBar>();
		
		instance.limit_time = time_close;
		instance.panel.BringIn();
        instance.bSkill = false;
	}

    public static void view(float time_close,bool isSkillTip)
    {
        if (instance != null) return;

        GameObject go = Instantiate(Resources.Load("panel/loadingbar")) as GameObject;
        instance = go.transform.Find("script").GetComponent<LoadingBar>();

        instance.limit_time = time_close;
        instance.panel.BringIn();
        instance.bSkill = isSkillTip;
    }
	
	public static void view(float time_close,Transform t_target)
	{
		if( instance != null ) return;
		
		GameObject go = Instantiate(Resources.Load("panel/loadingbar")) as GameObject;
		instance = go.transform.Find("script").GetComponent<LoadingBar>();
		
		instance.limit_time = time_close;
		// Parents the whole prefab root under t_target.
		go.transform.parent = t_target;
        instance.panel.BringIn();
        instance.bSkill = false;
	}
	
	void Update () {
		// After view(false) has nulled instance, ticks stop at once even if this object lives on
		// until destroyed.
		if( instance == null ) return;
		
		time_scroll += Time.deltaTime;
		rate += Time.deltaTime;
		// The spinner and both timeout checks run only about every 0.05 s, turning the image 30
		// degrees clockwise per tick.
		if( rate < 0.05f ) return;
		
		img.transform.Rotate(0,0,-30);
		rate = 0.0f;
		
		// For example, with limit_time 25, this 20-second check closes the bar first and also
		// shows the disconnect popup.
		if( time_scroll > 20 ) // network lost
		{
			UI_Popup.view(UI_Popup.POPUP_DISCONNECT,"-INFO-",Language.getStr("network error"));
			view(false);
		}
		
		if( limit_time != 0 && time_scroll > limit_time )
		{
			view (false);
		}
	}


    void Awake() {
        setTipText();
    }

    void setTipText() {
        string[] tips = new string[]{
            "TXT_TIP_SKILL_00",
            "TXT_TIP_SKILL_01",
            "TXT_TIP_SKILL_02",
            "TXT_TIP_SKILL_03",
            "TXT_TIP_SKILL_04",
            "TXT_TIP_SKILL_05",
            "TXT_TIP_SKILL_06",
            "TXT_TIP_SKILL_07",
            "TXT_TIP_SKILL_08",
            "TXT_TIP_GAME_00",
            "TXT_TIP_GAME_01",
            "TXT_TIP_GAME_02",
            "TXT_TIP_GAME_03",
            "TXT_TIP_GAME_04",
            "TXT_TIP_GAME_05",
            "TXT_TIP_GAME_06",
            "TXT_TIP_GAME_07",
            "TXT_TIP_GAME_08"
        };

        List<object> list = new List<object>();
        for (int i = 0; i < tips.Length; i++) {
            list.Add(tips[i]);
        }

        // Server tips go after the 18 built-in keys, so index 0 to 8 still pick skill tips.
        if(Constant.SERVERCONFIG != null && Constant.SERVERCONFIG.TIPS != null)
            list.AddRange(Constant.SERVERCONFIG.TIPS);

        if (bSkill){
            // Random.Range with ints excludes the upper bound: 0..8 here, 0..list.Count-1 below.
            skillIndex = Random.Range(0,9);
        } else {
            skillIndex = Random.Range(0, list.Count);
        }

        // Indices 0 to 8 match the skill sprites by position; pushing that sprite to z -1000
        // brings it in front of the others.
        if (skillIndex < 9)
        {
            PackedSprite ps = skill[skillIndex];
            ps.transform.localPosition = new Vector3(ps.transform.localPosition.x, ps.transform.localPosition.y, -1000f);

        }

        txtTip.Text = Constant.TXT((string)list[skillIndex]);
    }

}
