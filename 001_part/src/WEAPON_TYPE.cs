// 무기 종류 (ST_WEAPON.type_weapon): 2 저격, 6 수류탄
public class WEAPON_TYPE {
	/// <summary>
	/// Codes 2 and 6 get no constant here, so the values are not contiguous.
	/// </summary>
	public const int kWeaponType_Rifle = 0;
	public const int kWeaponType_Machine = 1;
	public const int kWeaponType_Handgun = 3;
	public const int kWeaponType_Shotgun = 4;
	public const int kWeaponType_Knife = 5;
}
