/*
 * Data holder for one letter, with id, type (a TYPE_ constant), sender, text and date, plus length
 * constants for codename and text.
 */
using UnityEngine;

public class ST_LETTER : MonoBehaviour {
	public const int LEN_CODENAME = 20;
	public const int LEN_INFO = 200;

	public const int TYPE_NORMAL = 0;
	public const int TYPE_GUILD_INVITE = 1;
	public const int TYPE_SP = 2;
	public const int TYPE_ITEM = 3;

	public int id;
	public int type;
	public int data;
	public int check;
	public string sender;
	public string info;
	public string date;

	public ST_LETTER () {
	}
}
