/// <summary>
/// Enum whose single member takes the value of Net.PK_USERINFO.
/// </summary>
public enum P31NetCoreProtocol {
	RES_USER_INFO_MIN = Net.PK_USERINFO
}
