// 방 타입
public class ROOM_MODE {
	public const int TEST = ST_ROOM.TYPE_PRACTICE;	// 튜토리얼
}
