/*
 * Stores one channel entry. set keeps the name before the first '#'; "Ch#10#20" gives "Ch" with
 * limits 10 and 20, and any other segment count leaves the limits unchanged.
 */
using UnityEngine;

public class ST_CHANNEL : MonoBehaviour
{
	public string 	ch_name;
	public string 	ip;
	public int 		port;
	public int 		connect_user;
	public int 		connect_max;
	
	public int limit_min;
	public int limit_max;
	
	public void set (string _name, string ip, int port, int user, int max) {
		string[] cp_name = _name.Split('#');
		ch_name = cp_name[0];
		this.ip = ip;
		this.port 	= port;
		this.connect_user = user;
		this.connect_max  = max;
		
		if (cp_name.Length == 3) {
			this.limit_min = int.Parse(cp_name[1]);
			this.limit_max = int.Parse(cp_name[2]);
		}
	}
}
