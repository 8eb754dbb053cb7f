/*
 * Runs the splash screen: it decides whether the intro plays, fades a logo in and out, and then
 * loads either the first stage or the main menu. Awake reads the intro flag, hides the logo by
 * zeroing its alpha, and sizes it. Start applies the aspect scaling and the default game
 * selections, then starts the FadeInSplash coroutine. That coroutine drives the fade and calls
 * FadeScreen.LoadLevel, after subscribing a handler that removes itself on the next
 * EventEndShowing.
 */
using System.Collections;
using UnityEngine;

public class TitleScreen : MonoBehaviour {

	public DialogAnimInOutNormalized 	_Anim;

	//	Splash screen circle fade effect
	public AnimationCurve 				_AnimSplashFadeInOut;

    public AnimationCurve 				bkgFadeAnim;
	public float 						bkgFadeTime;
	public Renderer 					bkgRenderer;
	
	public Renderer 					copyrightRenderer;
	
	public Renderer 					logoRenderer;
	public GUITexture 					logoIdRenderer;
    public Animation 					titleAnim;
    public static bool 					launched;

	private float timer;
	
	//Settings
	[Header("FadeInOut")]
	[Space(10)]
	public float _TimeSplashFadeInOut = 0.5f;
	public float _TimeSplashVisible = 0.2f;
	
	//Scaling
	public float scaleIPhone5 = 1.0f;
	public float scaleIPhone = 1.0f;
	public float scaleIPad = 1.0f;
	public float scaleAndroid = 1.0f;
	
	bool 			m_bPlayIntro			= true;
	Color 			m_vColorSplash			= Color.black;
	
	void Awake()
	{
		// The intro plays only while SaveGame reports it not yet played; ShowStageSelector is
		// stored as 0 during the intro and 1 otherwise.
		m_bPlayIntro = !SaveGame.IsIntroPlayed;
		PlayerPrefsWrapper.SetInt("ShowStageSelector", m_bPlayIntro ? 0 : 1);
		
		FlurryWrapper.startSession(string.Empty, "YOUR_FLURRY_API_KEY", false);
		launched = false;
		timer = bkgFadeTime;
		bkgRenderer.material.color = Color.black;
		
		// The logo keeps its colour but starts fully transparent; FadeInSplash changes only the
		// alpha of this stored colour.
		m_vColorSplash = logoIdRenderer.color;
		m_vColorSplash.a = 0.0f;
		logoIdRenderer.color = m_vColorSplash;
		ResizeSplash();
		
		if(m_bPlayIntro)
		{
			copyrightRenderer.material.color = Color.black;
			TextMesh coText = copyrightRenderer.GetComponent<TextMesh>();
			coText.color = Color.black;
		}
	}

	void Start()
	{
		FadeScreen.singleton.SetVisble(false);
		
		//Scale bckg
		bkgRenderer.transform.localScale *= GUICamera.aspectMultiplier;
		Vector3 vPos = bkgRenderer.transform.localPosition;
		vPos.x *= GUICamera.aspectMultiplier;
		bkgRenderer.transform.localPosition = vPos;
		
		if(m_bPlayIntro)
		{
			// The intro forces ship 3 and stage 0. Otherwise a stage of -1 is replaced with stage
			// 1 and the default difficulty and type.
			GameSettings.SelectedShip = 3;
			GameSettings.SelectedStage = 0;
		}
		else if(GameSettings.SelectedStage == -1)
		{
			GameSettings.SelectedStage = 1;
			GameSettings.SelectedDifficulty = EGameDifficulty.Default;
			GameSettings.SelectedStageType = GameSettings.EStageType.NORMAL;
		}
		
		StartCoroutine(FadeInSplash());
	}
	
