/*
 * Checks a server version config at startup and, when the app is current, brings the local data
 * folder up to the server's patch version by downloading one zip, extracting it and recording that
 * version in PlayerPrefs. Start runs versionCheck, which fills Constant's server settings and
 * picks a server notice, an app-update prompt, a download or straight completion. The download
 * then runs as chained coroutines, downLoad to install to ending, and ending destroys the whole
 * prefab. Update mirrors the shared www request's progress on the bar. A second path driven by
 * expansion-file callbacks reports progress through the state and percentage fields and finishes
 * the same way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using RMiniJSON;

public class DownLoad : MonoBehaviour {

	/// <summary>
	/// PlayerPrefs key holding the patch version last installed; it is compared with the server's
	/// patch version to decide whether to download.
	/// </summary>
	private const string str_PlayerPrefs = "DOWN_VERSION";
	public static string m_sFileLocation = string.Empty;	// 파일이 위치할 폴더 이름 (Awake)

	[HideInInspector]
	public UIPanel panel;
	public UIProgressBar bar;
	public SpriteText msg;
	public UIButton btn_back;

	[HideInInspector]
	public int www_version=0;		//패치버전

	[HideInInspector]
	public WWW www;
	public static DownLoad instance = null;
	
	/// <summary>
	/// Loads "Down/prefab" and keeps the DownLoad component on its child named "script", whose
	/// parent is what ending destroys; a new prefab is built only while instance is null.
	/// </summary>
	public static void view(){
		if(instance == null){
			GameObject tmp = (GameObject)GameObject.Instantiate(Resources.Load("Down/prefab"));
			
			instance = tmp.transform.Find("script").GetComponent<DownLoad>();
		}
	}
	
	void Start () {
		StartCoroutine(versionCheck());
	}
	/// <summary>
	/// Awake runs before Start, so m_sFileLocation is filled before versionCheck begins.
	/// </summary>
	void Awake(){
		m_sFileLocation = Constant.defaultDataFilePath();
	}
	/// <summary>
	/// Expansion status from cbExpansion: 1 starts extraction, 2 installs, and updateExpansion
	/// stops showing progress once it is 2.
	/// </summary>
	private int state = 0;
	
	void Update () {
		// www is set only while downLoad's request is in flight, so progress shows only then;
		// progress 0.37 shows 37 in the message.
		if(www!=null){
			bar.Value = www.progress;
			Msg (string.Format(Constant.TXT ("MSG_DOWNLOADING", "다운로드중..."), (int)(www.progress*100f) ));
			
		}
		
		// Escape opens the quit dialog only when none is open, so repeated presses don't stack
		// dialogs.
		if(UI_Quit.instance == null && Input.GetKeyDown(KeyCode.Escape)){
			UI_Quit.view(true);
			
		}
	}
	
	
	public void Msg(string _txt){
		msg.Text = _txt;
	}
	
	/// <summary>
	/// Toggles the renderers of the bar, message and back button together; their objects stay
	/// active.
	/// </summary>
	public void set_Screen(bool isflag ){
		bar.renderer.enabled = isflag;
		msg.renderer.enabled = isflag;
		btn_back.renderer.enabled = isflag;
	}

	/// <summary>
	/// Ends in exactly one outcome: retry popup, server notice, app-update popup, patch download or
	/// finishing. The retry popup's answer comes back through popup_Select.
	/// </summary>
	private IEnumerator versionCheck()
	{
		WWW www_ver = new WWW(Constant.WWW_VERSION);
		yield return www_ver;

		if (www_ver.error != null )
		{
			UI_Popup.view(UI_Popup.POPUP_QUIT,"-INFO-",Constant.TXT("ERR_DOWNLOADING", "네트워크 접속이 원할하지 않습니다\n재시도 하시겠습니까?"));
		}else{
			if(Constant.DEV_MODE>0){
				Debug.Log("VERSION:"+www_ver.text);
			}
			string config_text = null;
			config_text = www_ver.text;
			// A reply under 10 characters is treated like a network error.
			if(config_text == null || config_text.Length < 10 )
			{	
				if(Constant.DEV_MODE > 0){
					Debug.Log("VERSION 1");
				}
				UI_Popup.view(UI_Popup.POPUP_QUIT,"-INFO-",Constant.TXT("ERR_DOWNLOADING", "네트워크 접속이 원할하지 않습니다\n재시도 하시겠습니까?"));
				www_ver.Dispose();
				www_ver = null;
				yield break;
			}

			// A fresh SPServiceConfig replaces any earlier one, so a retry through popup_Select
			// does not keep old values.
			Constant.SERVERCONFIG = null;
			Constant.SERVERCONFIG = new SPServiceConfig();
			Constant.SERVERCONFIG.setConfig(config_text,"AN");

			Constant.WWW_UPDATE_APP = Constant.SERVERCONFIG.MARKET_URL;
			Constant.TIME_PLAY = (int)Constant.SERVERCONFIG.PLAY_TIME;
			Constant.WIFI = Constant.SERVERCONFIG.WIFI;
			Constant.SHOWAD = Constant.SERVERCONFIG.SHOWAD;
			// The ad key is copied and ads loaded only when ads are on and a key was sent.
			if(Constant.SHOWAD && Constant.SERVERCONFIG.ADKEY != null){
				Constant.ADKEY = Constant.SERVERCONFIG.ADKEY;
				Constant.loadAd();
			}

			// A device whose stored UDID appears in DEVUSER is switched to dev mode, which turns
			// on the logging gated on DEV_MODE.
			if(Constant.SERVERCONFIG.DEVUSER != null && PlayerPrefs.HasKey("UDID")){
				string UDID = PlayerPrefs.GetString("UDID");
				foreach(string uid in Constant.SERVERCONFIG.DEVUSER ){
					if(uid.Equals(UDID)){
						Constant.DEV_MODE = 1;
						break;
					}
				}
			}

			// A non-empty server notice takes priority over both version checks and stops progress
			// with a quit popup showing it.
			if(Constant.SERVERCONFIG.NOTI_SERVER != null && Constant.SERVERCONFIG.NOTI_SERVER.Length>0){
				//변경된 정보가 있다면...
				Debug.Log("VERSION 2");
				UI_Popup.view(UI_Popup.POPUP_QUIT,"-INFO-", Constant.SERVERCONFIG.NOTI_SERVER );

			}else if(Constant.APP_VERSION < Constant.SERVERCONFIG.APP_VERSION){
				// Reached only when the installed app version is older than the server's; the user
				// is sent to update instead of patching.
				Debug.Log("VERSION 3");
				UI_Popup.view(UI_Popup.POPUP_BROWSER,"--INFO--", Constant.TXT("UPDATE_URL","새로운 버전이 출시 되었습니다.\n최신 버전으로 업데이트 후 이용해 주시기 바랍니다."));
			}else {
				//버젼 정보가 같다면 다음 진행

				www_version = (int)Constant.SERVERCONFIG.PATCH_VERSION;
			Constant.SERVERCONFIG.CUSTOM_DOWN = true;
			if(Constant.SERVERCONFIG.CUSTOM_DOWN){

				int file_version = 0;

				Debug.Log("VERSION 5");
				// With no stored value the installed version counts as 0, so a first run downloads
				// unless the server's patch version is also 0.
				if(PlayerPrefs.HasKey(str_PlayerPrefs)){
					file_version = PlayerPrefs.GetInt(str_PlayerPrefs);
				}
				Debug.Log("Install version:"+file_version+","+www_version);
				// Any difference triggers the download, not only a higher server number, so a
				// lower server version also reinstalls.
				if(file_version!=www_version){
					StartCoroutine(downLoad( Constant.SERVERCONFIG.RES_URL ));
				}else{
					StartCoroutine(ending());
				}

			}
		
			}
		}
		// Reached on every path except the short-reply exit, which disposes the request itself.
		www_ver.Dispose();
		www_ver = null;
	}
	
	/// <summary>
	/// A button named "yes" reruns versionCheck from the start, any other button quits; the popup
	/// closes either way.
	/// </summary>
	public void popup_Select(IUIObject obj){
		UIBtnChangePanel btn = (UIBtnChangePanel)obj;
		if(btn.name == "yes"){
			StartCoroutine(versionCheck());
		}else{
			UserData.instance.Quit();
		}
		UI_Popup.view(false);
	}

	/// <summary>
	/// Saves the zip under its own file name in the data folder and installs it. If a file of that
	/// name already exists the download is skipped and that zip is reused.
	/// </summary>
	private IEnumerator downLoad(string _url)
	{
		panel.BringIn();
		set_Screen(true);

		string directoryName = Path.GetDirectoryName(_url);
		string fileName = Path.GetFileName(_url);

		string saveName = Constant.defaultDataFilePath() + "/" + fileName ;
		
		if(!File.Exists(saveName)){
			www = new WWW(_url);
			
			yield return www;
			
			// An empty body counts as failure: nothing is written, so the check below finds no
			// file and install never starts.
			if(www.error == null && www.bytes.Length>0){
				fileSave(saveName,www.bytes);
			}else{
				UI_Popup.view(UI_Popup.POPUP_QUIT,"-INFO-",Constant.TXT("ERR_DOWNLOADING", "네트워크 접속이 원할하지 않습니다\n재시도 하시겠습니까?"));
			}
			// Clearing www stops Update from overwriting the message with download progress.
			www.Dispose();
			www = null;

		}

		if(File.Exists(saveName)){
			StartCoroutine(install(fileName));
		}


	}
	/// <summary>
	/// The short wait lets the install message render before Unzip blocks the frame. The version is
	/// saved only after extraction and deletion of the zip, so a run that stops earlier repeats the
	/// patch next launch.
	/// </summary>
	private IEnumerator install(string fileName){
		Msg(Constant.TXT("MSG_INSTALL", "설치중...."));
		yield return new WaitForSeconds(0.1f);
		Unzip(fileName);
		File.Delete(Constant.defaultDataFilePath() + "/" + fileName);
		PlayerPrefs.SetInt(str_PlayerPrefs,www_version);
		StartCoroutine (ending());
	}
	private IEnumerator ending(){
		Msg ("Complete!!!");
		yield return new WaitForSeconds(0.1f);
		// Destroys the prefab root built by view, removing the download screen along with this
		// component.
		Destroy(transform.parent.gameObject);
	}
	private void fileSave(string path , byte[] data){
		Debug.Log("fileSave:"+path);
		
		FileStream fs = new FileStream(path , FileMode.Create ,FileAccess.Write , FileShare.None);
		fs.Write(data , 0 , data.Length);
		
		fs.Close ();
		
		fs = null;
	}
	
	/// <summary>
	/// Extracts each zip entry into the data folder, keeping the entry's relative path.
	/// </summary>
	private void Unzip(string zipName)
	{
		ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(Constant.defaultDataFilePath() + "/" + zipName));
		ZipEntry zipEntry;
		
		string baseDir = Constant.defaultDataFilePath();
		// One trailing slash keeps the prefix test exact: for root ".../data", ".../data2/x" fails
		// because it lacks ".../data/".
		string rootPath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).Replace("\\" , "/").TrimEnd('/') + "/";
		
		while ( (zipEntry = zipInputStream.GetNextEntry()) != null) 
		{
			string savePath = Constant.defaultDataFilePath() + "/" + zipEntry.Name;
			
			savePath = savePath.Replace("\\" , "/");
			
			string fullSavePath = Path.GetFullPath(savePath).Replace("\\" , "/");
			// Entries that resolve outside the data folder, such as names containing "../", are
			// skipped without writing.
			if(!fullSavePath.StartsWith(rootPath, System.StringComparison.Ordinal))
			{
				continue;
			}
			
			// Parent folders are created on demand, since an archive need not list a directory
			// before its files.
			string folder = Path.GetDirectoryName(savePath);
			
			string file = Path.GetFileName(savePath);
			
			if(!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			
			// Directory entries end in a slash and give an empty file name, so only their folder
			// is created.
			if(file != System.String.Empty)
			{ 
				FileStream fileStream = File.Create(savePath);
				int size = 2048;
				byte[] datas = new byte[2048];
				
				while (true) 
				{
					// Copies the current entry in 2048-byte chunks; Read returns 0 at the end of
					// that entry, not of the archive.
					size = zipInputStream.Read(datas, 0, datas.Length);
					
					if (size > 0)  
					{
						fileStream.Write(datas, 0, size);
					}	
					else  
					{
						break;
					}
				}
				
				fileStream.Close();
			}
		}
		
		zipInputStream.Close();
	}

	/// <summary>
	/// Loads "&lt;name&gt;.jpg" from the data folder; LoadImage replaces the 1x1 size with the
	/// image's own. A missing file throws from FileMode.Open.
	/// </summary>
	public static Texture2D get_Texture(string _name ){
		string m_sFilePath = Constant.defaultDataFilePath() + "/" + _name + ".jpg";
		
		FileStream fs = new FileStream(m_sFilePath , FileMode.Open , FileAccess.Read , FileShare.None);

		byte[] imageData = new byte[fs.Length];
		fs.Read(imageData , 0 , imageData.Length);

		fs.Close();
		fs = null;

		Texture2D texture = new Texture2D(1,1); 
		texture.LoadImage(imageData);
		
		return texture;

	}

	/*확장파일 관련*/
	void cbExpansion(string msg){
		Debug.Log(msg);
		// Expects JSON with "state" and "percentage" as strings; a missing key or non-numeric
		// state throws. State 1 starts extraction and 2 finishes the install; other values only
		// update the fields.
		Dictionary<string,object> jsonData = Json.Deserialize(msg) as Dictionary<string, object>;
		state = int.Parse((string) jsonData[COND_RES_CODE]);
		percentage = (string) jsonData[COND_PERCENT];
		
		switch(state){
		case 1:
			Expansion.StartExtractObb();  
			break;
		case 2:
			StartCoroutine(installExpansion(null));
			break;
		}
		Debug.Log ("+============="+"cb ::"+msg+","+state );
	}
	/// <summary>
	/// Maps the 0–100 percentage to the bar's 0–1 range, e.g. "45" gives 0.45 and shows 45; skipped
	/// once state is 2.
	/// </summary>
	void updateExpansion(){
		if(state != 2){
			float t = float.Parse(percentage);
			bar.Value = t/100;
			Msg (string.Format(Constant.TXT ("MSG_DOWNLOADING", "다운로드중..."), (int)t ));
			
		}
	}
	
	private string percentage = "0";
	private const string COND_RES_CODE = "state";
	private const string COND_PERCENT = "percentage";
	private static string url_file = null;
	
	/// <summary>
	/// Shows the screen and starts the expansion step named by state: 0 begins the download, 1
	/// extraction, 2 installation, matching how cbExpansion handles 1 and 2.
	/// </summary>
	private IEnumerator downLoadExpansion(int state)
	{
		panel.BringIn();
		set_Screen(true);
		
		
		Debug.Log("==== downloadExpansion:"+state);

		switch(state){
		case 0:
			Expansion.StartObbDownload();
			break;
					
		case 1:
			Expansion.StartExtractObb();  
			break;
		case 2:
			StartCoroutine(installExpansion(null));
			break;
		}
		yield return null;
		
	}
	/// <summary>
	/// Records the server patch version without unzipping anything, then finishes like a normal
	/// install.
	/// </summary>
	private IEnumerator installExpansion(string fileName){
		Msg(Constant.TXT("MSG_INSTALL", "설치중...."));
		yield return new WaitForSeconds(0.1f);
		
		PlayerPrefs.SetInt(str_PlayerPrefs,www_version);
		StartCoroutine (ending());
	}
}
