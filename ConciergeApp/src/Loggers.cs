/*
 * Keeps one shared set of four loggers, built once by a static field when the class is first used,
 * and the static properties hand out those same instances to all callers.
 */
namespace ConciergeApp
{
	/// <summary>
	/// 初期化タイミング、ログ発生時に記録する各種ロガーを持つクラス
	/// </summary>
	class Loggers
	{
		/// <summary>IPConfigのロガー</summary>
		IPConfigLoggers ipConfBiz;

		/// <summary>SysInfoのロガー</summary>
		SysInfoLoggers sysInfoBiz;

		/// <summary>DirectXのロガー</summary>
		DirectXLoggers directXBiz;

		/// <summary>Deviceのロガー</summary>
		DeviceInfoLoggers devInfoBiz;

		//デフォルトコンストラクタ
		private Loggers()
		{
			// The private constructor is the only place these fields are set, so each property
			// returns the same object on every call.
			ipConfBiz = new IPConfigLoggers();
			sysInfoBiz = new SysInfoLoggers();
			directXBiz = new DirectXLoggers();
			devInfoBiz = new DeviceInfoLoggers();
		}

		//Loggersインスタンス生成時に、各Loggerクラスのインスタンス生成も実施
		static Loggers instance = new Loggers();

		public static IPConfigLoggers IPBusinessLog
		{
			get
			{
				return instance.ipConfBiz;
			}
		}

		public static DirectXLoggers DirectXLog
		{
			get
			{
				return instance.directXBiz;
			}
		}

		public static SysInfoLoggers SysBusinessLog
		{
			get
			{
				return instance.sysInfoBiz;
			}
		}

		public static DeviceInfoLoggers DeviceInfoLog
		{
			get
			{
				return instance.devInfoBiz;
			}
		}
	}
}
