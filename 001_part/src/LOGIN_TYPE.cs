/// <summary>
/// Exposes LoginType.GC as a constant under this class's name.
/// </summary>
public class LOGIN_TYPE {
	public const LoginType GC = LoginType.GC;
}
