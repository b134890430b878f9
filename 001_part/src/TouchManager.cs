/*
 * Each frame sets UIManager.TouchNum to 2 while obj_game is active and to 1 otherwise, writing
 * only when the value differs.
 */
using UnityEngine;

public class TouchManager : MonoBehaviour {
    public GameObject obj_game;

	// Update is called once per frame
	void Update () {
        UIManager ui = UIManager.instance;
        if (ui == null) return;

        if (!obj_game.active && ui.TouchNum != 1) ui.TouchNum = 1;
        if (obj_game.active && ui.TouchNum != 2) ui.TouchNum = 2;
	}
}
