/*
 * Shows a character model whose skinned meshes are switched on to match a costume list and rotated
 * about its vertical axis. Start hides every mesh, tags the meshes that belong to an equip entry
 * and deactivates the rest. set_Data_ stores up to 16 costume ids and raises is_refresh when they
 * differ, and the next Update rebuilds the visible meshes and textures. While is_drag is set, a
 * finger on the left half of the screen spins the model; otherwise it is turned toward v_rotate.
 */
using UnityEngine;

public class Character : MonoBehaviour {
    void Start() {
        trans_char = transform;
        set_Hide();
        set_Character(trans_char);
    }

    void Update() {
        if (is_drag) {
            set_CharacterDrag(trans_char);
        }
        if (costume_data == null) {
            set_Hide();
        }
        if (is_refresh) {
            setting();
        }

        if (!is_drag) {
            set_Rotate();
        }
    }

    private void set_Rotate() {
        Vector3 v_now = transform.eulerAngles;
        // The 180 offset turns the default pose to face the camera; C# % keeps the sign, so
        // v_rotate.y = -30 gives 150.
        Vector3 v_new = new Vector3(v_rotate.x % 360, (180 + v_rotate.y) % 360, v_rotate.z % 360);
        // A 10-radian step exceeds any angle between two vectors, so the direction reaches the
        // target at once, while the length of the angle vector changes by at most 10 per frame.
        Vector3 vRot = Vector3.RotateTowards(transform.eulerAngles, v_new, 10, 10);
        transform.eulerAngles = vRot;
    }
    
    public void set_RotateAdd(int i_value) {
        // For example, 200 plus 200 gives 400 % 360 = 40.
        v_rotate.y = (v_rotate.y + i_value) % 360;
    }
    public void set_Rotate(int i_value) {
        v_rotate.y = i_value;
    }
    public void set_RotateInit() {
        transform.eulerAngles = new Vector3(0, 180, 0);
        v_rotate = Vector3.zero;
    }

    public void set_Drag(bool is_set) {
        is_drag = is_set;
    }

    public void set_Character(Transform trans) {
        SkinnedMeshRenderer[] mesh_list = trans.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (SkinnedMeshRenderer mesh in mesh_list) {
            mesh.material.shader = Shader.Find("Unlit/Texture");

            // Meshes that no equip entry names get no tag and are deactivated; _set_MeshOn
            // reactivates them only if a costume names them.
            string tag = _get_Mesh_Tag(mesh);

            if (tag != null) {
                mesh.gameObject.tag = tag;
            }

            if (tag == null) {
                mesh.transform.gameObject.SetActive(false);
            }
        }
    }

    private void set_CharacterDrag(Transform trans) {
        
        int n_touch = Input.touchCount;
        for (int i = 0; i < n_touch; i++) {
            Touch touch = Input.GetTouch(i);
            bool is_left = touch.position.x < Screen.width / 2 ? true : false;

            // Only the first finger to land on the left half is claimed, and it stays claimed
            // until every finger lifts.
            if (touch_id == -1 && is_left) {
                touch_id = touch.fingerId;
                touch_pos = touch.position;
            }

            if (touch.phase == TouchPhase.Moved && touch_id == touch.fingerId) {
                float move = touch_pos.x - touch.position.x;
                // Moving 30 pixels left gives +10 degrees.
                drag_amount = move / 3.0f;
                touch_pos = touch.position;
            }
        }
        if (n_touch == 0) {
            touch_id = -1;
        }

        if (drag_amount != 0) {
            trans.Rotate(new Vector3(0, drag_amount, 0));
            // Each frame keeps 70% of the spin, so 10 becomes 7 and then 4.9, which lets the model
            // coast after the finger stops.
            drag_amount = Mathf.Lerp(drag_amount, 0.0f, 0.3f);
        }
    }

