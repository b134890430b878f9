public class MAP_SELECT {
	public const int TUTORIAL = 1;	// 튜토리얼 방은 비공개 (hide)
}
