// 로그인 서버 응답 (UI_Login)
public class PacketProtocol {
	public const int PK_ACCOUNT = Net.PK_ACCOUNT;
	public const int PK_LOGIN = Net.PK_LOGIN;
	public const int PK_CHANNEL = Net.PK_CHANNEL;
	public const int PK_SERVER_SHUTDOWN = Net.PK_NOTICE;	// 공지 수신 후 로그인 서버 종료
	public const int PK_OUT = Net.PK_PUSH;
	public const int SF_LOGIN_LOGOUT = Net.PK_CERTIFY;
	public const int PK_VERSION = Net.PK_VERSION;
}