    string _get_Mesh_Tag(SkinnedMeshRenderer m) {
        string str_name = m.gameObject.name;
        
        foreach (ST_EQUIP st_equip in UserData.instance.sp_equip) {
            for (int i = 0; i < st_equip.mesh_id.Length; i++) {
                int mesh_id = st_equip.mesh_id[i];
                // A negative id marks an empty mesh slot.
                if (mesh_id < 0) continue;
                
                string mesh_name = Data.mesh_list[mesh_id][0];
                if (str_name.Equals(mesh_name)) {
                    // The first match wins, so a mesh shared by several entries takes the earliest
                    // type.
                    return "C_TYPE_" + st_equip.type;
                }
            }
        }
        
        return null;
    }
    
    private void set_Hide() {
        Transform trans = trans_char;
        if (trans == null) return;
        
        SkinnedMeshRenderer[] mesh_list = trans.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer mesh in mesh_list) {
            // Only renderers are switched off; game objects stay active.
            mesh.enabled = false;
        }
    }

    public void set_Data_(int[] ary) {
        if (ary == null) {
            // A null list clears and hides the model without raising is_refresh.
            System.Array.Clear(costume_data, 0, costume_data.Length);
            set_Hide();
            return;
        }

        // Slots past a shorter ary compare as the zeros they become; the copy below throws if ary
        // holds more than 16.
        if (!is_refresh) {
            for (int i = 0; i < costume_data.Length; i++) {
                if (costume_data[i] != (i < ary.Length ? ary[i] : 0)) {
                    is_refresh = true;
                }
                // When a refresh is already pending, the comparison is skipped.
                if (is_refresh) break;
            }
        }

        System.Array.Clear(costume_data, 0, costume_data.Length);
        System.Array.Copy(ary, 0, costume_data, 0, ary.Length);
    }
    
    public void setting() {
        // Everything is hidden first, so meshes from a previous costume that the new list lacks
        // stay off.
        set_Hide();

        if (costume_data == null) return;
        if (!is_refresh) return;
        
        // The flag is cleared before the rebuild, so Update rebuilds only once per change.
        is_refresh = false;

        SkinnedMeshRenderer[] mesh_list = trans_char.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < costume_data.Length; i++) {
            ST_EQUIP st_equip = UserData.get_CostumeId(costume_data[i]);
            if (st_equip == null) continue;

            int[] arr_mesh = st_equip.mesh_id;
            for (int j = 0;  j < arr_mesh.Length; j++) {
                if (arr_mesh[j] < 0) continue;

                string mesh_name = Data.mesh_list[arr_mesh[j]][0];
                string mesh_texture = Data.mesh_list[arr_mesh[j]][1];

                _set_MeshOn(mesh_name, mesh_texture, mesh_list);
            }
        }
    }

    void _set_MeshOn(string str_name, string str_texture, SkinnedMeshRenderer[] mesh) {
        foreach(SkinnedMeshRenderer m in mesh) {
            // Every renderer with this name is switched on, not just the first.
            if (str_name == m.gameObject.name) {
                m.enabled = true;
                m.gameObject.SetActive(true);
                _set_Texture(m, str_texture);
            }
        }
    }

    void _set_Texture(SkinnedMeshRenderer m, string texture) {
        Texture tex = m.material.mainTexture;
        // A texture is loaded only when the current one is missing or has a different name; a
        // failed load keeps the old texture.
        if (tex == null || tex.name != texture) {
            Texture t = null;
            t = DownLoad.get_Texture("E_Costume/" + texture);

            if (t != null) {
                m.material.mainTexture = t;
            }
        }

        m.useLightProbes = true;
        m.updateWhenOffscreen = true;
        m.material.shader = Shader.Find("Unlit/Texture");
    }
	

    Transform trans_char;
    Vector2 touch_pos;
    Vector3 v_head;
    public float drag_amount;
    public bool is_drag = true;
    public Vector3 v_rotate = new Vector3();
    bool is_refresh = true;
    /// <summary>
    /// -1 means no finger is claimed.
    /// </summary>
    int touch_id = -1;
    int[] costume_data = new int[16];
}
