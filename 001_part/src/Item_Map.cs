using UnityEngine;

// 방 만들기 맵 목록 항목
public class Item_Map : MonoBehaviour {
	public PackedSprite img_map;
	public PackedSprite img_new;
	public int map_no;

	public void init(int _map, bool isNew) {
		map_no = _map;
		// 100 이상은 랜덤
		if (map_no < ST_ROOM.MAP_RANDOM) img_map.PlayAnim(map_no);
		else img_map.PlayAnim("RANDOM");
		img_new.gameObject.active = isNew;
	}
}
