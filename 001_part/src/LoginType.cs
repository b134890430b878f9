using UnityEngine;


/// <summary>
/// Spelling FACBOOK is used as is; renaming breaks references.
/// </summary>
public enum LoginType
{
    FACBOOK,
    GUEST,
    KAKAO,
    GC
}
