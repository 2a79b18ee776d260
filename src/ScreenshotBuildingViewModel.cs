/// <summary>
/// Shows an intro until OnIntroView stores a flag value of 1 in inventory, then tells bindings so
/// showIntro becomes false.
/// </summary>
public class ScreenshotBuildingViewModel : ViewModelBase
{
	private const string SCREENSHOT_INTRO_FLAG = "ScreenshotIntroFlag";

	public ScreenshotBuildingViewModel()
	{
	}

	private void Start()
	{
		// Unity calls Start, so the view model initializes itself here with no parent and no
		// models.
		Initialize( null, null );
	}

	public override void Initialize( ViewModelBase parent, params object[] models )
	{
		base.Initialize( parent, models ); 
	}

	public bool showIntro
	{
		get
		{
			return ( InventoryHelper.GetFlag( SCREENSHOT_INTRO_FLAG ) < 1 );
		}
	}

	public void OnIntroView()
	{
		InventoryHelper.SetFlag( SCREENSHOT_INTRO_FLAG, 1 );
		NotifyPropertyChanged( "showIntro" );
	}
}
