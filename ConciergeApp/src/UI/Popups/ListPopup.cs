using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ConciergeApp.UI.Popups
{
	/// <summary>
	/// 会議ウィンドウのボタンの上に開く一覧ポップアップ。一覧で選んだ項目は select に渡す。
	/// </summary>
	public class ListPopup : Popup
	{
		protected IAppContext appContext;

		/// <summary>
		/// ボタンの上に開く
		/// </summary>
		public void Show(Button target)
		{
			PlacementTarget = target;
			IsOpen = true;
		}

		public void Close()
		{
			IsOpen = false;
		}

		/// <summary>
		/// 一覧の選択変更。項目を選んだときは select が true を返せば閉じる。
		/// </summary>
		protected void onListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			object item = ((ListBox)sender).SelectedItem;
			if (item != null && select(item))
				Close();
		}

		/// <summary>
		/// 選んだ項目を処理する。閉じてよければ true。
		/// </summary>
		protected virtual bool select(object item)
		{
			return true;
		}
	}
}
