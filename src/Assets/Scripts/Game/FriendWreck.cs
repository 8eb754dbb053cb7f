/*
 * Represents a pickup that a player collects by staying within collectRadius for collectTime
 * seconds. A delegate swaps the per-frame behaviour. EnabledUpdate waits for a player and lets
 * earlier progress decay. PickingUpdate adds up time and plays the progress audio. CollectedUpdate
 * shrinks the ring, and DisabledUpdate then does nothing. Collection stores a per-wreck flag,
 * sends a push message, raises EventCollected and, after a short delay, grants stars and posts a
 * news entry. Game completion or game over disables the whole component.
 */
using System;
using UnityEngine;

public class FriendWreck : MonoBehaviour
{
    /// <summary>
    /// May be null; OnCollected then skips the flag, reward, push message and event.
    /// </summary>
    public WrecksManager.Wreck wreck;

    public GameObject _Ring;
    public TextMesh Label;
    public Renderer _RendererAvatar;
    public Material _MaterialPush;
    public ProgressRing progressRing;

    public AudioClip sfxCollected;
    public AudioClip sfxOutOfRange;
    public AudioClip sfxProgressStart;

    public GameObject CollectFxPrefab;

    public float collectRadius = 3f;
    public float collectTime = 2f;

    private Material m_MaterialBase;
    private AudioSource m_COAudio;
    private StateUpdate state_update;
    private float m_timer = 0;
    private Vector3 m_org_scale;
    private bool m_bStatus = true;

    public static event System.Action EventCollected;

    private void Awake()
    {
        m_COAudio = audio;
        m_MaterialBase = _RendererAvatar.material;
        m_org_scale = _Ring.transform.localScale;

        // The starting state; Update calls whichever method state_update holds.
        state_update = EnabledUpdate;

        // These Stage events are reached through the type, so they are removed again in OnDestroy.
        Stage.EventGameCompleted += EvMissionEnd;
        Stage.EventGameOver += EvMissionEnd;
    }

    private delegate void StateUpdate();

    private void OnDestroy()
    {
        Stage.EventGameCompleted -= EvMissionEnd;
        Stage.EventGameOver -= EvMissionEnd;
    }

    private void Start()
    {
        progressRing.SetProgress(0f);

        GameStatistics.FriendsSpawned += 1;
    }

    public void setAvatar(Texture2D avatar)
    {
        if (avatar != null)
        {
            _RendererAvatar.material.SetTexture("_MainTex", avatar);
        }
    }

    private void EnabledUpdate()
    {
        float dis2player = CalcDistance();

        float interp = 0;

        // Progress left from an earlier attempt eases back toward zero. With collectTime 2 and
        // m_timer 1, a frame at dt 0.016 removes about 13%, and the ring shows the fraction that
        // remains.
        if (m_timer > float.Epsilon)
        {
            m_timer = Mathf.Lerp(m_timer, 0f, 8f * Time.deltaTime);
            interp = Mathf.InverseLerp(0f, collectTime, m_timer);
            progressRing.SetProgress(interp);
        }

        if (dis2player < collectRadius * collectRadius)
        {
            state_update = PickingUpdate;
            _RendererAvatar.material = _MaterialPush;

            // Restarts the progress clip at the point that matches the leftover progress, so
            // re-entering at half progress starts it halfway.
            m_COAudio.time = m_COAudio.clip.length * interp;
            m_COAudio.Play();
            m_COAudio.PlayOneShot(sfxProgressStart);
        }
    }

    private void PickingUpdate()
    {
        float dis2player = CalcDistance();

        // Both sides are squared, so a collectRadius of 3 is compared against a squared distance
        // of 9.
        if (dis2player >= collectRadius * collectRadius)
        {
            m_COAudio.Pause();
            m_COAudio.PlayOneShot(sfxOutOfRange);

            state_update = EnabledUpdate;
            _RendererAvatar.material = m_MaterialBase;
            return;
        }

        m_timer += Time.deltaTime;

        // m_timer is reset after collection so CollectedUpdate can reuse it as a one-second
        // animation clock.
        if (m_timer >= collectTime)
        {
            m_COAudio.Stop();
            m_COAudio.PlayOneShot(sfxCollected);

            OnCollected();
            
            state_update = CollectedUpdate;
            m_timer = 0f;
        }

        float interp = Mathf.InverseLerp(0f, collectTime, m_timer);
        progressRing.SetProgress(interp);
    }

