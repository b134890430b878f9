// 내장 설정 (Resources/Text/config): 서비스 설정과 같은 형식
public class SPConfig {
	public void setConfig(string text, string serviceType) {
		SPServiceConfig config = new SPServiceConfig();
		config.setConfig(text, serviceType);
		Constant.SERVERCONFIG = config;
	}
}
