/*
 * Expandable-list activity base that hands screen setup to a CommonActivity helper.
 */
using Android.App;
using Android.OS;

namespace GALVAZA.Mobile.Activities
{
	public class BaseExpandableListActivity : ExpandableListActivity
	{
		private CommonActivity _common;

		/// <summary>
		/// Valid only after SetupScreen has created _common.
		/// </summary>
		public string Key { get { return _common.Key; } }

		protected void SetupScreen(int ScreenWidth)
		{
			_common = new CommonActivity(this);
			_common.SetupScreen(ScreenWidth);
		}
	}
}
