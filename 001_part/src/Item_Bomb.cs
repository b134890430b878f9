/*
 * List entry for a bomb price: set copies the price and renames the parent object to its id, and
 * each frame Update plays the icon named after the id and shows the cash price.
 */
using UnityEngine;

public class Item_Bomb : MonoBehaviour
{

    public PackedSprite img_icon;
    public ST_PRICE st_price;
    public SpriteText s_text;

    public void set(ST_PRICE _st)
    {
        st_price.set(_st);
        transform.parent.gameObject.name = "" + st_price.id;
    }

    // Update is called once per frame
    void Update()
    {
        img_icon.PlayAnim(st_price.id + "");
        s_text.Text = st_price.cash + "";
    }
}
