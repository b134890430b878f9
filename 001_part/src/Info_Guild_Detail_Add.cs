/*
 * Popup for buying extra clan member slots with SP. It shows the price and the player's current
 * SP, and checks the balance locally before sending the purchase request.
 */
using UnityEngine;


public class Info_Guild_Detail_Add : MonoBehaviour
{
    public static Info_Guild_Detail_Add instance = null;

	public UIPanel panel;

	public SpriteText txt_title;
	
	public SpriteText txt_price;
		
	public SpriteText txt_my_sp;
	
	public SpriteText txt_clan_extension;
	

	public static void view(bool isflag){
			
		if(isflag){
			// already exist
			if(instance != null) 		return;		// 중복 팝업 방지
						
			GameObject popup = (GameObject)Instantiate(Resources.Load("panel/info_guild_detail_add"));				 
			instance = popup.transform.Find("script").GetComponent<Info_Guild_Detail_Add>();
			instance.panel.BringIn();

		}else if(instance != null){
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}

	void Start(){
		txt_my_sp.Text = "" + UserData.instance.my_data.sp;
		txt_price.Text = "" + Constant.SC_CLAN_USERADD;
		txt_clan_extension.Text = Language.getStr("CLAN_USERADD");    	
		txt_title.Text = Constant.TXT("TXT_CLAN_EXTENSION", "CLAN EXTENSION");
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void btn_Ok(){
    	UI_Main.instance.snd_yes.Play();
		
		int nNowVal = UserData.instance.my_data.sp;
		int price = Constant.SC_CLAN_USERADD;
		// With a price of 500 and 300 SP, the popup reports 200 missing, sends nothing, and stays
		// open.
		if(price > nNowVal){
			string msg = string.Format(Language.getStr("SP_NOT_ENNOUGH"), "" + (price - nNowVal));
			UI_Popup.view(0, "-NOTICE-", msg);		
			return;
		}
		
		UserData.instance.net.send_Clan_UserAdd(UserData.instance.my_data.guild_id);
		// The popup closes right after sending, without waiting for the server's reply.
		view(false);
	}
	
    public void btn_Exit(){
    	view(false);
    	UI_Main.instance.snd_no.Play();
	}
}
