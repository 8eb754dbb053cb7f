/*
 * Counts a TextMesh value from a start to an end value in one of four formats. An optional looping
 * sound changes pitch along a curve, and an optional progress ring moves by texture offset. Init
 * stores the values and picks the duration, then StartAnim enables the component so Update
 * advances the count on unscaled time. EvAnimationCompleted disables it, swaps to the max root
 * when the end value counts as full, and raises EventEndCounting.
 */
using UnityEngine;

public class ScoreCounter : MonoBehaviour {

	public TextMesh _TextMesh;
	public string _Format;
	public AnimationCurve _TimeLerp;
	public float _Delay = 0f;
	public AnimationCurve _Animation;
	public AnimationCurve _PitchAnimation;

	public Vector2 _MinMaxTime = new Vector2(0.5f, 2f);
	public Vector2 _MinMaxPitch = new Vector2(1f, 1.5f);
	public AudioSource _Sfx;
	
	public enum EFormatType : int {
		NUMBER,
		PERCENT,
		ONE_OF_MANY,
		INVERT_PERCENT,
	}
	public event System.Action EventEndCounting;
	public EFormatType _FormatType = EFormatType.NUMBER;
	public GameObject _RootNotMax;
	public GameObject _RootMax;
	public Renderer _ProgressRing;
	//--------------------------//
	private int m_nStartVal = 0;
	private int m_nEndVal = 0;
	private int m_nMaxVal = 0;
	private int m_nDelta = 0;
	private float m_fTimer = 0f;
	private float m_fTime = 0.5f;
	private float m_fDelay = 0f;
	//--------------------------//
	void Awake() {
		// Starts disabled so Update does nothing until StartAnim enables it.
		enabled = false;
		if(_RootMax) {
			_RootMax.SetActive(false);
		}
	}
	
	void Update() {
		if(m_fDelay <= 0f) { // no delay
			m_fTimer += Time.unscaledDeltaTime;
			if(m_fTimer >= m_fTime) { // animation is completed
				// Completion clamps the timer and runs before the final SetVal, so
				// EventEndCounting subscribers fire before the last value is drawn.
				EvAnimationCompleted();
			}
			float fProgress = _Animation.Evaluate(m_fTimer / m_fTime);
			SetVal(m_nStartVal + Mathf.RoundToInt(m_nDelta * fProgress), fProgress);
			if(_Sfx) {
				// Pitch time is divided by the maximum duration, not this count's, so a short
				// count reaches only part of the pitch curve.
				UpdatePitch(m_fTimer / _MinMaxTime.y);
			}
		}
		else { // has delay
			m_fDelay -= Time.unscaledDeltaTime;
		}
	}
	
	public void Init(int nStartVal, int nEndVal) {
		m_nStartVal = nStartVal;
		m_nEndVal = nEndVal;
		// Duration grows with the end value relative to _MaxVal; for example, end 500 with _MaxVal
		// 1000 and a linear _TimeLerp gives 0.5 + 1.5 × 0.5 = 1.25 s.
		m_fTime = Mathf.Lerp(_MinMaxTime.x, _MinMaxTime.y, _TimeLerp.Evaluate(Mathf.Clamp01(nEndVal / (float)_MaxVal)));
		m_nDelta = m_nEndVal - m_nStartVal;
		SetVal(m_nStartVal, 0f);
	}
	
	/// <summary>
	/// Only this overload sets m_nMaxVal, which ONE_OF_MANY shows as the denominator and uses for
	/// its ring.
	/// </summary>
	public void Init(int nStartVal, int nEndVal, int nMaxVal) {
		m_nStartVal = nStartVal;
		m_nEndVal = nEndVal;
		m_nMaxVal = nMaxVal;
		m_fTime = Mathf.Lerp(_MinMaxTime.x, _MinMaxTime.y, _TimeLerp.Evaluate(Mathf.Clamp01(nEndVal / (float)_MaxVal)));
		m_nDelta = m_nEndVal - m_nStartVal;
		SetVal(m_nStartVal, 0f);
	}
	
	public int _MaxVal = 1000;
	
	public void StartAnim() {
		// Equal values skip the animation and complete at once, which still raises
		// EventEndCounting.
		if(m_nStartVal != m_nEndVal) {
			m_fTimer = 0f;
			m_fDelay = _Delay;
			enabled = true;
			if(_Sfx) {
				UpdatePitch(0f);
				_Sfx.loop = true;
				_Sfx.Play();
			}
		}
		else {
			EvAnimationCompleted();
		}
	}
	
