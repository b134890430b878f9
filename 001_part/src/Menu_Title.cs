/*
 * Runs the title screen. It shows the title panel, fetches an optional promotion and logs the
 * player in through Facebook or as a guest, filling UserData with the player's identity and friend
 * lists before loading the Lobby scene. Start picks the path from Constant.LOGIN_TYPE. Facebook
 * login is polled by the sleepNext coroutine until FacebookController reports the user info or an
 * error, and btn_Press then builds the player data. The promotion runs alongside as two chained
 * coroutines that leave a downloaded texture for Update to show once a Facebook session exists,
 * and the login handlers finish by starting set_Lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu_Title : MonoBehaviour
{
    private const int DEPTH_KAKAO_ON			= 0;
    private const int DEPTH_KAKAO_OFF			= 10;

    public const bool TEST_GUEST = false;

    public UIPanel panel;
    public PackedSprite img_net;
    public Transform btn_kakao;
    public SpriteText txt_touch;

    /// <summary>
    /// Login view state written by showLoginView; while it is DEPTH_KAKAO_OFF, Update calls
    /// showLoginView(false) as soon as a Facebook session exists.
    /// </summary>
    private int depth;
    private int startCount;
    public int Depth {
        set { this.depth = value; }
        get { return this.depth; }
    }
    
    public static Menu_Title instance;

    /// <summary>
    /// panel(prefab)의 로딩처리
    /// Viev / Dismiss
    /// </summary>
    /// <param name="isflag"></param>
    public static void view(bool isflag)
    {
        if (isflag == true) {
            // Keeps the Menu_Title component found on the prefab's child named script as the live
            // instance.
            GameObject o = (GameObject)GameObject.Instantiate(Resources.Load("panel/menu_title"));
            instance = o.transform.Find("script").GetComponent<Menu_Title>();
        } else {
            if(Menu_Title.instance != null) {
                Menu_Title.instance.panel.Dismiss();
                Menu_Title.instance = null;
            }
        }
    }    
    private void OnDisable()
    {
        // Destroys the panel's game object whenever this component is disabled.
        GameObject.Destroy(this.panel.gameObject);
    }
    // Use this for initialization
    void Awake()
    {
        // Spawns a fresh FacebookControl object for this scene, localises the touch prompt, hides
        // the tormerix sprite and takes down any loading bar.
        GameObject facebook = (GameObject)GameObject.Instantiate(Resources.Load("Lib/FacebookControl"));
        facebook.name = "FacebookControl";
        txt_touch.Text = Language.getStr("TXT_TOUCH_TO_SCREEN");
        
        PackedSprite sprTORMERIX = panel.transform.Find ("tormerix").GetComponent<PackedSprite>();
        sprTORMERIX.Hide(true) ;
        LoadingBar.view(false);
    }
    // Use this for initialization
    void Start()
    {
        if(Constant.LOGIN_TYPE == LoginType.FACBOOK)
        {
            StartFacebook();
        }
        // USE_PROMOTION is static and starts true, so the first Start makes the request. It is
        // cleared before the request, so a later Start fetches again only if the request left it
        // true.
        if(USE_PROMOTION == true) {
            USE_PROMOTION = false;
            Constant.CARRRIER_IS_TH = true;
            LoadingBar.view(true);
            StartCoroutine(trueEventInfo());
        } else {
            LoadingBar.view(false);
        }
        // Shuts down the channel connection held by UserData each time the title starts.
        UserData.instance.net.Shutdown("--- [Net Closed] channel ---");
        panel.BringIn();
        UserData.instance.bgm.Play();
    }
    #region [ True Event ]
    private Texture2D PROMOTION_TEXTURE;
    private static string USE_PROMOTION_URL_IMG = string.Empty;
    private static string USE_PROMOTION_URL_LINK = string.Empty;
    private static bool USE_PROMOTION = true;
    
    /// <summary>
    /// Downloads the promotion settings as JSON. It expects an "AN" object whose "BP" flag turns
    /// the promotion on and whose "IMG" and "URL" strings give the image and the link. When the
    /// promotion is on, it chains trueHEvent to fetch the image.
    /// </summary>
    System.Collections.IEnumerator trueEventInfo()
    {
        WWW request = new WWW(Constant.WWW_PROMOTION);
        yield return request;
        // Each failure path here hides the loading bar; on success the bar stays up until
        // trueHEvent finishes.
        if(request.error != null) {
            USE_PROMOTION = false;
            LoadingBar.view(false);
        } else {
            if(request.bytes.Length > 0) {
                try {
                    Dictionary<string, object> dict = RMiniJSON.Json.Deserialize(request.text.Trim()) as Dictionary<string, object>;
                    if(dict == null) {
                        USE_PROMOTION = false;
                    } else { // 필수
                        // A missing key, or a "BP" value that is not a bool, throws and lands in
                        // the catch below.
                        Dictionary<string, object> promotion = dict["AN"] as Dictionary<string, object>;
                        if(promotion == null) {
                            USE_PROMOTION = false;
                        } else {
                            USE_PROMOTION = (bool)promotion["BP"];
                            if(USE_PROMOTION == true) {
                                USE_PROMOTION_URL_IMG = (string)promotion["IMG"];
                                USE_PROMOTION_URL_LINK = (string)promotion["URL"];
                                StartCoroutine(trueHEvent());
                            }
                        }
                    }
                    if(USE_PROMOTION == false) {
                        LoadingBar.view(false);
                    }
                }
                catch(System.Exception)
                {
                    USE_PROMOTION = false;
                    LoadingBar.view(false);
                    request.Dispose();
                    throw;
                }
            } else {
                LoadingBar.view(false);
            }
        }
        request.Dispose();
        request = null;
    }
    
    /// <summary>
    /// Downloads the promotion image into PROMOTION_TEXTURE, and Update shows the promotion only
    /// after this succeeds. A failed request clears the flag, so the promotion is never shown.
    /// </summary>
    System.Collections.IEnumerator trueHEvent()
    {
        WWW request = new WWW(USE_PROMOTION_URL_IMG);
        yield return request;
        try
        {
            if(request.error != null) {
                Debug.Log("==============trueHEvent:"+request.error);
                request.Dispose();
                request = null;
                USE_PROMOTION = false;
            } else {
                if(request.texture != null) {
                    PROMOTION_TEXTURE = request.texture;
                    Debug.Log("==============trueHEvent:"+PROMOTION_TEXTURE);
                    request.Dispose();
                    request = null;                
                }
            }
        }
        catch(System.Exception)
        {
            USE_PROMOTION = false;
            PROMOTION_TEXTURE = null;
            LoadingBar.view(false);
            throw;
        }
        // Reached after both a successful image and a request error, so the loading bar from Start
        // comes down once the image attempt is over.
        LoadingBar.view(false);
    }
    #endregion [ True Event ]
    void Update()
    {
        // Escape opens the quit dialog only when none is open.
        if( UI_Quit.instance == null && Input.GetKeyDown(KeyCode.Escape) ) {
            UI_Quit.view(true);
        }

        if(depth == DEPTH_KAKAO_OFF && FacebookController.IsSession == true) {
            showLoginView(false);
        }
        
        // The promotion opens once a Facebook session is valid and the image has arrived. The flag
        // is cleared first, so it opens a single time.
        if(FacebookController.IsSession == true && USE_PROMOTION == true && PROMOTION_TEXTURE != null) {
            USE_PROMOTION = false;
            Logo_TruePromotion.view(true);
            Logo_TruePromotion.instance.setTexture(PROMOTION_TEXTURE);
            Logo_TruePromotion.instance.link = USE_PROMOTION_URL_LINK;
            LoadingBar.view(false);
            
        }
    }
    public void btn_Press()
    {
        // Presses are ignored while a loading bar is shown, as it is during login and the
        // promotion requests.
        if(LoadingBar.instance != null) return;
        if(Constant.LOGIN_TYPE == LoginType.FACBOOK) {
            goFacebook_btnPress();
        }
        else if(Constant.LOGIN_TYPE == LoginType.GUEST) {
            goGuest_btnPress();
        }
    }

    private IEnumerator set_Lobby()
    {
        // Waits 0.1 s before loading Lobby, so the handler that started this coroutine returns
        // before the scene changes.
        yield return new WaitForSeconds(0.1f);
        Application.LoadLevel("Lobby");
    }

    public void btn_Kakao()
    {
        // Switches to Facebook login and starts it at once, polling for the user info.
        Constant.LOGIN_TYPE = LoginType.FACBOOK;
        FacebookLogin();
    }

    public void MyCustomLogin(string message)
    {
        StartCoroutine(set_Lobby());
    }
    public void MyCustomMethodMyInfo(string message)
    {
        // Only user_id, nickname and profile_image_url are kept; the ID also goes to
        // Constant.set_KakaoID.
        Hashtable my_hash = (Hashtable)MiniJSON.jsonDecode(message, true);
        string status = (string)my_hash["status"];
        string message_blocked = (string)my_hash["message_blocked"];
        string user_id = (string)my_hash["user_id"];
        string nickname = (string)my_hash["nickname"];
        string profile_image_url = (string)my_hash["profile_image_url"];
        Constant.set_KakaoID(user_id);
        UserData.instance.my_data.kakao_id = user_id;
        UserData.instance.my_data.kakao_name = nickname;
        UserData.instance.my_data.kakao_url = profile_image_url;  
    }
    public void MyCustomMethodMyInfoDebug()
    {
    }
    public void set_Kakao(string message)
    {

        // A null message leaves the friend lists untouched and does not load Lobby.
        if(message == null) return;
        Hashtable my_hash = (Hashtable)MiniJSON.jsonDecode(message, true);
        ArrayList app_friends = (ArrayList)my_hash["app_friends_info"];
        ArrayList friends = (ArrayList)my_hash["friends_info"];
        // Both lists are sorted with HangulComparer before any components are created, so the
        // component order follows that sort.
        if(friends != null) {
            friends.Sort(new HangulComparer());
        }
        if(app_friends != null) {
            app_friends.Sort(new HangulComparer());
        }
        GameObject kakao_app_friend = UserData.instance.kakao_app_list;
        GameObject kakao_friend = UserData.instance.kakao_list;
        // Old ST_PLAYER components are destroyed immediately rather than at the end of the frame,
        // so the lists are rebuilt from scratch without stale entries.
        ST_PLAYER[] _components = kakao_app_friend.GetComponents<ST_PLAYER>();
        for(int i=0; i < _components.Length; i++) {
            DestroyImmediate(_components[i]);
        }
        _components = kakao_friend.GetComponents<ST_PLAYER>();
        for(int i=0; i < _components.Length; i++) {
            DestroyImmediate(_components[i]);
        }
        
        // 설치 및 카카오톡 회원
        
        if(app_friends != null) {
            for(int i=0; i < app_friends.Count; i++) {
                // Each app friend gets one ST_PLAYER on the app list object, initialised with
                // true; plain friends below go on the other list object with false.
                ST_PLAYER player = kakao_app_friend.AddComponent<ST_PLAYER>();
                player.kakao_init((Hashtable)app_friends[i], true);
            }
        }
        
        // 카카오톡 회원
        if(friends != null) {
            for(int i=0; i < friends.Count; i++) {
                ST_PLAYER player = kakao_friend.AddComponent<ST_PLAYER>();
                player.kakao_init((Hashtable)friends[i], false);
            }
        }
        
        StartCoroutine(set_Lobby());
    }

    /// <summary>
    /// Moves the kakao button to z -15 when on is true and to z 100 when it is false. Whichever
    /// branch ran, the last line leaves depth at DEPTH_KAKAO_OFF.
    /// </summary>
    public void showLoginView(bool on)
    {
        if(on == true) {
            depth = DEPTH_KAKAO_OFF;
            btn_kakao.transform.position = new Vector3(0, 0, -15);            
        } else {
            depth = DEPTH_KAKAO_ON;
            btn_kakao.transform.position = new Vector3(0, 0, 100);            
        }
        
        depth =	DEPTH_KAKAO_OFF;
    }

    #region [ FaceBook ]
    public void set_Facebook(string message)
    {
        Debug.Log("set_Facebook --- 2");

        string mg_status = null;
        string mg_message_blocked = null;
        string user_id = null;
        string nickname = null;
        string profile_image_url = null;

        // Reads the player's own data from FacebookController.me. If it holds several entries the
        // last one wins, and a locale is copied to Constant only when present.
        foreach ( Hashtable item in FacebookController.me )
        {
            user_id = (string)item["id"];
            nickname = (string)item["name"];
            profile_image_url = (string)item["url"];
            if((string)item["locale"] != null)
                Constant.LOCALE = (string)item["locale"];
        }
        
        // The Facebook ID is saved as UDID in PlayerPrefs and passed to Constant.set_KakaoID.
        PlayerPrefs.SetString("UDID", user_id);

        Constant.set_KakaoID(user_id);
        
        UserData.instance.my_data.kakao_id = user_id;
        UserData.instance.my_data.kakao_name = nickname;
        UserData.instance.my_data.kakao_url = profile_image_url;

        // With no friends, the existing ST_PLAYER lists are left as they were.
        if ( FacebookController.friends != null && FacebookController.friends.Count > 0 )
        {
            // Both names refer to the same FacebookController.friends list. Only the app list
            // object is filled below; the other list object is cleared and left empty. For
            // example, 4 friends give kakao_app_list 4 ST_PLAYER components and kakao_list none.
            ArrayList app_friends = FacebookController.friends;
            ArrayList friends = FacebookController.friends;

            int _capacity = app_friends.Count + friends.Count;

            GameObject kakao_app_friend = UserData.instance.kakao_app_list;
            GameObject kakao_friend = UserData.instance.kakao_list;
            ST_PLAYER[] _components = kakao_app_friend.GetComponents<ST_PLAYER>();
            for(int i=0; i < _components.Length; i++) {
                DestroyImmediate(_components[i]);
            }
            _components = kakao_friend.GetComponents<ST_PLAYER>();
            for(int i=0; i < _components.Length; i++) {
                DestroyImmediate(_components[i]);
            }
            
            // 설치 및 카카오톡 회원
            
            if ( app_friends != null && app_friends.Count > 0 )
            {
                int _count = app_friends.Count;
                for ( int i=0; i < _count; i++ )
                {
                    ST_PLAYER player = kakao_app_friend.AddComponent<ST_PLAYER>();
                    setPlayerFacebook(player, (Hashtable)app_friends[i], false);
                }
            }
        }
        StartCoroutine(set_Lobby());
    }
    /// <summary>
    /// Copies url, name and id from a friend entry into the player, clears the friend name and the
    /// blocked and invite flags, and stores isDownload as given.
    /// </summary>
    void setPlayerFacebook(ST_PLAYER player, Hashtable friend, bool isDownload)
    {
        string _profile_image_url = (string)friend["url"];
        string _name = (string)friend["name"];
        string _id = (string)friend["id"];
        player.kakao_url		 = _profile_image_url;
        player.kakao_name		 = _name;
        player.kakao_id		 = _id;

        player.kakao_friend_name = null;
        player.kakao_blocked	 = false;
        player.kakao_is_download = isDownload;
        player.kakao_is_invite	 = false;
    }
    void setUp_FacebookUserList()
    {
    }
    #endregion

    private IEnumerator sleepNext(float _time, int mode, nextDelegate next)
    {
        // Each poll logs through fbook_log and increments FacebookController.count.
        FacebookController.instance.fbook_log();
        FacebookController.count ++;
        yield return new WaitForSeconds(_time);
        // Polls again every _time seconds until the awaited bit or the error bit is set, then
        // calls next once; mode 0 stops after a single wait without calling next. FacebookLogin
        // passes 0.1 s and HANDL_RES_MYINFO, so a reply after 0.35 s is noticed at about the
        // fourth poll.
        if(mode != 0) {
            if(FacebookController.TEST_BIT(mode) == false && FacebookController.TEST_BIT(FacebookController.HANDL_RES_ERROR) == false) {
                StartCoroutine(sleepNext(_time, mode, next));
            }
            else if(next != null) {
                next(mode);
            }
        }
    }
    private void fbook_next(object mode)
    {
        Debug.Log("########################## next state gogogog" + mode);
        // Acts only when the error bit is set: if the request was the login, it shows the failure
        // popup, hides the loading bar and brings the login view back.
        if(FacebookController.TEST_BIT(FacebookController.HANDL_RES_ERROR))
        {
            if(FacebookController.TEST_BIT(FacebookController.HANDL_REQ_LOGIN))
            {
                string msg = Constant.TXT("TXT_ERR_FAIL_LOGIN", "로그인하지 못했습니다.");
                UI_Popup.view(0,"--INFO--",msg);
                LoadingBar.view(false);
                showLoginView(true);
            }
            return;
        }
    }

    #region /** cql method **/

    private void goFacebook_btnPress()
    {
        // Goes ahead only when FacebookController already has the user info; otherwise the press
        // does nothing.
        if(FacebookController.IS_MYINFO())
        {
            LoadingBar.view(true);
            set_Facebook(null);
        }
    }
    private void StartFacebook()
    {
        Debug.Log("Start:FacebookAccess.init()");
        FacebookController.fbook_onDebug(Constant.DEV_MODE > 0 ? true : false);
        
        Debug.Log("facebook Start:isSessionValid()" + FacebookController.isSessionValid());
        Debug.Log("facebook Start:getAccessToken()" + FacebookAndroid.getAccessToken());
        // With no valid session, a stored GUEST_LOGIN key sends the player straight into guest
        // login; otherwise Facebook is initialised and the login view is shown.
        if(FacebookController.isSessionValid() == false)
        {
            // 게스트 진행 로직
            if(PlayerPrefs.HasKey("GUEST_LOGIN") == true) {
                Constant.LOGIN_TYPE = LoginType.GUEST;
                goGuest_btnPress();
                return;
            }
            FacebookController.instance.fbook_init("YOUR_FACEBOOK_APP_ID");
            showLoginView(true);		
            showLoginView(true);		
        }
        else 
        {
            Debug.Log("facebook Start:FacebookLogin");
            FacebookLogin();
        }
    }
    void FacebookLogin()
    {
        // Starts the Facebook login, then polls every 0.1 s until FacebookController reports the
        // user info or an error, and hands over to fbook_next.
        LoadingBar.view(true);
        FacebookController.instance.fbook_login();
        StartCoroutine(sleepNext(0.1f, FacebookController.HANDL_RES_MYINFO, fbook_next));
    }
    #endregion


    #region [ Random:FaceBook ]

    public void set_FacebookRandom(string message)
    {
        string mg_status = null;
        string mg_message_blocked = null;
        string user_id = null;
        string nickname = null;
        string profile_image_url = null;

        foreach ( Hashtable item in FacebookController.me )
        {
            user_id = (string)item["id"];
            nickname = (string)item["name"];
            profile_image_url = (string)item["url"];
        }
        
        PlayerPrefs.SetString("UDID", user_id);

        Constant.set_KakaoID(user_id);
        
        UserData.instance.my_data.kakao_id = user_id;
        UserData.instance.my_data.kakao_name = nickname;
        UserData.instance.my_data.kakao_url = profile_image_url;

        if ( FacebookController.friends != null && FacebookController.friends.Count > 0 )
        {
            ArrayList app_friends = FacebookController.friends;

            int _capacity = app_friends.Count;

            GameObject kakao_app_friend = UserData.instance.kakao_app_list;
            ST_PLAYER[] _components = kakao_app_friend.GetComponents<ST_PLAYER>();
            for(int i=0; i < _components.Length; i++) {
                DestroyImmediate(_components[i]);
            }
            
            // 설치 및 카카오톡 회원
            
            if ( app_friends != null && app_friends.Count > 0 )
            {
                // The number of random friends is capped at FBOOK_FRIENDS_MAX. With a cap of 20,
                // for example, 30 friends give 20 and 12 friends give 12.
                Constant.FBOOK_FRIENDS = (app_friends.Count > Constant.FBOOK_FRIENDS_MAX ? Constant.FBOOK_FRIENDS_MAX : app_friends.Count);
                int _count = Constant.FBOOK_FRIENDS;
                // The random subset is kept in FacebookController.random_friends, and each of its
                // entries gets one ST_PLAYER on the app list object.
                FacebookController.random_friends = setFacebookFriendRandom(app_friends, Constant.FBOOK_FRIENDS);
                if ( FacebookController.random_friends.Count > 0 )
                {
                    _count = FacebookController.random_friends.Count;
                    for ( int i=0; i < _count; i++ )
                    {
                        ST_PLAYER player = kakao_app_friend.AddComponent<ST_PLAYER>();
                        setPlayerFacebook(player, (Hashtable)FacebookController.random_friends[i], false);
                    }
                }
            }
        }
        StartCoroutine(set_Lobby());
    }

    /// <summary>
    /// Draws random indexes until max distinct entries are collected. A repeat draw is logged and
    /// raises max by one, so another draw replaces it. Entries are compared by reference through
    /// ArrayList.IndexOf. Example: with 5 friends and max 3, a repeat on the second draw forces a
    /// fourth draw, and the result still holds 3 entries.
    /// </summary>
    public ArrayList setFacebookFriendRandom(ArrayList friends, int max)
    {
        ArrayList targets = new ArrayList();
        while(max-- > 0)
        {
            int ran = Random.Range(0, friends.Count);
            if(targets.IndexOf(friends[ran]) == -1) {
                targets.Add(friends[ran]);
            } else {
                Debug.Log("============== same :" + max +":"+ friends[ran]+","+targets[targets.IndexOf(friends[ran])]);
                Hashtable a = (Hashtable)friends[ran];
                Hashtable b = (Hashtable)targets[targets.IndexOf(friends[ran])];
                Debug.Log(ran+":"+a["name"]+","+b["name"]);
                max ++;
            }
        }
        int i= 0;
        foreach(Hashtable h in targets)
        {
            Debug.Log("== "+(i++)+":"+h["name"]+","+h["url"]+h["id"]);
        }
        return targets;
    }
    #endregion

    #region [ GUEST ]
    public void set_Guest(string message)
    {
        Debug.Log("set_Guest --- 2");

        string mg_status = null;
        string mg_message_blocked = null;
        string user_id = null;
        string nickname = null;
        string profile_image_url = null;

        // The guest identity comes from Constant.get_UDID, with the fixed name guest and an empty
        // image URL; no friend list is built here.
        user_id = Constant.get_UDID();
        nickname = "guest";
        profile_image_url = string.Empty;

        UserData.instance.my_data.kakao_id = user_id;
        UserData.instance.my_data.kakao_name = nickname;
        UserData.instance.my_data.kakao_url = profile_image_url;
        Debug.Log("set_Guest ==  KakaoID:"+Constant.get_KakaoID());
        StartCoroutine(set_Lobby());
    }
    /// <summary>
    /// Makes the same field copy as setPlayerFacebook.
    /// </summary>
    void setPlayerGuest(ST_PLAYER player, Hashtable friend, bool isDownload)
    {
        string _profile_image_url = (string)friend["url"];
        string _name = (string)friend["name"];
        string _id = (string)friend["id"];
        player.kakao_url		 = _profile_image_url;
        player.kakao_name		 = _name;
        player.kakao_id		 = _id;

        player.kakao_friend_name = null;
        player.kakao_blocked	 = false;
        player.kakao_is_download = isDownload;
        player.kakao_is_invite	 = false;
    }

    void setUp_GuestUserList()
    {
    }

    private void goGuest_btnPress()
    {
        if(Constant.LOGIN_TYPE == LoginType.GUEST)
        {
            LoadingBar.view(true);
            // Storing GUEST_LOGIN makes StartFacebook go straight to guest login on later title
            // screens that have no Facebook session.
            PlayerPrefs.SetInt("GUEST_LOGIN", 1);
            set_Guest(null);
        }
    }
    private void StartGuest()
    {
        Debug.Log("Start:StartGuest");
    }
    public void setGuest(int mode, int to)
    {
    }
    #endregion [ GUEST ]
    
    public void btn_Guest()
    {
        // The popup reports the chosen button back through popup_guest.
        UI_Popup.view(popup_guest,"--INFO--", "Guest login is not synchronized with FaceBook account. \nLogin Guest did you like?");
    }
    public void popup_guest(IUIObject obj)
    {
        UI_Main dlg = UI_Main.instance;
        UIBtnChangePanel btn = (UIBtnChangePanel)obj;
        // Only the yes button switches to guest login and moves the kakao button to z 100; any
        // button closes the popup.
        if(btn.name == "yes") {
            Constant.LOGIN_TYPE = LoginType.GUEST;
            showLoginView(false);
        }
        UI_Popup.view(false);
        
    }
}
