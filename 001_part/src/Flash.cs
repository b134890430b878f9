/*
 * Shows a muzzle flash for a brief window after each shot. on() caches the camera and re-finds the
 * weapon's flame transform only when the weapon name changes, then sets isOn to 2. Update places
 * t_flash at that transform facing the camera and enables the rifle or pistol mesh by weapon type.
 * It decrements isOn each frame, so the flash lasts about two frames unless on() is called again.
 */
using UnityEngine;

public class Flash : MonoBehaviour {
	public Transform t_flash;
	public MeshRenderer render_rifle, render_pistol ;
	int isOn = 0 ;
	Transform target;
	Transform t_camera;
	ST_WEAPON weapon;
	void Update () {
		if( target == null ) return;

		if( isOn > 0 ){
			t_flash.position = target.position;
			t_flash.rotation = t_camera.rotation;
			switch( weapon.type_weapon){
				case 0:
				case 1:
				case 2: render_rifle.enabled = true; break;
				case 3:
				case 4:render_pistol.enabled = true; break;
			}
		}
		else{
			render_rifle.enabled = false ;
			render_pistol.enabled = false ;
		}

		isOn--;
	}
	public void on(s_Player script_user){
		if( t_camera == null ){
			t_camera = script_user.get_Camera() ;
		}
		int weapon_select = script_user.get_WeaponSelect();
		ST_WEAPON cur_weapon = script_user.get_Weapon(weapon_select);
		if( weapon == null || cur_weapon.name != weapon.name ){
			target = script_user.weapon_folder.Find(cur_weapon.name + "/" + cur_weapon.name + "_flame" );
			// The weapon's own flame renderer is turned off, leaving only the shared t_flash
			// meshes visible.
			if( target != null && target.renderer.enabled ){
				target.renderer.enabled = false ;
			}
		}
		weapon = cur_weapon ;
		isOn = 2;
	}

}
