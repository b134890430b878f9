/*
 * Holds one chat record's type, sender and message.
 */
using UnityEngine;

public class ST_CHATITEM : MonoBehaviour
{
	public string type;
	public string sender;
	public string msg;
}
