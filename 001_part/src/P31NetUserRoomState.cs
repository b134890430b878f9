// 접속 상태 (Room_Chatting.set_Status): 0 로그아웃, 1 다른 채널, 2 대기실, 3 방
public enum P31NetUserRoomState {
	ST_USER_ROOM_STATE_LOGOUT = 0,
	ST_USER_ROOM_STATE_ROOM_START = 2,
	ST_USER_ROOM_STATE_ROOM_RUNNING = 3
}
