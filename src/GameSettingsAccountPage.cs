/*
 * Handles a login or account-creation page for Facebook or With Friends Network accounts. Whether
 * UserName is assigned selects login or create mode, the Network setter adjusts the title and the
 * Create button, and the connect button routes to Login or Create. Both paths hand credentials to
 * the social layer through the static WellezoMiSocialWFN.SurfaceDialog callback before calling
 * SocialManager.Connect, and a successful connect hides the page and raises Closed.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Dravalin;


public class GameSettingsAccountPage : MonoBehaviour
{
    public enum LoginCreateMode
    {
        None,
        Login,
        Create,
    };

    public enum NetworkType
    {
        None,
        Facebook,
        WithFriendsNetwork,
    }

    public SVLocLabel TitleLabel;
    public LabelledTextBox UserName;
    public LabelledTextBox Email;
    public LabelledTextBox Password;
    public LabelledTextBox PasswordAgain;
    public SVButtonCallDelegate ConnectButton;
    public SVButtonCallDelegate CancelButton;
    public SVButtonCallDelegate CreateButton;

    public LoginCreateMode Mode
    {
        get
        {
            // The mode is inferred from the inspector setup: a page with a UserName box is the
            // create form, one without is the login form.
            return (UserName == null) ? LoginCreateMode.Login : LoginCreateMode.Create;
        }
    }

    public event Action<GameSettingsAccountPage> Closed;
    public event Action CreateAccountRequested;

    private NetworkType _network;
    public NetworkType Network
    {
        get
        {
            return _network;
        }
        // Localizes the title with the network name and hides the Create button for Facebook. With
        // None, the title is left unchanged and Create stays visible.
        set
        {
            _network = value;
            switch (_network)
            {
                case NetworkType.Facebook:
                    TitleLabel.Localize("network", "Facebook");
                    break;
                case NetworkType.WithFriendsNetwork:
                    TitleLabel.Localize("network", "With Friends Network");
                    break;
            }

            if (CreateButton != null)
            {
                CreateButton.gameObject.SetActive(_network != NetworkType.Facebook);
            }
        }
    }

    private void Awake()
    {
        ConnectButton.Clicked += ConnectButton_Clicked;
        CancelButton.Clicked += CancelButton_Clicked;
        // CreateButton is optional; ConnectButton and CancelButton must be assigned.
        if (CreateButton != null)
        {
            CreateButton.Clicked += CreateButton_Clicked;
        }
    }

    private void OnDestroy()
    {
        ConnectButton.Clicked -= ConnectButton_Clicked;
        CancelButton.Clicked -= CancelButton_Clicked;
        if (CreateButton != null)
        {
            CreateButton.Clicked -= CreateButton_Clicked;
        }

        // Clears the static dialog callback so it no longer points at this destroyed page.
        WellezoMiSocialWFN.SurfaceDialog = null;
    }

    /// <summary>
    /// Hides the page before notifying Closed listeners.
    /// </summary>
    private void Close()
    {
        gameObject.SetActive(false);
        if (Closed != null)
        {
            Closed(this);
        }
    }

    void ConnectButton_Clicked(SVButtonCallDelegate dispatchingComponent)
    {
        switch (Mode)
        {
            case LoginCreateMode.Login:
                Login();
                break;
            case LoginCreateMode.Create:
                Create();
                break;
        }
    }

    void CancelButton_Clicked(SVButtonCallDelegate dispatchingComponent)
    {
        Close();
    }

    void CreateButton_Clicked(SVButtonCallDelegate dispatchingComponent)
    {
        if (CreateAccountRequested != null)
        {
            CreateAccountRequested();
        }
    }

    void Login()
    {
        // When offline, a toaster is shown for five seconds and no connect is attempted.
        if (! NetStatus.IsOnline())
        {
            ToasterHelper.ShowMDSToaster(5.0f);
        }
        else
        {
            // Email and password are read now, so the callback below uses the values from the
            // moment of the click.
            string email = Email.Text;
            string password = Password.Text;
            SocialManager social = SocialManager.Instance;

            switch (Network)
            {
                case NetworkType.Facebook:
                    social.Connect(ZDKSNID.Facebook, (success) =>
                    {
                        if (success)
                        {
                            Close();
                        }
                    });
                    break;
                case NetworkType.WithFriendsNetwork:
                    // The social layer invokes this callback with a callback id. If the page has
                    // been destroyed by then (Unity's null check), the login is cancelled;
                    // otherwise the captured credentials are submitted.
                    WellezoMiSocialWFN.SurfaceDialog = (callbackId) =>
                    {
                        if(this == null)
                        {
                            WellezoMiSocialWFN.CancelLogin(callbackId);
                        }
                        else
                        {
                            WellezoMiSocialWFN.Login(email, password, callbackId);
                        }
                    };
                    social.Connect(ZDKSNID.WellezoWithFriends, (success) =>
                        {
                            if (success)
                            {
                                Close();
                            }
                        });
                    break;
            }
        }
    }

    void Create()
    {
        // A password mismatch shows a localized error and stops before any connect.
        if (Password.Text != PasswordAgain.Text)
        {
            // Doesn't match
            SVGenericDialog.OpenLocalized("Error", "Account_PasswordMismatch", "OK", null);
            return;
        }

        WellezoMiSocialWFN.SurfaceDialog = (callbackId) =>
            {
                if(this == null)
                {
                    WellezoMiSocialWFN.CancelLogin(callbackId);
                }
                else
                {
                    // Unlike Login, the text boxes are read when the callback runs, not when
                    // Create is clicked.
                    WellezoMiSocialWFN.CreateAccountAndLogin(Email.Text, Password.Text, UserName.Text, callbackId);
                }
            };
        SocialManager.Instance.Connect(ZDKSNID.WellezoWithFriends, (success) =>
            {
                if (success)
                {
                    Close();
                }
            });
    }
}
