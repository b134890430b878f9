/*
 * A persistent singleton that holds the player, room, network and option components, plus the shop
 * catalog, stored as components on child objects. The instance property creates it from a prefab,
 * and Awake caches its child components. Tab-separated server text fed to set_Weapon, set_Equip
 * and set_PriceCode attaches ST_WEAPON, ST_EQUIP and ST_PRICE components, and the lookup and
 * shop-list methods search them. It also keeps integers paired with a times-seven float copy, and
 * runs WWW coroutines that send a friend recommendation and mark invited friends.
 */
using UnityEngine;
using System.Collections;

public class UserData : MonoBehaviour {
    // 스킬 아이템 (Constant.SS_*)
    public const int ITEM_PRIMARY_UP = Constant.SS_PRIMARY_BULLET_UP;
    public const int ITEM_SECONDARY_UP = Constant.SS_SECONDARY_BULLET_UP;
    public const int ITEM_EXP = Constant.SS_POINT_UP;
    public const int ITEM_GRENADE_PLUS = Constant.SS_GRENADE_B_UP;
    public const int ITEM_GRENADE_UP = Constant.SS_GRENADE_POWER_UP;
    public const int ITEM_HP = Constant.SS_HP_UP;
    public const int ITEM_KNIFE_UP = Constant.SS_KNIFE_POWER_UP;
    public const int ITEM_FAST_RESPAWN = Constant.SS_FAST_RESPAWN;
    public const int ITEM_TEAMKILL = Constant.SS_AVOID_TEAMKILL;
    // 아이템 사용 가능 방 모드 (ST_ROOM.MODE_*), 연습방은 사용 불가
    public const int MODE_TEAM = ST_ROOM.MODE_NORMAL;
    public const int MODE_PERSON = ST_ROOM.MODE_SNIPER;
    public const int MODE_ESCAPE = ST_ROOM.MODE_SHOTGUN;
    public const int MODE_SIEGE = ST_ROOM.MODE_PISTOL;
    public const int MODE_DUEL = ST_ROOM.MODE_KNIFE;
    public const int MODE_CAPTURE = ST_ROOM.MODE_GRENADE;
    public const int ROOM_JOIN = ST_ROOM.TYPE_PRACTICE;

    public int score_reward;
    public ST_PLAYER my_data;			//자신의 데이터
    public ST_GUILD my_clan;			//클랜 데이터
    public ST_ROOM room_data;			//입장한 방의 정보
    public Net net;
    public Option option;				// 옵션
    
    /// <summary>
    /// Each price is an ST_PRICE component on one of these containers, chosen in set_PriceCode by
    /// the game id range.
    /// </summary>
    public GameObject price_sp_weapon;
    public GameObject price_sp_equip;
    public GameObject price_cash_weapon;
    public GameObject price_cash_etc;
    public GameObject price_cash_item;
    /// <summary>
    /// These hold ST_PLAYER components, which get_KakaoPlayer searches by kakao_id.
    /// </summary>
    public GameObject kakao_app_list;
    public GameObject kakao_list;
    public int type_login;
    public AudioSource bgm;
	
	public ST_CHANNEL channel;		//채널

    public UIPanel panel_display;

	public ST_WEAPON[] sp_weapon;		//스페셜 무기
	public ST_EQUIP[] sp_equip;		//스페셜 의상
	public ST_WEAPON[] cash_weapon; 	//캐시	무기

    public ST_PLAYER[] kakao_friend_list;
    /// <summary>
    /// Item ids listed in the shop; the get_ShopList methods resolve each id to its weapon or
    /// costume.
    /// </summary>
    public int[] ary_weapon_open_sp;
    public int[] ary_weapon_open_cash;
    public int[] ary_equip_open_sp;
    public int[] ary_sale;
    public int[] ary_hot;
    public int[] ary_new;

    /// <summary>
    /// The first access sets the frame rate to 60, instantiates the Prefabs/UserData resource,
    /// names the copy and caches its UserData component. Later accesses return the cached one.
    /// Unity runs Awake during Instantiate, so the child components are cached before the instance
    /// is returned.
    /// </summary>
    public static UserData instance	{
        get{
            if(s_Instance == null) {
                Application.targetFrameRate = 60;
                Object prefab = Resources.Load("Prefabs/UserData");
                GameObject obj = (GameObject)Instantiate(prefab);
                obj.name = "UserData";

                s_Instance = obj.GetComponent<UserData>();
            }
            return s_Instance;
        }
    }
    private static UserData s_Instance = null;

    //갱신 주기 계산
    public float refresh_lobby = 00.3f;
    public float refresh_room = 00.3f;