	IEnumerator FadeInSplash()
	{
		for(int i=0; i<10; ++i)
			yield return null;
		
		float	fade_timer = 0.0f;
		// The timer is clamped to the duration so the curve is read at exactly 1. The fade-out
		// then walks the same timer back to 0, playing the curve in reverse. For example, with a
		// duration of 0.5, a timer of 0.25 reads the curve at 0.5.
		while(fade_timer < _TimeSplashFadeInOut)
		{
			fade_timer += Time.unscaledDeltaTime;
			
			if(fade_timer > _TimeSplashFadeInOut)
				fade_timer = _TimeSplashFadeInOut;
			
			m_vColorSplash.a = _AnimSplashFadeInOut.Evaluate(fade_timer / _TimeSplashFadeInOut);
			logoIdRenderer.color = m_vColorSplash;
			
			yield return null;
		}
		
		yield return new WaitForSeconds(_TimeSplashVisible);
		
		while(fade_timer > 0.0f)
		{
			fade_timer -= Time.unscaledDeltaTime;
			
			if(fade_timer < 0.0f)
				fade_timer = 0.0f;
			
			m_vColorSplash.a = _AnimSplashFadeInOut.Evaluate(fade_timer / _TimeSplashFadeInOut);
			logoIdRenderer.color = m_vColorSplash;
			
			yield return null;
		}
		
		// The handler unsubscribes itself from the static event, so it runs only once.
		FadeScreen.EventEndShowing += EvEndFadingToStage;
		FadeScreen.singleton.LoadLevel(m_bPlayIntro ? "Stage_0" : "MainMenu", !m_bPlayIntro, false, false);
	}

	void EvEndFadingLogo()
	{
		FadeScreen.EventEndShowing += EvEndFadingToStage;	
		FadeScreen.singleton.LoadLevel(m_bPlayIntro ? "Stage_0" : "MainMenu", !m_bPlayIntro, false, false);
	}
	
	void FadeToMenu()
	{
		logoIdRenderer.color = logoRenderer.material.color * 0.5f;
		
		if(bkgFadeTime > float.Epsilon)
		{
			timer-=Time.deltaTime;
			
			if(timer<0 && !launched)
			{
				launched = true;
				bkgRenderer.material.color = Color.white;
				timer=0;
				Invoke("LoadMainMenu",0);
			}
			
			float t = 1 - Mathf.Clamp01(Mathf.Max(timer,0)/bkgFadeTime);
			Color c = Color.white;
			c.a = bkgFadeAnim.Evaluate(t);
			bkgRenderer.material.color = c;
		}
	}
	
	void FadeToIntro()
	{
		if(bkgFadeTime > float.Epsilon)
		{
			timer-=Time.deltaTime;
			
			if(timer<0 && !launched)
			{
				launched = true;
				timer=0;
				Invoke("LoadMainMenu",0);
			}
			
			float t = Mathf.Clamp01(Mathf.Max(timer,0)/bkgFadeTime);
			Color c = Color.white;
			c.a = bkgFadeAnim.Evaluate(t);
			logoRenderer.material.color = c;
			logoIdRenderer.color = c * 0.5f;
		}
	}
	
	void LoadMainMenu()
	{
		if(m_bPlayIntro)
		{
			GameSettings.SelectedShip = 3;
			GameSettings.SelectedStage = 0;
			LevelLoadingScreen.singleton.Visible = true;
		}
		else
		{
			GameSettings.SelectedStage = -1;
			FadeScreen.singleton.Visible = true;
		}
	}
	
	void ResizeSplash()
	{
		float	scale = 0.8f;
		float	fSplashLogoSize = 0.5f;
		float	fRatio = (float)Screen.height / (float)Screen.width;
		
		// The 0.8 default is overwritten, so the scale is scaleAndroid × 0.5.
		scale= scaleAndroid;
		
		scale *= fSplashLogoSize;
		
		Vector3 vTemp = logoIdRenderer.transform.localScale;
		vTemp.x = scale;
		
		// In landscape, y becomes x·ratio and the two are swapped. For example, with scaleAndroid
		// 1 at 1080/1920: (0.5, 0.28125) becomes (0.28125, 0.5). In portrait with ratio 2, y
		// becomes 0.5/2 = 0.25.
		if(fRatio < 1.0f)
		{
			vTemp.y = vTemp.x * fRatio;
			vTemp = new Vector3(vTemp.y, vTemp.x, 0.0f);
		}
		else
			vTemp.y = vTemp.x / fRatio;
		
		// Halves y, giving (0.28125, 0.25) in the landscape example; z always ends at 0 because
		// the Vector2 converts with z = 0.
		vTemp = Vector3.Scale(vTemp, new Vector2(1.0f, 0.5f));
		
		logoIdRenderer.transform.localScale = vTemp;
		
	}
	
	void EvEndFadingToStage()
	{
		// Removes itself from the static event, so it handles exactly one EventEndShowing.
		FadeScreen.EventEndShowing -= EvEndFadingToStage;
	}
}
