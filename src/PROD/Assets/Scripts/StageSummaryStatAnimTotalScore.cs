/*
 * Counts a total score text up to a target over a curve-driven time and checks the total against
 * the stored high score for the stage. Setting TotalScore restarts the count from the value on
 * display. A multiplier animation can instead replace the total at once with a base times the
 * current multiplier. The component starts disabled and runs Update only while counting, raising
 * EventEndCounting when done. CheckNewHiScore, called directly or from FastForwardAnim, saves and
 * announces a new high score.
 */
using UnityEngine;

public class StageSummaryStatAnimTotalScore : MonoBehaviour
{
	public AnimationCurve _AnimCounter;	
	public float _CountingTime=0.5f;
	public TextMesh	_TextTotalScore;
	public TextMesh _TextNewHiScore;
	public GameObject _FxNewHiScore;
	public Color _ColorNewHiScore=Color.white;
	public StageSummaryStatAnimMultiplier _AnimMultipier;
	public event System.Action EventEndCounting;
	public event System.Action<int> EventNewHiScore;
	
	private int m_nTotalScore;
	private int m_nCurrentScore;
	private int m_nStageHiScore;
	private int m_nBaseScoreToMultiplie;
	private float m_fTimer;
	
	//-------------------------------------------------------------------------
	public int TotalScore
	{
		get{return m_nTotalScore;}
		set
		{
			// Setting the same value again does nothing, so no count or sound restarts.
			if(m_nTotalScore!=value)
			{
				m_nTotalScore=value;
				m_fTimer=0;	
				this.enabled=true;				
				_TextTotalScore.audio.Play();
			}
		}
	}
	
	//-------------------------------------------------------------------------
	void Awake()
	{
		this.enabled=false;
		// The stored high score is read once here, keyed by the short stage name plus _HiS.
		m_nStageHiScore=PlayerPrefsWrapper.GetIntSecure(GameSettings.ShortSelectedStageName+"_HiS",0);	
		
		_AnimMultipier.EventAnimStarted+=EvAnimMultiplierStarted;
		_AnimMultipier.EventMultiplierChanged+=EvAnimMultiplierChanged;
	}
	
	//-------------------------------------------------------------------------
	// Update is called once per frame
	void Update ()
	{
		m_fTimer+=Time.deltaTime;
		if(m_fTimer<_CountingTime)
		{
			// Each frame lerps from the value shown on the last frame, so the count closes in on
			// the target at a pace set by the curve rather than along a straight line from the
			// start.
			m_nCurrentScore=Mathf.RoundToInt(Mathf.Lerp(m_nCurrentScore, m_nTotalScore, _AnimCounter.Evaluate(m_fTimer/_CountingTime)));
			_TextTotalScore.text=Util.FormatScore(m_nCurrentScore);
		}
		else
		{
			m_fTimer=_CountingTime;
			this.enabled=false;
			_TextTotalScore.audio.Stop();
				
			// The final step evaluates the curve at exactly 1.
			m_nCurrentScore=Mathf.RoundToInt(Mathf.Lerp(m_nCurrentScore, m_nTotalScore, _AnimCounter.Evaluate(m_fTimer/_CountingTime)));
			_TextTotalScore.text=Util.FormatScore(m_nCurrentScore);
				
			if(EventEndCounting!=null)
			{
				EventEndCounting();
			}
		}
	}
	
	//-------------------------------------------------------------------------
	public void CheckNewHiScore()
	{
		TSingleton<FriendsManager>.singleton.CacheSortedAllAppFriends ();
		
		// Only a strictly greater total counts as new; a tie changes nothing.
		if(m_nTotalScore>m_nStageHiScore)
		{
			_FxNewHiScore.SetActive(true);

			if(_FxNewHiScore.audio!=null)
			{
				_FxNewHiScore.audio.Play();
			}
			
			_TextNewHiScore.color=_ColorNewHiScore;
			_TextTotalScore.color=_ColorNewHiScore;
			PlayerPrefsWrapper.SetIntSecure(GameSettings.ShortSelectedStageName+"_HiS",m_nTotalScore);
			_TextNewHiScore.text=TSingleton<LocalizationManager>.singleton.GetText("ID_GM_001");
			if(EventNewHiScore!=null)
			{
				EventNewHiScore(GlobalGameData.GlobalHiScore);
			}
		}
		// The global high score is reported whether or not a new stage record was set.
		TSingleton<IDGameCenterWrapper>.singleton.ReportScore (GlobalGameData.GlobalHiScore, "GlobalHS",true);
	}	
	
	//-------------------------------------------------------------------------
	public void FastForwardAnim()
	{
		m_fTimer=_CountingTime;
		this.enabled=false;
		_TextTotalScore.audio.Stop();
			
		m_nCurrentScore=Mathf.RoundToInt(Mathf.Lerp(m_nCurrentScore, m_nTotalScore, _AnimCounter.Evaluate(m_fTimer/_CountingTime)));
		_TextTotalScore.text=Util.FormatScore(m_nCurrentScore);	
		CheckNewHiScore();
	}
	
	
	//-------------------------------------------------------------------------
	public void Init(StageSummaryStatAnim[] tItemsBefore)
	{
		_TextTotalScore.text=Util.FormatScore(m_nCurrentScore);
	}
		
	//-------------------------------------------------------------------------
	private void EvAnimMultiplierStarted()
	{
		// Records the total before multiplying so each change multiplies the same base: base 1200
		// at multiplier 3 gives 3600, not a compounded value.
		m_nBaseScoreToMultiplie=m_nTotalScore;
	}
	
	//-------------------------------------------------------------------------
	private void EvAnimMultiplierChanged(int nCurrentMultipier)
	{
		_TextTotalScore.audio.Stop();
		m_nTotalScore=m_nBaseScoreToMultiplie*nCurrentMultipier;
		// Showing the product at once and disabling Update skips the counting for multiplier
		// steps.
		m_nCurrentScore=m_nTotalScore;
		m_fTimer=0;
		this.enabled=false;
		
		_TextTotalScore.text=Util.FormatScore(m_nCurrentScore);
	}
}
