/*
 * Shows the avatar renderer with a chosen texture for _ShowTime seconds, then hides it; the
 * component stays disabled, so Update does not run, while nothing is shown.
 */
using UnityEngine;

public class RadioAvatarManager : TSingleton<RadioAvatarManager>
{
	public Renderer _Avatar;
	public float _ShowTime = 3.0f;

	private float m_fTimer = 0.0f;

	protected override void Awake()
	{
		base.Awake();

		if (_Avatar != null)
		{
			_Avatar.gameObject.SetActive(false);
		}

		enabled = false;
	}

	public void ShowAvatar(int nAvatar)
	{
		if (_Avatar == null)
		{
			return;
		}

		Texture2D coTexture = Avatars.GetGrilAvatar(nAvatar);

		if (coTexture != null)
		{
			_Avatar.material.SetTexture("_MainTex", coTexture);
		}

		_Avatar.gameObject.SetActive(true);
		// A new call restarts the full timer.
		m_fTimer = _ShowTime;
		enabled = true;
	}

	void Update()
	{
		m_fTimer -= Time.deltaTime;

		if (m_fTimer <= 0.0f)
		{
			_Avatar.gameObject.SetActive(false);
			enabled = false;
		}
	}
}
