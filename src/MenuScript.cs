/*
 * Draws the main menu with immediate-mode GUI, first showing a loading label for 2.6 seconds and
 * then one of three views: the main buttons, a horizontally scrolling ball picker, or a rating
 * prompt. Start computes every layout value once from the screen size and bumps two launch
 * counters kept in PlayerPrefs, which decide whether the rating prompt opens and whether an ad
 * object is spawned after a delay. OnGUI reads the showBalls and showRate flags each frame to
 * choose the view. Its button handlers flip those flags or write PlayerPrefs keys (game mode,
 * selected ball, never-rate) before loading GameScene.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class MenuScript : MonoBehaviour
{
	public Texture menuBackTexture;
	public Texture logoTexture;
	public Texture[] buttonTextures;
	private float screenWidth;
	private float screenHeight;
	private float logoHeight;
	private float logoY;
	private float buttonWidth;
	private float buttonHeight;
	private float buttonX;
	private float buttonY;
	public GUIStyle[] buttonStyles;
	private bool showBalls;
	private Vector2 scrollPosition;
	private float scrollHeight;
	private float scrollY;
	private float ballPictureWidth;
	private float scrollAreaWidth;
	public Texture[] ballPictures;
	public GUIStyle ballPictureStyle;
	private float itemY;
	public Texture tickTexture;
	private float tickWidth;
	public GUIStyle menuBackStyle;
	private float backY;
	public Texture facebookTexture;
	public Texture twitterTexture;
	private float shareWidth;
	private float shareY;
	private float faceX;
	private float twitX;
	public string appStoreLink = "https://play.google.com/store/apps/details?id=com.quavotro.basketball.shoot.mania";
	public Transform showLdb;
	private Transform ldbTemp;
	public Transform showAds;
	public AudioClip clickSound;
	private int rateCounter;
	private bool showRate;
	public GUIStyle[] rateStyles;
	private float rateY;
	private float thanksY;
	private float laterY;
	private int adCounter;
	private bool loading;
	public GUIStyle loadingStyle;
	public Transform hideAds;

	public virtual void Start()
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		loading = true;
		logoHeight = screenWidth * 0.5f;
		logoY = screenHeight * 0.12f;
		// Screens wider than 0.67 (width over height) give buttons half the width. Taller ones,
		// such as 1080x1920 at 0.5625, give 60%, here 648 wide and 162 high.
		if (!(screenWidth / screenHeight <= 0.67f))
		{
			buttonWidth = screenWidth * 0.5f;
		}
		else
		{
			buttonWidth = screenWidth * 0.6f;
		}
		buttonHeight = buttonWidth * 0.25f;
		buttonX = (screenWidth * 0.5f) - (buttonWidth * 0.5f);
		buttonY = (screenHeight * 0.5f) - (buttonHeight * 0.5f);
		loadingStyle.fontSize = (int)(screenHeight * 0.1f);
		showBalls = false;
		showRate = false;
		this.audio.clip = clickSound;
		scrollHeight = screenWidth * 0.5f;
		scrollY = (screenHeight * 0.5f) - (scrollHeight * 0.5f);
		ballPictureWidth = scrollHeight * 0.8f;
		// Content width fits six pictures plus seven gaps of a tenth of a picture each; a 400-wide
		// picture gives 2400 + 280 = 2680.
		scrollAreaWidth = (6 * ballPictureWidth) + (7 * ballPictureWidth * 0.1f);
		itemY = scrollY + (scrollHeight * 0.5f) - (ballPictureWidth * 0.5f);
		tickWidth = ballPictureWidth * 0.25f;
		// Centres the back button in the space below the scroll view. At 1080x1920 the view spans
		// 690 to 1230, so the button is at 1230 + 345 - 81 = 1494.
		backY = scrollY + scrollHeight + (((screenHeight - (scrollY + scrollHeight)) * 0.5f) - (buttonHeight * 0.5f));
		shareWidth = buttonWidth * 0.2f;
		shareY = screenHeight - shareWidth;
		faceX = (screenWidth * 0.5f) - shareWidth;
		twitX = screenWidth * 0.5f;
		rateY = (screenHeight * 0.5f) - buttonHeight;
		thanksY = screenHeight * 0.5f;
		laterY = thanksY + buttonHeight;
		// The counter grows and is saved on every menu load, so the prompt opens on loads 4, 8, 12
		// and so on, unless never_rate was set by the rate or no-thanks buttons.
		rateCounter = PlayerPrefs.GetInt("rate_counter", 0);
		rateCounter++;
		PlayerPrefs.SetInt("rate_counter", rateCounter);
		if ((rateCounter % 4) == 0 && PlayerPrefs.GetInt("never_rate", 0) == 0)
		{
			showRate = true;
		}
		adCounter = PlayerPrefs.GetInt("menu_ad_counter", 0);
		adCounter++;
		PlayerPrefs.SetInt("menu_ad_counter", adCounter);
		// Every third menu load starts the delayed ad spawn.
		if ((adCounter % 3) == 0)
		{
			StartCoroutine(ShowAd());
		}
		// loading stays true until this coroutine clears it, and until then OnGUI draws only the
		// background and label.
		StartCoroutine(ShowLoading());
	}

	public virtual void Update()
	{
		// GetKey is true on each frame the key is held, so Escape quits straight from the menu.
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	public virtual void OnGUI()
	{
		if (loading)
		{
			GUI.DrawTexture(new Rect(0f, 0f, screenWidth, screenHeight), menuBackTexture);
			GUI.Label(new Rect(buttonX, buttonY, buttonWidth, buttonHeight), "Loading...", loadingStyle);
			return;
		}
		GUI.DrawTexture(new Rect(0f, 0f, screenWidth, screenHeight), menuBackTexture);
		// showBalls can only be set from this main view, so the ball and rate views never both
		// show.
		if (!showBalls && !showRate)
		{
			GUI.DrawTexture(new Rect(0f, logoY, screenWidth, logoHeight), logoTexture);
			// Buttons stack 1.2 heights apart, and the index picks the action. buttonStyles needs
			// at least as many entries as buttonTextures.
			for (int i = 0; i < buttonTextures.Length; i++)
			{
				if (GUI.Button(new Rect(buttonX, buttonY + (i * buttonHeight * 1.2f), buttonWidth, buttonHeight), string.Empty, buttonStyles[i]))
				{
					switch (i)
					{
					case 0:
						this.audio.Play();
						PlayerPrefs.SetInt("game_mode", 0);
						// The hide-ads object is spawned before the scene change, after game_mode
						// is saved for the chosen mode.
						Instantiate(hideAds, hideAds.position, hideAds.rotation);
						Application.LoadLevel("GameScene");
						break;
					case 1:
						this.audio.Play();
						PlayerPrefs.SetInt("game_mode", 1);
						Instantiate(hideAds, hideAds.position, hideAds.rotation);
						Application.LoadLevel("GameScene");
						break;
					case 2:
						this.audio.Play();
						showBalls = true;
						break;
					case 3:
						this.audio.Play();
						// Each press replaces the leaderboard object, destroying any earlier one
						// first so at most one exists.
						if (ldbTemp == null)
						{
							ldbTemp = (Transform)Instantiate(showLdb, showLdb.position, Quaternion.identity);
						}
						else
						{
							Destroy(ldbTemp.gameObject);
							ldbTemp = (Transform)Instantiate(showLdb, showLdb.position, Quaternion.identity);
						}
						break;
					}
				}
			}
			if (GUI.Button(new Rect(faceX, shareY, shareWidth, shareWidth), facebookTexture, ballPictureStyle))
			{
				string fblink = "https://www.facebook.com/sharer/sharer.php?u=" + "https://play.google.com/store/apps/details?id=com.quavotro.basketball.shoot.mania";
				Application.OpenURL(fblink);
			}
			if (GUI.Button(new Rect(twitX, shareY, shareWidth, shareWidth), twitterTexture, ballPictureStyle))
			{
				string twlink = "http://twitter.com/home?status=" + "https://play.google.com/store/apps/details?id=com.quavotro.basketball.shoot.mania";
				Application.OpenURL(twlink);
			}
		}
		else if (showBalls)
		{
			// Scrollbar height is written into the shared skin on every frame the picker is drawn.
			GUI.skin.horizontalScrollbar.fixedHeight = screenWidth * 0.05f;
			GUI.skin.horizontalScrollbarThumb.fixedHeight = screenWidth * 0.05f;
			// The content rect starts at scrollY because item positions use itemY, which is in
			// screen space.
			scrollPosition = GUI.BeginScrollView(new Rect(0f, scrollY, screenWidth, scrollHeight), scrollPosition, new Rect(0f, scrollY, scrollAreaWidth, scrollHeight * 0.85f));
			for (int i = 0; i < ballPictures.Length; i++)
			{
				// Item x is 0.1w + i*1.1w; with w = 400, item 2 sits at 40 + 880 = 920.
				if (GUI.Button(new Rect((ballPictureWidth * 0.1f) + (i * ballPictureWidth * 1.1f), itemY, ballPictureWidth, ballPictureWidth), ballPictures[i], ballPictureStyle))
				{
					PlayerPrefs.SetInt("selected_ball", i);
				}
				// With no saved choice the default 0 ticks the first ball.
				if (PlayerPrefs.GetInt("selected_ball", 0) == i)
				{
					GUI.DrawTexture(new Rect((ballPictureWidth * 0.1f) + (i * ballPictureWidth * 1.1f), itemY, tickWidth, tickWidth), tickTexture);
				}
			}
			GUI.EndScrollView();
			if (GUI.Button(new Rect(buttonX, backY, buttonWidth, buttonHeight), string.Empty, menuBackStyle))
			{
				showBalls = false;
			}
		}
		else if (showRate)
		{
			// Rate opens the store page and stops future prompts, no-thanks only stops them, and
			// later just hides the prompt until a later fourth load.
			if (GUI.Button(new Rect(buttonX, rateY, buttonWidth, buttonHeight), string.Empty, rateStyles[0]))
			{
				Application.OpenURL("market://details?id=com.quavotro.basketball.shoot.mania");
				showRate = false;
				PlayerPrefs.SetInt("never_rate", 1);
			}
			if (GUI.Button(new Rect(buttonX, thanksY, buttonWidth, buttonHeight), string.Empty, rateStyles[1]))
			{
				PlayerPrefs.SetInt("never_rate", 1);
				showRate = false;
			}
			if (GUI.Button(new Rect(buttonX, laterY, buttonWidth, buttonHeight), string.Empty, rateStyles[2]))
			{
				showRate = false;
			}
		}
	}

	public virtual IEnumerator ShowAd()
	{
		// The ad object appears three seconds after the menu starts.
		yield return new WaitForSeconds(3f);
		Instantiate(showAds, showAds.position, showAds.rotation);
	}

	public virtual IEnumerator ShowLoading()
	{
		yield return new WaitForSeconds(2.6f);
		loading = false;
	}
}
