/*
 * Holds one price entry; the first set overload takes raw values from an id, and the second copies
 * every field from another ST_PRICE.
 */
using UnityEngine;

public class ST_PRICE : MonoBehaviour {
	public int id;
	public int game_id;
	public int days;
	public int sp;
	public int cash;
	public int item_level;
	public int type_sale;

    public void set(int _id, int _game_id, int _sp, int _days, int _type_sale, int _item_level) {
	  id = _id;
	  game_id = _game_id;
	  days = _days;
	  type_sale = _type_sale;
	  item_level = _item_level;
	// The hundred-thousands digit of _id decides where _sp goes; for example, 512345 / 100000 = 5,
	// so it goes to cash. With 1 or 2 it goes to sp, and any other digit leaves both sp and cash
	// as they were.
	switch (_id / 100000) {
	case 1:
	case 2:
		sp = _sp;
		break;
	case 5:
	case 7:
	case 9:
		cash = _sp;
		break;
	}
	}

    public void set(ST_PRICE _st) {
        id = _st.id;
        game_id = _st.game_id;
        sp = _st.sp;
        days = _st.days;
        type_sale = _st.type_sale;
        cash = _st.cash;
        item_level = _st.item_level;
    }
}
