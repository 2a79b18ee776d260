/*
 * Shows a community link's localized title and icon. A click records the link in stats and opens
 * it, or shows the no-connection toaster when offline.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class CommunityCard : MonoBehaviour
{
    public UILabel _label;
    public UISprite _sprite;

    private ProtoCommunityLink _protoData;

    public void Setup(ProtoCommunityLink protoData)
    {
        _protoData = protoData;
        // A null link is still stored, so later clicks do nothing while the label and sprite keep
        // their old content.
        if (_protoData == null)
        {
            return;
        }

        if (null != _label)
        {
            _label.text = ZLoc.T2("Dialogs", _protoData.title_locKey);
        }

        if (null != _sprite)
        {
            UIHelper.SetIcon(_protoData.image_name, _sprite, true);
        }
    }

    public void OnClick()
    {
        if (_protoData == null)
        {
            return;
        }

        if (!NetStatus.IsOnline())
        {
            // displays the no connection toaster
            ToasterHelper.ShowMDSToaster(5.0f);
        }
        else
        {
            // The stat is recorded before the browser opens the URL.
            StatManager.Instance.OnCommunityLinkUsed(_protoData.link_URL);
            Application.OpenURL(_protoData.link_URL);
        }
    }
}
