/*
 * Holds references to one board row's container and its sender, date and message labels.
 */
using UnityEngine;

public class Item_Board : MonoBehaviour
{
	public UIListItemContainer item;
	public SpriteText txt_sender;
	public SpriteText txt_date;
	public SpriteText txt_msg;
}