	void UpdatePitch(float t) {
		if(_Sfx) {
			float fLerp = Mathf.Clamp01(_PitchAnimation.Evaluate(t));
			_Sfx.pitch = Mathf.Lerp(_MinMaxPitch.x, _MinMaxPitch.y, fLerp);
		}
	}

	void SetVal(int nCurrentVal, float fProgress) {
		switch(_FormatType) {
			case EFormatType.NUMBER : SetNumber(nCurrentVal); break;
			case EFormatType.PERCENT : SetPercent(nCurrentVal); break;
			case EFormatType.ONE_OF_MANY : SetOneOfMany(nCurrentVal, fProgress); break;
			case EFormatType.INVERT_PERCENT : SetInvertPercent(nCurrentVal); break;
		}
	}

	void SetNumber(int nCurrentVal) {
		if(_Format.Length == 0) {
			_TextMesh.text = nCurrentVal.ToString();
		}
		else {
			if(_Format == "D9") {
				string strValFormated = nCurrentVal.ToString(_Format);
				// D9 pads to nine digits, then two spaces split them into threes: 1234 becomes
				// 000001234, then 000 001234, then 000 001 234.
				strValFormated = strValFormated.Insert(3, " ");
				strValFormated = strValFormated.Insert(7, " ");
				_TextMesh.text = strValFormated;
			}
			else {
				_TextMesh.text = nCurrentVal.ToString(_Format);
			}
		}
		if(_ProgressRing) {
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(nCurrentVal / (float)m_nEndVal), 0f));
		}
	}

	void SetPercent(int nCurrentVal) {
		if(_Format.Length == 0) {
			_TextMesh.text = nCurrentVal.ToString() + "%";
		}
		else {
			_TextMesh.text = nCurrentVal.ToString(_Format) + "%";
		}
		if(_ProgressRing) {
			_ProgressRing.enabled = nCurrentVal > 0;
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(nCurrentVal / 100f), 0f));
		}
	}

	void SetInvertPercent(int nCurrentVal) {
		if(_TextMesh) {
			if(_Format.Length == 0) {
				// The text shows the remainder while the ring still follows the counted value, so
				// 30 displays 70%.
				_TextMesh.text = (100 - nCurrentVal).ToString() + "%";
			}
			else {
				_TextMesh.text = (100 - nCurrentVal).ToString(_Format) + "%";
			}
		}
		if(_ProgressRing) {
			_ProgressRing.enabled = nCurrentVal > 0;
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(nCurrentVal / 100f), 0f));
		}
	}

	void SetOneOfMany(int nCurrentVal, float fProgress) {
		if(_Format.Length == 0) {
			_TextMesh.text = nCurrentVal.ToString() + "/" + m_nMaxVal.ToString();
		}
		else {
			_TextMesh.text = nCurrentVal.ToString(_Format) + "/" + m_nMaxVal.ToString();
		}
		if(_ProgressRing) {
			// The ring follows curve progress toward end/max rather than the rounded value, with a
			// 0.01 margin: end 3 and max 5 at progress 1 give -0.51 + 0.61 = 0.1.
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2((-0.5f - 0.01f) + Mathf.Clamp01((m_nEndVal / (float)m_nMaxVal + 0.01f) * fProgress), 0f));
		}
	}

	public void FastForward(float fSpeed) {
		// Shortens the running duration without resetting the timer, so a timer already past the
		// new duration completes on the next Update; clearing _Delay affects only later StartAnim
		// calls.
		m_fTime /= fSpeed;
		_Delay = 0f;
	}
	
	void EvAnimationCompleted() {
		m_fTimer = m_fTime;
		enabled = false;
		if(_Sfx) {
			_Sfx.loop = false;
		}
		// NUMBER always counts as reaching the maximum; the other formats need an end of 100 or an
		// end equal to the max value.
		if(_RootNotMax && _RootMax) {
			switch(_FormatType) {
				case EFormatType.NUMBER : 
					_RootNotMax.SetActive(false);
					_RootMax.SetActive(true);
					break;
				case EFormatType.PERCENT : 
					if(m_nEndVal == 100) {
						_RootNotMax.SetActive(false);
						_RootMax.SetActive(true);
					}
					break;
				case EFormatType.ONE_OF_MANY :
					if(m_nEndVal == m_nMaxVal) {
						_RootNotMax.SetActive(false);
						_RootMax.SetActive(true);
					}
					break;
				case EFormatType.INVERT_PERCENT :
					if(m_nEndVal == 100) {
						_RootNotMax.SetActive(false);
						_RootMax.SetActive(true);
					}
					break;
			}
		}
		if(EventEndCounting != null) {
			EventEndCounting();
		}
	}
}
