/*
 * Controls which skinned-mesh parts of a character are shown, and with which texture. `Start`
 * first hides every part, then tags each part that matches a special-equipment mesh with "C_TYPE_"
 * plus that item's type, and then applies each equipped id from `player_data.ELIST`. Applying an
 * item hides every part already tagged with its type and shows the parts named by its `mesh_id`
 * entries through `Data.mesh_list`, whose entries hold a name and a texture. Tagging must come
 * before equipping, because hiding by type matches on those tags.
 */
using UnityEngine;
using System.Collections.Generic;

public class s_Player_Costume : MonoBehaviour {

	private s_Player player;

	public void Start () {
		player = GetComponent<s_Player>();
		_set_Off();
		_set_Tag();
		_set_Equip();
	}

	public void set_Custumization(int id)
	{
		ST_EQUIP _equip = UserData.get_CostumeId(id);
		// An id with no costume entry is logged and ignored, leaving the current parts as they
		// are.
		if(_equip == null)
		{
			Debug.Log("set cos null = " + id);
			return;
		}
		
		string _loc_type = "C_TYPE_" + _equip.type;
		_set_MeshOff(_loc_type);
		
		int[] _mesh_id = _equip.mesh_id;
		for(int i=0; i < _mesh_id.Length; i++)
		{
			// Negative mesh ids are skipped.
			if(_mesh_id[i] < 0)
				continue;
			string _mesh_name = Data.mesh_list[_mesh_id[i]][0];
			string _texture = Data.mesh_list[_mesh_id[i]][1];
			
			_set_MeshOn(_mesh_name, _texture);
		}
	}

	private void _set_Equip() {
		int[] ELIST = player.player_data.ELIST;
		for(int i=0; i < ELIST.Length; i++)
		{		
			// Ids of 0 or below are skipped.
			if(ELIST[i] > 0)
				set_Custumization(ELIST[i]);	
		}
		// For the local player, every part except the listed arm, hand and sleeve meshes is then
		// hidden.
		if(player.isPlayer)
		{
			SkinnedMeshRenderer[] _curSkin = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach(SkinnedMeshRenderer _s in _curSkin)
			{
				switch(_s.name)
				{
					case "sf_c_forcerecon_arms":
					case "sf_c_forcerecon_clantshirts_arm":
					case "sf_c_forcerecon_hand":
					case "sf_c_forcerecon_innerjacket1_arm":
					case "sf_c_forcerecon_skijacket1_arm":
					case "sf_c_forcerecon_skijacket_arm":
						break;
					default:
						_s.renderer.enabled = false;
						break;
				}
			}
		}
	}
	
	private void _set_Tag() {
		SkinnedMeshRenderer[] _curSkin = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer _s in _curSkin)
		{
			string _tag = _get_Mesh_Tag(_s);
			// Parts that match no special item keep their existing tag.
			if(_tag != null)
				_s.gameObject.tag = _tag;
		}
	}
	/// <summary>
	/// Returns the tag of the first special item listing this part's name among its meshes, or null
	/// if none does.
	/// </summary>
	private string _get_Mesh_Tag(SkinnedMeshRenderer m) {
		string _m_name = m.gameObject.name;
		foreach(ST_EQUIP _spe in UserData.instance.sp_equip)
		{
			for(int i=0; i < _spe.mesh_id.Length; i++)
			{
				int _mid = _spe.mesh_id[i];
				if(_mid < 0)
					continue;

				string _mesh_name = Data.mesh_list[_mid][0];
				if(_m_name.Equals(_mesh_name))
					return "C_TYPE_" + _spe.type;
			}
		}
		return null;
	}

	private void _set_MeshOff(string str_tag) {
		SkinnedMeshRenderer[] _curSkin = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer _s in _curSkin)
		{
			if(str_tag.Equals(_s.gameObject.tag))
				_s.renderer.enabled = false;
		}
	}
	
	private void _set_MeshOn(string str_name, string str_texture) {
		SkinnedMeshRenderer[] _curSkin = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer _s in _curSkin)
		{
			// Every part with a matching name is enabled, not just the first.
			if(str_name.Equals(_s.gameObject.name))
			{
				_s.renderer.enabled = true;
				_set_Texture(_s, str_texture);
			}
		}
	}

	private void _set_Texture(SkinnedMeshRenderer m, string texture) {
		
		Texture _tex = m.renderer.material.mainTexture;
		// Downloads only when the texture is missing or has a different name; if the download
		// returns null, the current texture stays.
		if(_tex == null || _tex.name != texture)
		{	
			Texture downloaded = null;
			 downloaded = DownLoad.get_Texture("E_Costume/" + texture);
			if(downloaded != null)
				m.renderer.material.mainTexture = downloaded;
		}
		
		m.useLightProbes = true;
		m.updateWhenOffscreen = true;
		
		Material[] _materials = m.renderer.materials;
		foreach(Material _s in _materials)	
		{
			// Every material on the part is switched to the Diffuse shader with a white tint.
			_s.shader = Shader.Find("Diffuse");
			_s.color = Color.white;
		}
	}

	private void _set_Off() {
		SkinnedMeshRenderer[] _curSkin = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer _s in _curSkin)
		{
			_s.renderer.enabled = false;
			_s.updateWhenOffscreen = true;
		}
	}
}
