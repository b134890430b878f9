using UnityEngine;

// 총탄 자국: 일정 시간 후 삭제
public class Effect_BulletMark : MonoBehaviour {
	public float time_life = 5f;

	void Update() {
		time_life -= Time.deltaTime;
		if (time_life <= 0) Destroy(gameObject);
	}
}
