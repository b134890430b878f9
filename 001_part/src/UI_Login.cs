/*
 * Runs the client side of the login handshake. view(true) creates the login panel and stores its
 * script in the static instance, and view(false) dismisses and destroys it. Update steps through a
 * small state machine held in depth: connect, then send login or show a failure popup. set_Receive
 * continues the chain from server replies: login leads to version or account, account leads back
 * to login, version leads to channel, and channel leads to push registration and the notice
 * request.
 */
using UnityEngine;

public class UI_Login : MonoBehaviour {

	private const string PUSH_KEY = "SF_TH_GCM_PUSH";

	public UIPanel panel;
	public SpriteText txt;
	int depth;
	public static UI_Login instance = null;

	/// <summary>
	/// set_Receive writes through the static instance, so view(true) must run before the version
	/// and channel replies arrive.
	/// </summary>
	public static void view(bool isflag) {
		if(isflag){
			GameObject t_win = (GameObject)Instantiate (Resources.Load("panel/menu_login"));
			instance = t_win.transform.Find("script").GetComponent<UI_Login>();	
			instance.txt.Text = "Initialize";
		}else {
			if(instance != null){
				instance.panel.Dismiss();
				DestroyImmediate(instance.panel.gameObject);
				instance = null;
				LoadingBar.view(false);
			}
		}		
	}

	// Use this for initialization
	void Start () {
		UI_Back.view(true);
		panel.BringIn();
		UI_Main.initDelegate();		
	}
	
	// Update is called once per frame
	void Update () {
        Net net = UserData.instance.net;
        // depth starts at 0, so the first frame after creation opens the connection.
        if (depth == 0) {

         Debug.Log("===== IP 3:" + Net.IP_LOGIN + "," + Net.PORT_LOGIN);       

            // Any previous connection is shut down before connecting, so the login server gets a
            // fresh socket.
            net.Shutdown("-- ");
            net.Connect(Net.IP_LOGIN, Net.PORT_LOGIN);
            // Only a result of 1 counts as connected. Any other value takes the failure branch.
            if (net.isConnect() == 1)
            {
                 depth = 10000;
             }
             else {
                 depth = 20000;
             }

           
        }
        else if (depth == 10000) {
            net.send_Login();
            // No branch handles 30000, so Update stays idle here and further progress comes only
            // from set_Receive.
            depth = 30000;
        }
        else if (depth == 20000) {
            UI_Popup.view(UI_Popup.POPUP_DISCONNECT, "--INFO--", Language.getStr("network fail"));
            // Moving to 20001 stops the popup from being reopened on every frame.
            depth = 20001;
        }

	}

	public void set_Receive(int flag, byte[] data) {
		UI_Main ui_main = UI_Main.instance;
        Net net = UserData.instance.net;
        switch (flag)
        {
		case PacketProtocol.PK_LOGIN:
			Debug.Log ("##### [RCV]PK_LOGIN");
			
            // The session is read from offset 0 with a length of 82. A non-empty session goes on
            // to the version check, and an empty one asks for an account first.
            net.str_session = Net.readString (data, 0, 82);

			if(net.str_session.Length > 0){ 
                net.send_Version ();
            }else {					
                net.send_Account ();
            }
			break;

		case PacketProtocol.SF_LOGIN_LOGOUT:
			LoadingBar.view(false);						
            UI_Certify_Min.view(false);
            net.send_Account ();
            break;

        case PacketProtocol.PK_ACCOUNT:
            Debug.Log("##### [RCV]PK_ACCOUNT");			
            int ret = Net.readByte (data, 0);
            // Whatever the account reply contains, login is sent again, which brings the next
            // reply back to the PK_LOGIN case.
            net.send_Login ();						
            Debug.Log ("----------------- set_Receive: PK_LOGIN - send_Login");
            break;

		case PacketProtocol.PK_VERSION:
			UI_Channel.view(true);
            net.send_Channel ();
            // For example, with NET_VERSION 5 and a server value of 6, the update popup opens,
            // after the channel screen and channel request have already gone out.
            if (Constant.NET_VERSION < Net.readInt(data, 0))
            {
                UI_Popup.view(UI_Popup.POPUP_BROWSER, "--INFO--", Constant.TXT("UPDATE_URL", "새로운 버전이 출시 되었습니다.\n최신 버전으로 업데이트 후 이용해 주시기 바랍니다.:" + Net.readInt(data, 0)));
            }

			instance.txt.Text = "Channel receive";

			break;

		case PacketProtocol.PK_CHANNEL:
            UI_Channel ch = UI_Channel.instance;
            ch.set_ChannelData(data);
            Debug.Log("[RCV]PK_CHANNEL(Login):GCM");
            // The push code goes through send_Push, which skips null or empty keys before the
            // notice request is sent.
            send_Push(Constant.GCM_CODE);

            net.send_Notice ();

			instance.txt.Text = "Notice receive";

			break;

		case PacketProtocol.PK_SERVER_SHUTDOWN:
			// The notice text takes the whole packet payload.
			net.str_notice = Net.readStringU (data, 0, data.Length);
			net.Shutdown ("login server close ::"+net.str_notice);
			view(false);
			view(false);
			// After the login panel is closed, the channel screen is shown again so the user can
			// pick a channel once the connection is down.
			UI_Channel.view(true);
			UI_Channel.instance.set_Channel();
				break;

		case PacketProtocol.PK_OUT:
			break;
		}

	}

	public static bool is_PushRegist(){
		return false;
	}
	
	public static void set_PushInit(){
        SolvilorGCM.Init(null,false);
		SolvilorGCM.Regist("YOUR_GCM_SENDER_ID");
	}

    public static void send_Push(string str_key) {
        if (str_key != null && str_key != string.Empty)
        {
            UserData.instance.net.send_Push_C2DM(str_key);

        }
    }

}
