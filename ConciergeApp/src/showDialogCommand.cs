/*
 * Holds two parameterless callbacks, OnCanceled and OnOk, as public fields for a dialog's Cancel
 * and OK buttons.
 */
namespace ConciergeApp
{
	public class showDialogCommand
	{
		/// <summary>Cancelボタンが押されたとき呼ばれる</summary>
		public delegate void onCanceledDelegate();
		
		/// <summary>OKボタンが押されたとき呼ばれる</summary>
		public delegate void onOkDelegate();
		
		public onCanceledDelegate OnCanceled;
		public onOkDelegate OnOk;
	}
}