    //클라갱신 계산주기
    public float refresh_game = 00.14f;
    /// <summary>
    /// The child objects Info, Room, Net and Option must exist on the prefab; otherwise Find
    /// returns null and GetComponent throws.
    /// </summary>
    void Awake() {
        Application.runInBackground = true;
        DontDestroyOnLoad(transform.gameObject);
        Screen.sleepTimeout = 0;
        my_data = transform.Find("Info").GetComponent<ST_PLAYER>();
        room_data = transform.Find("Room").GetComponent<ST_ROOM>();
        net = transform.Find("Net").GetComponent<Net>();
        option = transform.Find("Option").GetComponent<Option>();
    }

    /// <summary>
    /// The container is picked by the game id divided by 10000: for example 51234 / 10000 = 5,
    /// which selects price_cash_weapon. Other prefixes leave objPrice null, so _game_id must fall
    /// in one of these five ranges.
    /// </summary>
    public void set_PriceCode(int _id, int _game_id, int _sp, int _data, int _type_sale, int _item_level) {
        GameObject objPrice = null;
        switch(_game_id / 10000) {
            case 1: objPrice = price_sp_weapon; break;
            case 2: objPrice = price_sp_equip; break;
            case 5: objPrice = price_cash_weapon; break;
            case 7: objPrice = price_cash_etc; break;
            case 9: objPrice = price_cash_item; break;
        }
        ST_PRICE[] _item = objPrice.GetComponents<ST_PRICE>();
        // If a price with this id is already registered, it is kept and the call adds nothing.
        foreach(ST_PRICE _given in _item) {
            if(_given.id == _id) {
                return;
            }
        }
        ST_PRICE item = objPrice.AddComponent<ST_PRICE>();
        item.set(_id, _game_id, _sp, _data, _type_sale, _item_level);

        return;
    }    
    /// <summary>
    /// Each record is 16 tab-separated fields, with the id at offset 1; the Split limit of 10000
    /// leaves any further text in the last element. A trailing partial record is ignored: 35 fields
    /// gives 35 / 16 = 2 records. Id prefix 1 goes to the special container, 5 goes to the cash
    /// container, and other prefixes are skipped.
    /// </summary>
    public void set_Weapon(string wdata){
        string[] line = wdata.Split(new char[]{'\t'}, 10000);				// 주어진 배열의 각각의 정보역할
        GameObject objSp = transform.Find("Data/sp_weapon").gameObject;
        GameObject objCash = transform.Find("Data/cash_weapon").gameObject;

        // Only the special container is checked, so once any special weapon exists the whole call,
        // cash weapons included, is skipped.
        if(objSp.GetComponents<ST_WEAPON>().Length > 0) {
            return;
        }

        int loop = line.Length / 16;
        for(int i = 0; i < loop; i++) {
            int idx = i * 16;	
            int _id = int.Parse(line[idx+1]);
            if((_id / 10000) == 1) {		
                ST_WEAPON item = objSp.AddComponent<ST_WEAPON>();
                item.init(line, idx);
            }
            else if((_id / 10000) == 5) {	//무기
                ST_WEAPON item = objCash.AddComponent<ST_WEAPON>();
                item.init(line, idx);
            }
        }
        // Both arrays are rebuilt from every component now attached, in GetComponents order.
        ST_WEAPON[] arrSp = objSp.GetComponents<ST_WEAPON>();
        sp_weapon = new ST_WEAPON[arrSp.Length];
        for(int i = 0; i < sp_weapon.Length; i++) {
            sp_weapon[i] = arrSp[i];
        }
        ST_WEAPON[] arrCash = objCash.GetComponents<ST_WEAPON>();
        cash_weapon = new ST_WEAPON[arrCash.Length];
        for(int i = 0; i < arrCash.Length; i++) {
            cash_weapon[i] = arrCash[i];
        }
    }

    /// <summary>
    /// Each record is 11 fields, and every record goes to the special costume container whatever
    /// its id.
    /// </summary>
    public void set_Equip(string edata) {
        string[] line = edata.Split(new char[]{'\t'}, 10000);				// 주어진 배열의 각각의 정보역할


        GameObject objSp = transform.Find("Data/sp_equip").gameObject;
        // If costumes were already loaded, later calls do nothing, so components are never added
        // twice and the loaded costumes stay.
        if(objSp.GetComponents<ST_EQUIP>().Length > 0) {
            return;
        }
        int len = line.Length / 11;
        if(sp_equip.Length != len) {
            sp_equip = new ST_EQUIP[len];
        }
        for(int i = 0; i < len; i++) {
            int idx = i * 11;
            ST_EQUIP item = objSp.AddComponent<ST_EQUIP>();
            item.init(line, idx);
        }
        ST_EQUIP[] arrCash = objSp.GetComponents<ST_EQUIP>();
        sp_equip = new ST_EQUIP[arrCash.Length];
        for(int i = 0; i < arrCash.Length; i++) {
            sp_equip[i] = arrCash[i];
        }
    }

