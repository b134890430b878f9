/// <summary>
/// Enumerates four audience levels, NONE through EVERYONE, valued 0 to 3.
/// </summary>
public enum FacebookSessionDefaultAudience
{
	NONE,
	ONLY_ME,
	FRIENDS,
    EVERYONE
};