    private void CollectedUpdate()
    {
        // The lerp factor grows with m_timer, so the ring reaches half its original scale by about
        // 0.5 s and holds there until the state ends at 1 s.
        _Ring.transform.localScale = Vector3.Lerp(_Ring.transform.localScale, m_org_scale * 0.5f, m_timer * 2f);
        m_timer += Time.deltaTime;

        if (m_timer >= 1f)
        {
            state_update = DisabledUpdate;
            m_timer = 0f;
        }
    }

    private void DisabledUpdate() { }

    private float CalcDistance()
    {
        Vector3 position = GameCamera.singleton.GetMainPlanePosition(transform.position);
        // Infinity stands for no live player, which keeps the wreck out of range.
        float distance = Mathf.Infinity;

        if (Player.singleton != null && !Player.singleton.IsDestroyed)
        {
            Vector3 playerPosition = Player.singleton.Position;
            distance = (position - playerPosition).sqrMagnitude;
        }

        // In cooperative mode the nearer of the two players counts.
        if (GameSettings.CooperativeMode && Player.secondPlayer != null && !Player.secondPlayer.IsDestroyed)
        {
            Vector3 playerPosition = Player.secondPlayer.Position;
            distance = Mathf.Min(distance, (position - playerPosition).sqrMagnitude);
        }
        
        return distance;
    }

	void Update()
	{
	    if (state_update != null)
	    {
			state_update();
		}
	}

    /// <summary>
    /// Jumps to the shrink animation without collecting or rewarding.
    /// </summary>
    public void TurnOff()
    {
        state_update = CollectedUpdate;
    }

    private void OnCollected()
    {
        if (wreck != null)
        {
            // Stores a flag keyed by the wreck GUID that marks this wreck as picked up.
            PlayerPrefsWrapper.SetInt("WreckPickup_" + wreck.GUID, 1);
            // Invoke finds EmitReward by its name, so renaming that method silently breaks the
            // delayed reward.
            Invoke("EmitReward", 0.4f);

            if (PushNotifications.singleton != null)
            {
                PushNotifications.singleton.SendPushMessage(wreck.ID, TSingleton<FriendsManager>.singleton.MeAlias, "ID_PUSH_WRECK");
            }

            if (EventCollected != null)
            {
                EventCollected();
            }
        }

        if (CollectFxPrefab != null)
        {
            Vector3 worldPosition = transform.position;
            worldPosition = GameCamera.singleton.GetMainPlanePosition(worldPosition);

            Instantiate(CollectFxPrefab, worldPosition, Quaternion.identity);
        }

        ++GameStatistics.FriendsRescued;
    }

    private void EmitReward()
    {
        // The reward is the stage number times five, so stage 3 grants 15 stars. They are shown as
        // a burst here and added to the stage total on the next line.
        BonusManager.singleton.EmitStarsBold(transform.position, (GameSettings.SelectedStage * 5), 2f, false);
        TSingleton<Stage>.singleton.AddExtraStageStars(GameSettings.SelectedStage * 5);

        string uid = IDSocial.singleton.ID();

        cNewsData news = new cNewsData();

        // Builds a unique key from a random GUID in base64. It swaps '+' and '/' for '_' and '-'
        // and drops the '=' padding, so the key can sit inside the news entry name.
        string key = Convert.ToBase64String(System.Guid.NewGuid().ToByteArray()).Replace('+', '_').Replace('/', '-').Replace("=", string.Empty);

        news.uid = uid;
        news.typ = (int)WrecksManager.NewsType.eRetrieved;
        news.s = -1;
        news.d = -1;
        news.n = -1;

        // Sent only when the news config is on. The payload maps "news:<wreck ID>:<key>" to the
        // JSON-encoded entry.
        if (NetConfig.News)
        {
            System.Collections.Generic.Dictionary<string, string> events_dict = new System.Collections.Generic.Dictionary<string, string>();

            events_dict.Add("news:" + wreck.ID + ":" + key, Prime31.Json.encode(news));

            NetTransporter.SendData("send_news", Prime31.Json.encode(events_dict), null);
        }
    }

    public void SetAvatar(Texture2D avatar)
    {
        if (avatar != null)
        {
            _RendererAvatar.material.SetTexture("_MainTex", avatar);
        }
    }

    public void SetLabel(string label)
    {
        if (label != null)
        {
            // Upper-cases the label and cuts it to 14 characters, so "wreck_rescue_team_one"
            // becomes "WRECK_RESCUE_T".
            string text_id = label.ToUpper();

            if (text_id.Length > 14)
            {
                text_id = text_id.Substring(0, 14);
            }

            Label.text = text_id;
        }
    }

    private void EvMissionEnd()
    {
        // At mission end, the ring, the looping sound and Update all stop, which freezes the wreck
        // in its current state.
        progressRing.enabled = false;
        m_COAudio.Stop();
        enabled = false;
    }
}