    /// <summary>
    /// Closes the network connection when the persistent object is destroyed.
    /// </summary>
    void OnDestroy() {
        net.Shutdown("--- Net Closed---");
    }
    
    /// <summary>
    /// Returns the insertion index that keeps the list in ascending sorting order, stepping past
    /// entries with no ST_WEAPON. For example, entries with sortings [none, 3, 5, 9] and w.sorting
    /// 5: none gives 1, 3 gives 2, then 5 is not greater, so it stops at 2 and the new item goes
    /// before the equal one.
    /// </summary>
    public int get_ListIndex(UIScrollList list, GameObject obj, ST_WEAPON w) {
        int out_index = 0;
        for(int i = 0; i < list.Count; i++) {
            UIListItemContainer _t = (UIListItemContainer)list.GetItem(i);
            ST_WEAPON info = _t.GetComponent<ST_WEAPON>();
            if(info == null || w.sorting > info.sorting) {
                out_index = i+1;
                continue;
            }
            break;
        }
        return out_index;
    }
    /// <summary>
    /// Does the same as the weapon overload, comparing the sorting of costume components.
    /// </summary>
    public int get_ListIndex(UIScrollList list, GameObject obj, ST_EQUIP w) {
        int out_index = 0;
        for(int i = 0; i < list.Count; i++) {
            UIListItemContainer _t = (UIListItemContainer)list.GetItem(i);
            ST_EQUIP info = _t.GetComponent<ST_EQUIP>();
            if(info == null || w.sorting > info.sorting) {
                out_index = i+1;
                continue;
            }
            break;
        }
        return out_index;
    }

    #region SHOP DATA
    /// <summary>
    /// Ids with no matching weapon leave null at their position, so the result always has the same
    /// length as the id array.
    /// </summary>
    public ST_WEAPON[] get_ShopLIst_SpWeapon() {
        int[] ary = ary_weapon_open_sp;
        int len = ary.Length;
        
        ST_WEAPON[] _item = new ST_WEAPON[len];
        for(int i = 0; i < _item.Length; i++) {
            _item[i] = get_WeaponId(ary[i]);
        }
        return _item;
    }
    
    public ST_EQUIP[] get_ShopList_SpEquip() {
        int[] ary = ary_equip_open_sp;
        int len = ary.Length;
        ST_EQUIP[] _item = new ST_EQUIP[len];
        for(int i = 0; i < _item.Length; i++) {
            _item[i] = get_CostumeId(ary[i]);
        }
        return _item;
    }

    public ST_WEAPON[] get_ShopList_CashWeapon() {
        int[] ary = ary_weapon_open_cash;
        int len = ary.Length;
        ST_WEAPON[] _item = new ST_WEAPON[len];
        for(int i = 0; i < len; i++) {
            _item[i] = get_WeaponId(ary[i]);
        }
        return _item;
    }
    /// <summary>
    /// Returns every price component on the container directly, with no id list.
    /// </summary>
    public ST_PRICE[] get_ShopList_CashEtc() {
        return price_cash_etc.GetComponents<ST_PRICE>();
    }
    public ST_PRICE[] get_ShopList_CashCharge() {
        return price_cash_item.GetComponents<ST_PRICE>();
    }

