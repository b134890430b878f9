// AdBannerObserver.SetVisibleAdmobView 값
public class AdViewPosition {
	public const int TopHidden = 0;
	public const int Top = 1;
}
