/// <summary>
/// Build settings read at start (UI.Awake). Platform is the billing channel passed to
/// AndroidLinker: the Android billing SDK, so every pay request goes through sendSDKMessage.
/// </summary>
public class GlobalSettings
{
	public enum SettingTypeEnum
	{
		Platform
	}

	public class Setting
	{
		public byte byteValue;
	}

	private static GlobalSettings instance;

	// One entry per SettingTypeEnum value, in its order.
	private Setting[] settings = new Setting[]
	{
		new Setting { byteValue = AndroidLinker.PF_ANDROID }
	};

	public static GlobalSettings Instance
	{
		get
		{
			if (instance == null)
				instance = new GlobalSettings();
			return instance;
		}
	}

	public Setting this[SettingTypeEnum type]
	{
		get { return settings[(int)type]; }
	}
}
