using UnityEngine;


/// <summary>
/// Spelling FACBOOK is used as is; renaming breaks references.
/// </summary>
public enum LoginType
{
    FACBOOK,
    GUEST,
    GC,
    KAKAO = FACBOOK   // 이 판의 소셜 로그인 (카카오 자리) 은 페이스북
}
