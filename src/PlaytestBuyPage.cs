/*
 * Collects an email address, checks it against an email pattern and rewards one successful entry.
 * A match hides the input, shows the thank-you label, increments the persisted flag stored under
 * ID, sprays 25 "key" doobers from the submit button, disables that button and closes the dialog
 * two seconds later. An empty input does nothing. Any other input is replaced by an error text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Dialog that contains all content on PlaytestBuyPage dialog.
/// </summary>
public class PlaytestBuyPage : SVDialog 
{
    public UILabel ThankYouLabel;

    public SVButtonCallDelegate SubmitButton;

    public UIInput InputBar;

    public static string ID = "PlaytestBuyPage";

    private bool settingError = false;
    Color initColor;

    public override void Awake ()
    {
         base.Awake ();
        
        // Remembered so the input's text colour can be put back after the error message is
        // written.
        initColor = InputBar.activeTextColor;
        SubmitButton.OnActivateMethod = (SVButtonCallDelegate d) => OnInput ();
    }

    void OnInput()
    {
        // Read before validation, but written back only on a match, so the flag counts successful
        // submissions.
        int t = InventoryHelper.GetFlag(ID);

        if(InputBar.value.Length > 0)
        {
            Regex regex = new Regex("\\A[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\z" , RegexOptions.IgnoreCase);
            if (regex.IsMatch(InputBar.value))
            {
                InputBar.gameObject.SetActive(false);
                ThankYouLabel.gameObject.SetActive(true);
                
                InventoryHelper.SetFlag(ID,++t);

                SVUIManager.Instance.SprayUIDoobersForResource("key", 25, 5, SubmitButton.transform.position, 0f);
                SVDebugLog.SplunkLog("Successful Submission: " + InputBar.value, ID);
                
                // The dialog stays open for two seconds so the thank-you label can be seen.
                StartCoroutine(DelayedClose());

                // Disabling the button keeps a second click during the close delay from granting
                // the reward and bumping the flag again.
                UIButton btn = SubmitButton.gameObject.GetComponent<UIButton>();
                btn.isEnabled = false;
                
            }
            else
            {
                settingError = true;
                InputBar.activeTextColor = Color.red;
                InputBar.isSelected = true;
                InputBar.value = "Invalid Email Address";
                InputBar.isSelected = false;
                settingError = false;
                InputBar.activeTextColor = initColor;

                SVDebugLog.SplunkLog("Failed Submission: " + InputBar.value, ID);
            }
        }

    }

    IEnumerator DelayedClose()
    {
        yield return new WaitForSeconds(2.0f);
        CloseDialog(); 
    }

    public void onChange()
    {
    }

}
