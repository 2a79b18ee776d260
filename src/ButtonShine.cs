using UnityEngine;


/// <summary>
/// Added for feedback "Make it obvious that you can click on the button."
/// It does the shine on a button while the button is enabled.
/// Using the base class, Monobehavior instead of UIbutton
/// </summary>
[RequireComponent (typeof (UIButton))]
public class ButtonShine : MonoBehaviour
{
    public GameObject shineGameObject;
    private UIButton _button;

    void Start()
    {
        _button = this.gameObject.GetComponent<UIButton>();
    }

    /// <summary>
    /// Checked every frame so the shine follows enable changes made elsewhere.
    /// </summary>
    void Update()
    {
        if (shineGameObject != null && _button != null)
        {
            shineGameObject.SetActive(_button.isEnabled);
        }
    }
}
