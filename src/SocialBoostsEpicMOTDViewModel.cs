/// <summary>
/// Message of the day view model: Start initializes it with no parent or models, and the close
/// click closes the owning MotdMainDialog's game object when one is set, otherwise this one.
/// </summary>
public class SocialBoostsEpicMOTDViewModel : ViewModelBase, IMotdData
{
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    public void Start()
    {
        Initialize(null, null);
    }

    public void OnCloseClick()
    {
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject, false);
        }
    }
}