    /// <summary>
    /// The containers are searched in a fixed order and the first id match is returned; if no
    /// container has the code, the result is null.
    /// </summary>
    public ST_PRICE get_Price(int _price_code) {
        ST_PRICE[] _item = price_sp_weapon.GetComponents<ST_PRICE>();
        foreach(ST_PRICE _given in _item) {
            if(_given.id == _price_code) {
                return _given;
            }
        }
        _item = price_sp_equip.GetComponents<ST_PRICE>();
        foreach(ST_PRICE _given in _item) {
            if(_given.id == _price_code) {
                return _given;
            }
        }
        _item = price_cash_weapon.GetComponents<ST_PRICE>();
        foreach(ST_PRICE _given in _item) {
            if(_given.id == _price_code) {
                return _given;
            }
        }
        _item = price_cash_etc.GetComponents<ST_PRICE>();
        foreach(ST_PRICE _given in _item) {
            if(_given.id == _price_code) {
                return _given;
            }
        }
        _item = price_cash_item.GetComponents<ST_PRICE>();
        foreach(ST_PRICE _given in _item) {
            if(_given.id == _price_code) {
                return _given;
            }
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Special weapons are searched before cash weapons. Going through the instance property
    /// creates the singleton if it does not exist yet.
    /// </summary>
    public static ST_WEAPON get_WeaponId(int sid) {
        foreach(ST_WEAPON w in UserData.instance.sp_weapon) {
            if(w.id == sid) return w;
        }
        foreach(ST_WEAPON w in UserData.instance.cash_weapon) {
            if(w.id == sid) return w;
        }
        return null;
    }
    public static ST_WEAPON get_WeaponName(string name) {
        foreach(ST_WEAPON w in UserData.instance.sp_weapon) {
            if(w.name == name) return w;
        }
        foreach(ST_WEAPON w in UserData.instance.cash_weapon) {
            if(w.name == name) return w;
        }
        return null;
    }

    public static ST_EQUIP get_CostumeId(int sid) {
        foreach(ST_EQUIP w in UserData.instance.sp_equip) {
            if(w.id == sid) return w;
        }
        return null;
    }

    /// <summary>
    /// A value is kept with a float copy equal to value × 7; for example, 12 must pair with 84.0.
    /// On a mismatch the method asks the application to quit and returns false.
    /// </summary>
    public bool check_GameData(int ori, float _temp) {
        if((ori * 7.0f) != _temp) {
            Application.Quit();
            Debug.Log("### Application.Quit() Data Not Match ###");
            return false;
        }
        return true;
    }
    /// <summary>
    /// Both values are passed by ref, so they change together and only when the current pair is
    /// consistent: setting 20 stores 20 and 140.0.
    /// </summary>
    public void set_GameData(ref int ori, ref float _temp, int set_value) {
        if(check_GameData(ori, _temp)) {
            ori = set_value;
            _temp = (ori * 7.0f);
        }
    }
    /// <summary>
    /// Runs as a coroutine so the tracker can stop during the 0.1 second wait before quitting.
    /// </summary>
    public void Quit() {        
        StartCoroutine(_quit());
    }
    IEnumerator _quit() {
        Constant.stopTracker();        
        yield return new WaitForSeconds(0.1f);
        Application.Quit();
        Debug.Log("Quit!!!!!!");
    }
    
    /// <summary>
    /// The app-friend list is searched before the general friend list, and the first kakao_id match
    /// wins.
    /// </summary>
    public static ST_PLAYER get_KakaoPlayer(string _id) {
        ST_PLAYER[] arr = instance.kakao_app_list.GetComponents<ST_PLAYER>();
        foreach(ST_PLAYER p in arr) {
            if(p.kakao_id == _id) return p;
        }
        arr = instance.kakao_list.GetComponents<ST_PLAYER>();
        foreach(ST_PLAYER p in arr) {
            if(p.kakao_id == _id) return p;
        }
        return null;
    }

    public void kakao_Recommend(string _user) {
        StartCoroutine(add_Recomment(_user));
    }
    public void kakao_setRecommendList() {
        StartCoroutine(set_RecommentList());
    }
    /// <summary>
    /// Removes hyphens from the target id, then sends a request carrying the player's own kakao id
    /// and the target as tid.
    /// </summary>
    private IEnumerator add_Recomment(string _user) {
        string send_user		= _user.Replace("-", string.Empty);		
        string url				= Constant.WWW_FRIEND_RECOM + instance.my_data.kakao_id + "&tid=" + send_user;
        Debug.Log("### add_Recomment url = " + url);
        WWW	www_url				= new WWW(url);
        yield return www_url;
        if(www_url.error != null) {
            Debug.Log("blockLisst err = " + www_url.error + ":" + url);
            yield return true;
        }
        www_url.Dispose();
        www_url = null;
        yield return null;  
    }   
    /// <summary>
    /// Fetches a space-separated id list for the player and sets kakao_is_invite on each app friend
    /// found in it. Friends not in the list keep their current flag. On a request error nothing is
    /// marked.
    /// </summary>
    private IEnumerator set_RecommentList() {
        string url				= Constant.WWW_FRIEND_DENY + instance.my_data.kakao_id;
        WWW	www_url				= new WWW(url);
        Debug.Log("### set_RecommentList url = " + url);
        yield return www_url;
        if(www_url.error != null) {
            Debug.Log("blockLisst err = " + www_url.error);
            yield break;
        }
        string return_val		= www_url.text;
        return_val				= return_val.Replace("-", string.Empty);

        ST_PLAYER[] list		= instance.kakao_app_list.GetComponents<ST_PLAYER>();
        string[] ary			= return_val.Split(' ');					// 해당 recommend 300아이디를 분산시켜 배열을 만듬

        //300 개의 초대 리스트
        //카카오톡 아이디가 해당 300개의 초대리스트 ary에 있는지 비교해본다
        foreach(ST_PLAYER kakao_user in list) {
            // Hyphens are removed from both sides, so "12-34" and "1234" compare equal.
            string k_id			= kakao_user.kakao_id.Replace("-", string.Empty);
            foreach(string str in ary) {
                string s_id		= str.Replace("-", string.Empty);
                if(k_id == s_id ) {
                    kakao_user.kakao_is_invite = true;
                    break;
                }
            }
        }
        www_url.Dispose();
        www_url = null;
    }
}
