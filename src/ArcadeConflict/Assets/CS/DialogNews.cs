/*
 * Each time the dialog becomes visible, fills it with one panel: a two-bar comparison of a
 * statistic, a stage or extra-plane news item, or a hint. onBecomeVisible reads what
 * HerokuStatistics has prepared and picks the panel. For statistics it starts two tweens on
 * left_bar_scale and right_bar_scale, whose setters resize the bars and move the avatars.
 * EventEndAnimatingStats is raised when the bar animation ends, or at once when no statistics
 * panel is shown. PrepareHint goes through the tutorial hints in order, using a stored counter,
 * before switching to random picks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogNews : TDialog
{
    public static bool IsFromMainMenu = false;

    public GameObject _StatsRoot = null;
	public GameObject _CircleL = null;
	public GameObject _CircleR = null;
	public GameObject _BarL = null;
	public GameObject _BarR = null;
	public GameObject _AvatarPivotL = null;
	public GameObject _AvatarPivotR = null;
	public TextMesh _AliasL = null;
	public TextMesh _AliasR = null;
	public GameObject _AvatarL = null;
	public GameObject _AvatarR = null;
	public TextMesh _ValueL = null;
	public TextMesh _ValueR = null;
	public GameObject _IconL = null;
	public GameObject _IconR = null;
	public TextMesh _Title = null;

	public Texture2D[] _Icons;

    public GameObject _NewsRoot = null;
	public GameObject _NewsAvatar = null;
    public GameObject _NewsBossAvatar = null;
	public TextMesh _NewsAlias = null;
	private string _NewsText_Stage_orginal_text;
    public TextMesh _NewsText_Stage = null;
	private string _NewsText_Diff_orginal_text;
    public TextMesh _NewsText_ShipLost = null;

	public GameObject _ExtraPlaneRoot = null;
	public GameObject _ExtraPlaneAvatar = null;
	public TextMesh _ExtraPlaneAlias = null;

    public GameObject _HintsRoot = null;
    public TextMesh _HintTexts = null;
    public string[] _TutorialoweHintsy;
    public string[] _PozostaleHintsy;
    /// <summary>
    /// Static, so every instance of this dialog shares the chosen hint.
    /// </summary>
    private static bool show_hint = false;
    private static string hint_text = string.Empty;

    public static event System.Action EventEndAnimatingStats;

    /// <summary>
    /// Sum of both values, never below 1; each bar's value is divided by it.
    /// </summary>
    private float bar_sum = 0;
    private bool animate_bars = false;
    private bool m_bStatsVisible;
    private bool m_bHintsVisible;

    private float _left_bar_scale;
    /// <summary>
    /// This setter is the target of a Go tween, so every tween step rescales the left bar and moves
    /// its avatar.
    /// </summary>
    public float left_bar_scale
    {
        get { return _left_bar_scale; }
        set
        {
            _left_bar_scale = value;
            SetBarScaleLeft(_left_bar_scale);
        }
    }

    private float _right_bar_scale;
    public float right_bar_scale
    {
        get { return _right_bar_scale; }
        set
        {
            _right_bar_scale = value;
            SetBarScaleRight(_right_bar_scale);
        }
    }

    public enum eDebugNewsType
    {
        None    = 0,
        Hint    = 1,
        Stats   = 2,
        News    = 3,
        Rescue  = 4
    }
    public eDebugNewsType _DebugNewsType = eDebugNewsType.None;

    public override void Awake()
	{
		_NewsText_Stage_orginal_text = _NewsText_Stage.text;

		base.Awake();
	}

    protected override void Start()
    {
        base.Start();
		// Gamepad focus starts on the dialog component named BtnNext.
		SetGamePadSetFocus(GetDialogComponent("BtnNext"));
    }
	
	public override bool Visible
	{
		get{ return base.Visible; }
		set
		{
            base.Visible = value;
            // Content is rebuilt each time the dialog is shown, never on hide.
            if (value) onBecomeVisible();
        }
    }

    private void PrepareHint()
    {
        // HintID stores the index of the next tutorial hint; it defaults to 0.
        int hint_id = PlayerPrefsWrapper.GetInt("HintID",0);
        show_hint = false;
        // Debug hint mode returns a random tutorial hint without advancing the stored counter.
        if (_DebugNewsType == eDebugNewsType.Hint)
        {
            show_hint = true;
            hint_text = LocalizationManager.singleton.GetText(_TutorialoweHintsy[UnityEngine.Random.Range(0, _TutorialoweHintsy.Length)]);
            return;
        }

        List<string> tutorial_hints = new List<string>();
        tutorial_hints.AddRange(_TutorialoweHintsy);
        if (CardsManager.IsSingletonCreated)
        {
            // Owning either wingman card adds one more hint to the ordered tutorial sequence.
            if (CardsManager.singleton.GetNumCollectedCards("Card02WingmanLeft") > 0 || CardsManager.singleton.GetNumCollectedCards("Card03WingmanRight") > 0)
            {
                tutorial_hints.Add("ID_HINT_13");
            }
        }
        // Example: with 12 tutorial hints and HintID 5, hint 5 is shown and 6 is stored. Once
        // HintID reaches the list size, hints are drawn at random from the tutorial and
        // _PozostaleHintsy entries together.
        if (hint_id < tutorial_hints.Count)
        {
            show_hint = true;
            hint_text = LocalizationManager.singleton.GetText(tutorial_hints[hint_id]);
            hint_id++;
            PlayerPrefsWrapper.SetInt("HintID", hint_id);
        }
        else
        {
            tutorial_hints.AddRange(_PozostaleHintsy);
            show_hint = true;
            hint_text = LocalizationManager.singleton.GetText(tutorial_hints[UnityEngine.Random.Range(0, tutorial_hints.Count)]);
        }   
    }

    private void onBecomeVisible()
    {
        bool has_stats = false;
        bool has_news = false;
        show_hint = false;

        // PrepareNextStatistics runs before the static stats_friend and news fields are read.
        if (HerokuStatistics.singleton != null) HerokuStatistics.singleton.PrepareNextStatistics();
        if (HerokuStatistics.stats_friend != null) has_stats = true;
        if (HerokuStatistics.news != null) has_news = true;

        // With nothing to show, the other panels are hidden and a hint is forced.
        if (!has_stats && !has_news)
        {
            _NewsRoot.gameObject.SetActive(false);
        	_ExtraPlaneRoot.gameObject.SetActive(false);
        	_StatsRoot.gameObject.SetActive(false);

            show_hint = true;
        }
    	else
        {
            // Random.Range with integer bounds returns 0 to 9, so 8 and 9 give a hint two times in
            // ten even when data exists.
            if (UnityEngine.Random.Range(0, 10) >= 8) show_hint = true;
        }

        _HintsRoot.gameObject.SetActive(false);

        if (show_hint)
        {
            PrepareHint();

            _NewsRoot.gameObject.SetActive(false);
            _ExtraPlaneRoot.gameObject.SetActive(false);
            _StatsRoot.gameObject.SetActive(false);
            _HintsRoot.gameObject.SetActive(true);
        	_HintTexts.text = hint_text;
        	return;
        }

        // When both are available, the news panel wins and statistics are skipped.
        if (has_stats && has_news) has_stats = false;

        IDGameCenterWrapper.GCFriend active_friend = null;

        if (has_stats)
        {
            _StatsRoot.SetActive(true);
            _NewsRoot.gameObject.SetActive(false);
            _ExtraPlaneRoot.gameObject.SetActive(false);

            active_friend = HerokuStatistics.stats_friend;

            if (HerokuStatistics.singleton)
            {
                if (HerokuStatistics.AvatarL != null) _AvatarL.renderer.material.SetTexture("_MainTex", HerokuStatistics.AvatarL);
                if (HerokuStatistics.AvatarR != null) _AvatarR.renderer.material.SetTexture("_MainTex", HerokuStatistics.AvatarR);

                _AliasL.text = HerokuStatistics.singleton.AliasL.ToUpper();
                _AliasR.text = HerokuStatistics.singleton.AliasR.ToUpper();
                
                // A value with a fractional part shows one decimal, otherwise none: 2.5 shows as
                // 2.5 and 3.0 shows as 3.
                if ((HerokuStatistics.singleton.ValueL - Mathf.Floor(HerokuStatistics.singleton.ValueL)) > float.Epsilon) _ValueL.text = HerokuStatistics.singleton.ValueL.ToString("0.0");
                else _ValueL.text = HerokuStatistics.singleton.ValueL.ToString("0");

                if ((HerokuStatistics.singleton.ValueR - Mathf.Floor(HerokuStatistics.singleton.ValueR)) > float.Epsilon) _ValueR.text = HerokuStatistics.singleton.ValueR.ToString("0.0"); 
                else _ValueR.text = HerokuStatistics.singleton.ValueR.ToString("0");

                // The left icon sits left of the left value text, offset by the text's rendered
                // width plus 4.5.
                _IconL.transform.localPosition = - Vector3.right * (_ValueL.renderer.bounds.size.x + 4.5f);

                // Clamped to at least 1 so the bar heights never divide by zero.
                bar_sum = Mathf.Max(HerokuStatistics.singleton.ValueL + HerokuStatistics.singleton.ValueR, 1f);
                _Title.text = HerokuStatistics.singleton.Title.ToUpper();

                // The bars start collapsed, then both grow to full over 0.6 seconds after a 0.4
                // second delay; only the right tween's completion raises the end event.
                left_bar_scale = 0f;
                right_bar_scale = 0f;
                Go.to(this, 0.6f, new GoTweenConfig().floatProp("left_bar_scale", 1.0f).setDelay(0.4f).setEaseType(GoEaseType.SineOut));
                Go.to(this, 0.6f, new GoTweenConfig().floatProp("right_bar_scale", 1.0f).setDelay(0.4f).setEaseType(GoEaseType.SineOut)
                    .onComplete((AbstractGoTween done) => { EvEndAnimatingStats(); }));

                animate_bars = true;

                // The statistic type is cast to an index into _Icons; both icons show the same
                // texture.
                _IconL.renderer.material.SetTexture("_MainTex", _Icons[(int)HerokuStatistics.singleton.type]);
                _IconR.renderer.material.SetTexture("_MainTex", _Icons[(int)HerokuStatistics.singleton.type]);
            }
        }

        if (has_news)
        {
            _StatsRoot.SetActive(false);
            _NewsRoot.gameObject.SetActive(true);
            _ExtraPlaneRoot.gameObject.SetActive(false);

            cNewsData news = HerokuStatistics.news;

            if (news != null)
            {
            	if (news.typ == (int)ENewsType.STAGE)
            	{
                    if (HerokuStatistics.AvatarL != null) _NewsAvatar.renderer.material.SetTexture("_MainTex", HerokuStatistics.AvatarL);
            		_NewsAlias.text = HerokuStatistics.singleton.AliasL.ToUpper();
            		
					// news.d indexes this table of localization keys for the difficulty label.
					string[] difficulty_keys = new string[] { "", "ID_M_071", "ID_M_072", "ID_M_073", "x" };
					
            		// The stage number is padded to two digits, so stage 7 shows as 07.
            		_NewsText_Stage.text = LocalizationManager.singleton.GetText("ID_GM_050") + " " + news.s.ToString("00") + " - " + LocalizationManager.singleton.GetText(difficulty_keys[news.d]);
            		Texture2D tex_ev_avatar = Avatars.GetEvilAvatar(news.s, 1);
            		if (tex_ev_avatar != null)
            			_NewsBossAvatar.renderer.material.SetTexture("_MainTex", tex_ev_avatar);
            		
            		_NewsText_ShipLost.text = string.Format(LocalizationManager.singleton.GetText("ID_M_088"), news.n);
            	}

                // An extra-plane item replaces the news panel with the extra-plane panel; the
                // avatar and alias are set only when the friend is found by uid.
                if (news.typ == (int)ENewsType.EXTRAPLANE)
                {
                    _ExtraPlaneRoot.gameObject.SetActive(true);
                    _NewsRoot.gameObject.SetActive(false);
                    IDGameCenterWrapper.GCFriend friend = FriendsManager.singleton.GetAppFriend(news.uid);
                    if (friend != null)
                    {
                        if (friend._Avatar != null)
                            _ExtraPlaneAvatar.renderer.material.SetTexture("_MainTex", friend._Avatar);
                        _ExtraPlaneAlias.text = friend._Alias.ToUpper();
                    }
                }
            }
        }

        // Without a stats animation the end event fires at once, so listeners do not wait on bars
        // that are not shown.
        if (!has_stats) EvEndAnimatingStats();
    }

    private void SetBarScaleLeft(float scale)
    {        
        // Example: ValueL 3 and ValueR 1 give bar_sum 4; at scale 1 the left bar height is 0.75
        // and its avatar pivot y is 0.75 times 79, which is 59.25.
        float bar_height = 1f * (HerokuStatistics.singleton.ValueL / bar_sum);
        bar_height *= scale;
        _BarL.transform.localScale = new Vector3(1f, bar_height, 1f);

        // The left pivot takes the right pivot's local position, with only y replaced by the
        // scaled height.
        Vector3 avatar_pos = _AvatarPivotR.transform.localPosition;
        avatar_pos.y = bar_height * 79;
        _AvatarPivotL.transform.localPosition = avatar_pos;
    }

    private void SetBarScaleRight(float scale)
    {
        // Mirrors SetBarScaleLeft, using ValueR, the right bar and the right avatar pivot.
        float bar_height = 1f * (HerokuStatistics.singleton.ValueR / bar_sum);
        bar_height *= scale;
        _BarR.transform.localScale = new Vector3(1f, bar_height, 1f);

        Vector3 avatar_pos = _AvatarPivotL.transform.localPosition;
        avatar_pos.y = bar_height * 79;
        _AvatarPivotR.transform.localPosition = avatar_pos;
    }

    private void EvEndAnimatingStats()
    {
        if (EventEndAnimatingStats != null) EventEndAnimatingStats();
    }
}
