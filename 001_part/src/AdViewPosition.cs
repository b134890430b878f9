// AdBannerObserver.SetVisibleAdmobView 값 (SampleScene: 0 보임, 4 숨김)
public class AdViewPosition {
	public const int TopHidden = 4;
	public const int Top = 0;
}
