// Prime31 FacebookManager 이벤트 -> 콜백 (null 이면 성공, 아니면 에러 메시지)
public class FacebookListener {
	static fbookListenerDelegate cbFbook = null;
	static bool isInit = false;

	public static void setCBFbook(fbookListenerDelegate _cb) {
		cbFbook = _cb;
		if (isInit) return;
		isInit = true;
		FacebookManager.sessionOpenedEvent += cbOk;
		FacebookManager.loginFailedEvent += loginFailed;
		FacebookManager.logoutEvent += cbOk;
		FacebookManager.dialogCompletedWithUrlEvent += dialogCompleted;
	}

	// 대화창 (초대) 결과 url 은 FacebookController.fbooK_postEvent 로 걸어둔 콜백으로
	static void dialogCompleted(string url) {
		if (FacebookController.cbNext != null) FacebookController.cbNext(url);
	}

	static void cbOk() {
		if (cbFbook != null) cbFbook(null);
	}

	static void loginFailed(string error) {
		if (cbFbook != null) cbFbook(error);
	}
}
