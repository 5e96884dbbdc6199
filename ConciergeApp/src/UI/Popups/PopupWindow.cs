using System;
using ConciergeApp.Utility;

namespace ConciergeApp.UI.Popups
{
	/// <summary>
	/// ポップアップタイプ
	/// </summary>
	public enum PopupType
	{
		/// <summary>
		/// OKボタンのみを持つ
		/// </summary>
		OK,

		/// <summary>
		/// OKおよびキャンセルボタンを持つ
		/// </summary>
		OKCancel
	}

	/// <summary>
	/// アイコンタイプ
	/// </summary>
	public enum IconType
	{
		/// <summary>
		/// アイコンなし
		/// </summary>
		NoIcon,

		/// <summary>
		/// 情報アイコン
		/// </summary>
		Information,

		/// <summary>
		/// 警告アイコン
		/// </summary>
		Warning,

		/// <summary>
		/// エラーアイコン
		/// </summary>
		Error,

		/// <summary>
		/// プログレスアイコン
		/// </summary>
		Progress
	}
}
