/*
 * Speech-bubble dialog that shows a queue of DialogCloudInfo pages one after another. SetInfo
 * fills the queue, then ShowDialog activates the object and runs ShowDialogCorrotine. That
 * coroutine plays the show-window clip with the first page and holds each page until mShowTime,
 * counted down in Update, reaches zero. It changes pages with the page clips and finally plays the
 * hide-window clip and calls Hide. Taps, Escape or CloseButtonPressed zero the timer only while
 * mCanBreak is set; Hide raises OnFinishEvent and destroys the object, and a screen resize does
 * the same.
 */
using MEC;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogCloud : MonoBehaviour
{
	public delegate void FinishDelegate(DialogCloud dialog);
	/// <summary>
	/// Shared by all dialogs: it rises by one when an isPlaying turns true and falls by one when it
	/// turns false, so it counts clips running through PlayClipRoutine.
	/// </summary>
	public static int uiAnimation = 0;

	public event FinishDelegate OnFinishEvent;

	[HideInInspector]
	public TextMeshProUGUI DescriptionLabel;
	[HideInInspector]
	public Image ContentImage;
	[HideInInspector]
	public GameObject ContentImageContainer;

	private bool mIsPlaying;
	[HideInInspector]
	public string HideWindowAnimationName;
	[HideInInspector]
	public string ShowWindowAnimationName;
	[HideInInspector]
	public string HidePageAnimationName;
	[HideInInspector]
	public string ShowPageAnimationName;
	public bool AutoClose = true;
	[HideInInspector]
	public bool CanCloseByClick = true;
	public float ShowPageInterval = 1;
	/// <summary>
	/// Seconds left on the current page. Update lowers it only when AutoClose is set, so with
	/// AutoClose off only a tap or the close button moves on.
	/// </summary>
	private float mShowTime;
	private string mCurrentClip = string.Empty;
	private Animation mAnimation;
	private Queue<DialogCloudInfo> mDialogInfoQueue = new Queue<DialogCloudInfo>();
	/// <summary>
	/// True only while a page is held, so input cannot cut short the opening clip or the closing
	/// clip.
	/// </summary>
	private bool mCanBreak;

	#region Properties
	public bool isPlaying
	{
		get
		{
			return mIsPlaying;
		}
		set
		{
			// The guard keeps uiAnimation balanced when the same value is set twice.
			if (mIsPlaying != value)
			{
				mIsPlaying = value;
				uiAnimation += mIsPlaying ? 1 : -1;
            }
		}
	}
	#endregion

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		mAnimation = GetComponent<Animation>();
		
		// The label and image are looked up only when a child named Page exists; otherwise they
		// keep whatever was set on them.
		Transform page = transform.FindDeepChild("Page");

		if (page)
		{
			DescriptionLabel = GetComponentInChildren<TextMeshProUGUI>(false);
			ContentImageContainer = transform.FindDeepChild("ImageContainer", false).gameObject;
			ContentImage = ContentImageContainer.GetComponentInChildren<Image>(false);
		}

		UIAssistant.onScreenResize += OrientationChanged;
		
		// The dialog starts inactive until ShowDialog; the resize subscription stays in place
		// while inactive and is removed in OnDestroy.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		UIAssistant.onScreenResize -= OrientationChanged;
		// A clip routine cut short by the destroy no longer counts in uiAnimation.
		isPlaying = false;
	}

	/// <summary>
	/// Sets the description.
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetDescription(string text)
	{
		if (text != null)
		{
			DescriptionLabel.text = text;
		}
	}

	public void SetInfo(List<DialogCloudInfo> infoArray)
	{
		// Replaces any queued pages; the queue takes a copy, so later changes to the list don't
		// reach the dialog.
		mDialogInfoQueue = new Queue<DialogCloudInfo>(infoArray);
	}

	public void ShowDialog()
	{
		ShowCloudWithoutQueue();
	}

	public void ShowCloudWithoutQueue()
    {
		mCanBreak = false;
		gameObject.SetActive(true);
		// The coroutine runs only while this predicate holds, which stops it once the dialog is
		// destroyed.
		Timing.RunCoroutine(ShowDialogCorrotine().CancelWith(() => this != null));
	}
	IEnumerator<float> ShowDialogCorrotine()
	{
		gameObject.SetActive(true);
		yield return Timing.WaitForOneFrame;
		gameObject.SetActive(true);
		// Waits out any clip still playing before the first page is filled in.
		while (mAnimation.isPlaying)
		{
			yield return 0f;
		}

		// With an empty queue the window still shows, with whatever text the label holds.
		if (mDialogInfoQueue.Count > 0)
		{
			var info = mDialogInfoQueue.Dequeue();
			ShowPage(info);
		}

		mAnimation.Play(ShowWindowAnimationName);
		while (mAnimation.isPlaying)
		{
			yield return 0f;
		}
		mCanBreak = true;
		mShowTime = ShowPageInterval;
		while (mShowTime > 0)
		{
			yield return 0f;
		}
		// Each further page plays the hide-page clip, fills in the next page, plays the show-page
		// clip and holds for ShowPageInterval. With three pages, an interval of 1 and no taps, the
		// bubble stays up about three seconds plus clip lengths.
		while (mDialogInfoQueue.Count > 0)
		{
			mAnimation.Play(HidePageAnimationName);
			while (mAnimation.isPlaying)
			{
				yield return 0f;
			}
			var info = mDialogInfoQueue.Dequeue();
			ShowPage(info);
			mAnimation.Play(ShowPageAnimationName);
			while (mAnimation.isPlaying)
			{
				yield return 0f;
			}
			mShowTime = ShowPageInterval;
			while (mShowTime > 0)
			{
				yield return 0f;
			}
		}
		// Input is blocked again so the closing clip runs to the end.
		mCanBreak = false;
		mAnimation.Play(HideWindowAnimationName);
		while (mAnimation.isPlaying)
		{
			yield return 0f;
		}
		Hide();
	}
	IEnumerator<float> ShowNextPageCorrotine()
	{
		var info = mDialogInfoQueue.Dequeue();
		ShowPage(info);

		yield return Timing.WaitUntilDone(PlayClipRoutine(ShowPageAnimationName));
		yield return Timing.WaitForSeconds(ShowPageInterval);
		yield return Timing.WaitUntilDone(PlayClipRoutine(HidePageAnimationName));
	}

	/// <summary>
	/// Shows the page.
	/// </summary>
	/// <param name="info">Info.</param>
	public void ShowPage(DialogCloudInfo info)
	{
		// With a sprite prefab, the container's old children are destroyed at frame end and a copy
		// of the prefab, keeping its own scale, is placed to fill the container. Without one, the
		// container is hidden and only the message shows.
		if (info.ImageSprite != null)
		{
			ContentImageContainer.SetActive(true);

			foreach (Transform child in ContentImageContainer.transform)
			{
				GameObject.Destroy(child.gameObject);
			}
			Vector3 scale = info.ImageSprite.transform.localScale;
			GameObject spriteInstance = Instantiate(info.ImageSprite, ContentImageContainer.transform);
			spriteInstance.transform.localPosition = Vector3.zero;
			spriteInstance.transform.localScale = scale;
			RectTransform rt = spriteInstance.GetComponent<RectTransform>();
			// Zero offsets make the rect match its anchors.
			rt.offsetMin = Vector2.zero;
			rt.offsetMax = Vector2.zero;
			RewardAnimator reward = spriteInstance.GetComponent<RewardAnimator>();
			if (reward)
			{
				reward.PlayIdleAnimation();
			}
			SpriteAlpha spriteAlpha = ContentImageContainer.GetComponent<SpriteAlpha>();
			if (spriteAlpha)
			{
				spriteAlpha.ForceUpdateAlpha();
			}
		}
		else
		{
			ContentImageContainer.SetActive(false);
		}
		DescriptionLabel.text = info.Message;
	}

	/// <summary>
	/// Shows or hides the window.
	/// </summary>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	/// <param name="immediate">If set to <c>true</c> immediate.</param>
	public void SetVisible(bool visible, bool immediate = false)
	{
		// Hiding without a hide clip deactivates at once, and showing without a show clip only
		// activates. Otherwise the chosen clip plays through PlayClipRoutine, or with immediate
		// its time jumps to the clip's end.
		mCurrentClip = string.Empty;
		if (visible == false)
		{
			if (HideWindowAnimationName != string.Empty)
			{
				mCurrentClip = HideWindowAnimationName;
			}
			else
			{
				gameObject.SetActive(false);
				return;
			}
		}
		if (visible == true)
		{
			gameObject.SetActive(true);

			if (ShowWindowAnimationName != string.Empty)
			{
				mCurrentClip = ShowWindowAnimationName;
			}
			else
			{
				return;
			}
		}

		if (mCurrentClip == string.Empty)
		{
			return;
		}
		if (immediate == true)
		{
			mAnimation[mCurrentClip].enabled = true;
			mAnimation[mCurrentClip].time = mAnimation[mCurrentClip].length;
			mAnimation.Sample();
			mAnimation[mCurrentClip].enabled = false;
			// As at the end of PlayClipRoutine, the end of the hide-window clip finishes the dialog.
			if (visible == false)
			{
				Hide();
			}
		}
		else
		{
			Play(mCurrentClip);
		}
	}

	private void Play(string clip)
	{
		StartCoroutine(PlayClipRoutine(clip));
	}

	public void PlayClip(string clip)
	{
		// The request is ignored while this dialog already runs a clip through PlayClipRoutine.
		if (isPlaying == false)
		{
			Play(clip);
		}
	}

	#region MEC

	/// <summary>
	/// Steps the clip by hand: each frame it adds the frame time, capped at Time.maximumDeltaTime,
	/// samples the pose, then disables the state so Animation doesn't advance it too. A 0.5 s clip
	/// at 60 fps takes about 30 frames.
	/// </summary>
	private IEnumerator<float> PlayClipRoutine(string clip)
	{
		isPlaying = true;

		mAnimation.Play(clip);

		mAnimation[clip].time = 0f;
		while (mAnimation[clip].time < mAnimation[clip].length)
		{
			mAnimation[clip].enabled = true;
			mAnimation[clip].time += Mathf.Min(Time.deltaTime, Time.maximumDeltaTime);
			mAnimation.Sample();
			mAnimation[clip].enabled = false;
			yield return 0f;
		}

		isPlaying = false;
		// The end of the hide-window clip finishes the dialog.
		if (clip == HideWindowAnimationName)
		{
			Hide();
		}
	}

	#endregion

	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide()
	{
		// Listeners are told before the object is destroyed.
		if (OnFinishEvent != null)
			OnFinishEvent(this);
		Destroy(gameObject);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// A mouse press, the end of the first touch or Escape counts as a tap. The timer keeps
		// running between pages and is reset before each hold.
		if (AutoClose)
		{
			mShowTime -= Time.deltaTime;
		}
		if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetKeyDown(KeyCode.Escape))
		{
			if (mCanBreak && CanCloseByClick)
			{
				mShowTime = 0;
			}
		}
	}
	public void CloseButtonPressed()
    {
		// Unlike a tap, this ignores CanCloseByClick.
		if (mCanBreak)
		{
			mShowTime = 0;
		}
	}
	IEnumerator BreakCoroutine()
	{
		mAnimation.Play(HideWindowAnimationName);
		while (mAnimation.isPlaying)
		{
			yield return 0;
		}
		Hide();
	}

	private void OrientationChanged()
	{
		// Any resize while the dialog is active closes it through Hide, which raises
		// OnFinishEvent.
		if (gameObject.activeSelf)
		{
			Hide();
			
		}
	}
}
