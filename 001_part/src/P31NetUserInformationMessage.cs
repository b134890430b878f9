// UI_Popup 타입
public enum P31NetUserInformationMessage {
	MSG_DEFAULT = 0
}
