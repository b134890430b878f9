/*
 * Runs the cash purchase popup and the Google in-app billing round trip. init_Charge fills the
 * price-code table and, once the lobby exists, asks for unfinished purchases. btn_Ok starts a
 * purchase with the table's product ID. InAppResult matches the returned product name back to its
 * price code and sends the JSON to the server. The receipt kept in PlayerPrefs is cleared by
 * delete_BillCheck, which also consumes the product.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 캐쉬 충전 팝업 (구글 인앱 결제) 과 영수증 보관
public class Popup_Cash : MonoBehaviour
{
	public static Popup_Cash instance = null;

	// 가격 코드 (900000..900005) -> 구글 상품 ID
	public static Dictionary<int, string> dic = null;

	/// <summary>
	/// Cached after the first lookup; an empty result also stays cached.
	/// </summary>
	static string min = null;

	public UIPanel panel;
	public SpriteText txt_title;
	public SpriteText txt_info;

	int price_id;

	public static void view(bool isflag, ST_PRICE data)
	{
		if (isflag) {
			// A second call while the popup is open does nothing, so the first price stays shown.
			if (instance != null) return;
			GameObject o = (GameObject)Instantiate(Resources.Load("panel/popup_cash"));
			instance = o.transform.Find("script").GetComponent<Popup_Cash>();
			instance.price_id = data.id;
			instance.txt_title.Text = data.cash + " " + Constant.TXT("NAME_CASH");
			// data.days is shown as hundredths with two decimals, so 199 becomes 1.99.
			instance.txt_info.Text = string.Format(Constant.TXT("MSG_BUY_CASH"), string.Format("{0:F2}", data.days / 100f));
			instance.panel.BringIn();
		} else if (instance != null) {
			instance.panel.Dismiss();
			DestroyImmediate(instance.panel.gameObject);
			instance = null;
		}
	}

	// 구매 : 결과는 GoogleIABEventListener -> InAppResult
	public void btn_Ok()
	{
		if (IABGoogle.toPurchase) {
			UI_Popup.view(0, "--INFO--", Constant.TXT("TXT_ERR_PURCHASING"));
			return;
		}
		UI_Main.instance.snd_yes.Play();
		// Relies on init_Charge having filled dic; the user id goes along as a string.
		IABGoogle.purchase(dic[price_id], "" + UserData.instance.my_data.id);
	}

	public void btn_Exit()
	{
		UI_Main.instance.snd_no.Play();
		view(false, null);
	}

	// 상품 목록, 로비 진입 후 남은 구매(보관된 영수증) 다시 보내기
	public static void init_Charge()
	{
		if (dic == null) {
			dic = new Dictionary<int, string>();
			for (int i = 0; i < 6; i++) dic.Add(900000 + i, "cash_" + i);
		}
		UI_Main.instance.StartCoroutine(check_Remain());
	}

	static IEnumerator check_Remain()
	{
		while (UI_Lobby.instance == null) yield return new WaitForSeconds(1.0f);
		IABGoogle.requestRemainPurchase();
	}

	// 단말기 전화번호 (MIN), 없으면 빈 문자열
	public static string getMin()
	{
		if (min == null)
			min = AndroidLib.ACTIVITY.Call<AndroidJavaObject>("getSystemService", "phone").Call<string>("getLine1Number") ?? string.Empty;
		return min;
	}

	// 결제 결과 : 성공이면 영수증을 서버로 (227), 확인되면 delete_BillCheck
	public static void InAppResult(string json)
	{
		IABGoogle.purchaseReal(false);
		Dictionary<string, object> res = RMiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		// A negative Result ends here. Result is read through its text form, so any numeric JSON
		// type parses.
		if (int.Parse("" + res["Result"]) < 0) {
			UI_Popup.view(0, "--INFO--", Constant.TXT("TXT_MSG_INAPP_FAIL"));
			return;
		}
		string pname = "" + res["Pname"];
		// Reverse lookup by product name: Pname cash_3 sends price code 900003.
		foreach (KeyValuePair<int, string> kv in dic) {
			if (kv.Value == pname) {
				LoadingBar.view(0.5f);
				UserData.instance.net.send_Buy_Item(kv.Key, json);
			}
		}
	}

	// 영수증 보관 : BILL = 상품 ID, BILL_상품ID = JSON
	public static void setSaveBillJson(string pname, string json)
	{
		PlayerPrefs.SetString("BILL", pname);
		PlayerPrefs.SetString("BILL_" + pname, json);
		PlayerPrefs.Save();
	}

	public static string isSavedBillCheck()
	{
		string pname = PlayerPrefs.GetString("BILL");
		return string.IsNullOrEmpty(pname) ? null : pname;
	}

	public static string getSavedBillJson(string pname)
	{
		return PlayerPrefs.GetString("BILL_" + pname);
	}

	// 서버 확인 (0) 또는 구매 오류 (227) : 영수증을 지우고 구글에 소모 처리
	public static void delete_BillCheck(int code, string msg)
	{
		string pname = isSavedBillCheck();
		Debug.Log("delete_BillCheck " + code + "," + msg + "," + pname);
		// The saved keys are emptied rather than deleted, which isSavedBillCheck reads as no
		// receipt.
		PlayerPrefs.SetString("BILL", string.Empty);
		if (pname != null) PlayerPrefs.SetString("BILL_" + pname, string.Empty);
		PlayerPrefs.Save();
		IABGoogle.consumeProduct(pname);
	}
}
