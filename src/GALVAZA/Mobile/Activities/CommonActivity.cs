using Android.App;
using Android.Views;

namespace GALVAZA.Mobile.Activities
{
	/// <summary>
	/// What every screen does alike, for the activity it is given.
	/// </summary>
	public class CommonActivity
	{
		private Activity _activity;

		public CommonActivity(Activity activity)
		{
			_activity = activity;
		}

		/// <summary>
		/// The "Key" extra of the Intent that started the screen: it names what the screen shows.
		/// </summary>
		public string Key { get { return _activity.Intent.GetStringExtra("Key"); } }

		public void SetupScreen(int ScreenWidth)
		{
			_activity.Window.SetLayout(ScreenWidth, ViewGroup.LayoutParams.MatchParent);
		}
	}
}
