using System;
using System.Collections;

using UnityEngine;

[RequireComponent(typeof(SVDialog))]
public class PostTweetDialog : MonoBehaviour {
    public float ImageWidth = 150f;
	public float ImageHeight = 150f;
	
	public UIInput TweetInputText;
	
	public SVButtonCallDelegate PostTweetButtonDelegate;
	
	public GameObject Spinner;
	
	public GameObject ImageContainer;
	
	public UIButton PostTweetButton;

    private Action<bool> _callback;
    private Action _cancelCallback;
    private byte[] _imageBytes;
    private bool _sentTweet;

    private string _imageUrl;
	private string _startMessage;
	private bool _isStarted;

	void Start()
    {
		_isStarted = true;
		SVDialog dialog = GetComponent<SVDialog>();
		if(dialog != null)
        {
			dialog.CloseDelegate = OnClose;
		}
		
		if(_startMessage != null)
        {
			Initialize();
		}
	}

    /// <summary>
    /// Posting stays disabled and the spinner hidden until an image has loaded.
    /// </summary>
    void Awake()
    {
        if (TweetInputText != null)
        {
            TweetInputText.value = String.Empty;
        }

        if (PostTweetButton != null)
        {
            PostTweetButton.isEnabled = false;
        }

        if (Spinner != null)
        {
            Spinner.SetActive(false);
        }
    }

    void OnDestroy()
    {
        _callback = null;
        _cancelCallback = null;
        _imageBytes = null;
        _imageUrl = null;
        _startMessage = null;
    }

    /// <summary>
    /// The start text is message, url and a trailing space, each separated by a space: "Hi" and
    /// "x.co" give "Hi x.co ".
    /// </summary>
    public void Setup(String message, String url, String imageUrl, Action<bool> callback, Action cancelCallback)
    {
        _callback = callback;
        _cancelCallback = cancelCallback;
        _imageUrl = imageUrl;
        _startMessage = message + " " + url + " ";

        if (_isStarted)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Installed as the dialog's CloseDelegate in Start, so it runs on every close, including after
    /// a post.
    /// </summary>
    public void OnClose()
    {
        if (!_sentTweet && _cancelCallback != null)
        {
            _cancelCallback();
        }
    }

	void OnPostTweetClick()
	{
        // Posting needs both image bytes and non-empty text. If either is missing, the callback
        // gets false. The dialog closes either way.
        string message = TweetInputText == null ? String.Empty : TweetInputText.value;

		if( _imageBytes == null || string.IsNullOrEmpty(message) )
        {
			if(_callback != null)
            {
				_callback(false);
			}
		}
        else
        {
            // Set before closing, so OnClose does not also call the cancel callback.
            _sentTweet = true;
            TwitterManager.Instance.SendCustomTweet(message, _callback, _imageBytes);
		}
		
		SVUIManager.Instance.CloseDialog(gameObject);
	}

    void Initialize()
    {
		// With no image URL nothing is downloaded, so the post button stays disabled.
		if(_imageUrl != null)
        {
			if(Spinner != null)
			{
                Spinner.SetActive(true);
			}
            StartCoroutine(WaitForRequest(new WWW(_imageUrl), OnTextureLoaded, OnTextureLoadError));
		}
		
		if(TweetInputText != null)
        {
			TweetInputText.value = _startMessage;
		}
	}

    void OnTextureLoaded(Texture2D texture)
    {
        //Double-check if this script is still alive in case the image takes a long time to load
        if (this == null)
        {
            return;
        }

        if (Spinner != null)
        {
            Spinner.SetActive(false);
        }
        // The image goes into ImageContainer when set, else onto the dialog itself. Its size comes
        // from localScale.
        GameObject containerGo = ImageContainer == null ? gameObject : ImageContainer;
        UITexture texWidget = NGUITools.AddWidget<UITexture>(containerGo);        
        texWidget.material = new Material(Shader.Find("Unlit/Transparent Colored"));
        texWidget.material.mainTexture = (Texture) texture;
        texWidget.transform.localScale = new Vector3(ImageWidth, ImageHeight, 1f);
        
        // These PNG bytes are what is attached to the tweet.
        _imageBytes = texture.EncodeToPNG();

        if (PostTweetButton != null)
        {
            PostTweetButton.isEnabled = true;
        }
        if (PostTweetButtonDelegate != null)
        {
            // The click handler is attached only once an image exists.
            PostTweetButtonDelegate.Clicked += x => OnPostTweetClick();
        }
    }

    void OnTextureLoadError(String error)
    {
        //Double-check if this script is still alive in case the image takes a long time to load
        if (this != null)
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
    }

    /// <summary>
    /// Yields until the download finishes, then passes the texture on if there is no error, else
    /// the error text.
    /// </summary>
    IEnumerator WaitForRequest(WWW www, Action<Texture2D> onLoadedTextureCallback, Action<String> onTextureLoadErrorCallback)
    {
        yield return www;

        if(www.error == null)
        {
            onLoadedTextureCallback(www.texture);
        }
        else
        {
            onTextureLoadErrorCallback(www.error);
        }
    }
}
