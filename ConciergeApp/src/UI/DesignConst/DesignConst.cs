/*
 * Holds one shared layout constant, a list popup item width.
 */
namespace ConciergeApp.UI.DesignConst
{
	public class DesignConst
	{
		public const double LIST_POPUP_ITEM_WIDTH = 44.0;
	}

}
