/// <summary>
/// Aliases the lobby quick-make packet code Net.PK_LOBBY_QUICK_MAKE as ROOM_RANDOM_MAKE.
/// </summary>
public class P2PMSG {
	public const int ROOM_RANDOM_MAKE = Net.PK_LOBBY_QUICK_MAKE;
}
