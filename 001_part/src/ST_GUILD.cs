/*
 * Holds a clan decoded from a fixed-layout byte record, along with a table of 50 member ids and
 * grades. Awake must allocate the arrays before set_ClanInfo runs. With null data, set_ClanInfo
 * clears only the id and the name. Otherwise it reads each field at a fixed offset, fills every
 * member slot and counts the filled ones. The role queries scan the table: slot 0 decides
 * is_Master, and the grades decide sub-master and class.
 */
using UnityEngine;

public class ST_GUILD : MonoBehaviour
{
	private const int LEN_NAME	= 20;
	private const int LEN_MEMBER= 50;
	public const int CLASS_MASTER   = 1;
	public const int CLASS_SUBMASTER= 2;
	public const int CLASS_MEMBER   = 3;
	public const int CLASS_NONE 	= 4;
	
	public int id;
	public int rank;
	public int point;
	public int win;
	public int lose;
	public int[] mark = null;
	public int member_now;
	public int member_max;
	public string name_clan;
	public string name_master;
	public string notice;
	public int[] member = null;
	public int[] member_grade = null;
	
	void Awake() 
	{
		this.mark 		= new int[4];
		this.member 	= new int[LEN_MEMBER];
		this.member_grade = new int[LEN_MEMBER];
	}
	//================================================================================================
	public void set_ClanInfo(byte[] data) {
		// Members, rank and the other fields keep their old values. Because id is 0,
		// is_ClanInviter then returns false.
		if (data == null) {
			this.id = 0;
			this.name_clan = string.Empty;
		}
		else {
			// Layout: 4-byte ints at 0 to 16, mark bytes at 20 to 23, member_max at 24, names of
			// 20 bytes at 28 and 48, a notice of 200 bytes at 68, and members from 268.
			this.id    	= Net.readInt(data, 0);
			this.rank  	= Net.readInt(data, 4);
			this.point	= Net.readInt(data, 8);
			this.win	= Net.readInt(data, 12);
			this.lose	= Net.readInt(data, 16);
			this.mark[0]	= Net.readByte(data, 20);
			this.mark[1]	= Net.readByte(data, 21);
			this.mark[2]	= Net.readByte(data, 22);
			this.mark[3]	= Net.readByte(data, 23);
		
			this.member_max	= Net.readInt(data, 24);
			this.name_clan	= Net.readStringU(data, 28, LEN_NAME);
			this.name_master= Net.readStringU(data, 48, LEN_NAME);
			this.notice = Net.readStringU(data, 68, 200);
			
			for (int i=0; i<LEN_MEMBER; i++) {
				// Each slot takes 8 bytes: i=2 reads its id at 284 and its grade at 288. The last
				// slot ends at 668.
				int pos = 268 + (i*8);
				int    id   = Net.readInt(data, pos);
				int    grade= Net.readInt(data, pos+4);
				set_Member(i, id, grade); 
			}
			this.member_now = get_MemberLen();
		}
	}
	/// <summary>
	/// Counts only the slots whose id is above 0.
	/// </summary>
	public int get_MemberLen () {
		int len = 0;
		for (int i=0; i<LEN_MEMBER; i++) {
			if (this.member[i] > 0) {
				len++;
			}
		}
		return len;
	}
	public bool is_Master (int _user_id) {
		// An id of 0 never counts, so an empty first slot makes nobody master.
		if (_user_id != 0 && _user_id == this.member[0]) {
			return true;
		}
		return false;
	}
	public int get_Class (int _user_id) {
		for (int i=0; i<LEN_MEMBER; i++) {
			if (_user_id == this.member[i]){
				return this.member_grade[i];
			}
		}
		// Returns CLASS_NONE, which is 4, when the id is in no slot; otherwise the first matching
		// slot wins.
		return CLASS_NONE;
	}
	public bool is_SubMaster (int _user_id) {
		for (int i=0; i<LEN_MEMBER; i++) {
			if (_user_id == this.member[i] && this.member_grade[i] == CLASS_SUBMASTER){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Requires a loaded clan with a nonzero id, and only the master or a sub-master may invite.
	/// </summary>
	public bool is_ClanInviter (int _user_id) {
		if (this.id == 0) {
			return false;
		}
		if (is_Master(_user_id) || is_SubMaster(_user_id)) {
			return true;
		}
		return false;
	}
	public void set_Member(int ind, int _user_id, int grade) {
		this.member[ind] = _user_id;
		this.member_grade[ind] = grade;
	}
	/// <summary>
	/// Updates only the first slot that matches; an unknown id changes nothing.
	/// </summary>
	public void set_Grade(int _user_id, int grade) {
		for (int i=0; i<LEN_MEMBER; i++) {
			if (_user_id != this.member[i]) {
				continue;
			}
			this.member_grade[i] = grade;
			break;
		}
	}
}
