using Android.App;
using Android.OS;
using Android.Views;

namespace GALVAZA.Mobile.Activities
{
	/// <summary>
	/// The launcher: sets up its screen, then loads the repository on first start.
	/// </summary>
	[Activity(MainLauncher = true)]
	public class MainActivity : BaseExpandableListActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetupScreen(ViewGroup.LayoutParams.MatchParent);
			GALVAZAMobileApplication.App.GALVAZARepository.Initialize(this);
		}
	}
}
