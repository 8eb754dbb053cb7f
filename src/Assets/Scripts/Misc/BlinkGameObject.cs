/*
 * Blinks a set of GameObjects by toggling them active every _TimeBtwBlink seconds while the
 * component is enabled. A blink is counted each time they turn back on. Start begins a run and the
 * Stop overloads end it early. EventStoppedBlinking fires when a run reaches its count and
 * whenever a Stop call ends an active run.
 */
using UnityEngine;

public class BlinkGameObject : MonoBehaviour
{
    public event System.Action EventStoppedBlinking;

	public bool _Loop;
    public int _NumBlinks = 3;
    public float _TimeBtwBlink;
    public GameObject[] _GameObjects;

    private float m_fTimer;
    private bool m_bIsActive = true;
    private int m_nCurrNumBlinks;

    public bool IsBlinking
    {
        // The component's enabled flag doubles as the running flag.
        get { return enabled; }
    }

	void Awake()
	{
		// Looping is expressed as a blink limit too large to reach in practice.
		if( _Loop )
			_NumBlinks = int.MaxValue;
		
		enabled = false;
	}
	
    private void Update()
    {
        m_fTimer += Time.deltaTime;

        if(m_fTimer >= _TimeBtwBlink)
        {
            m_bIsActive = !m_bIsActive;

            SetItemsVisible(m_bIsActive);

            m_fTimer = 0;

            // Blinks are counted on the off-to-on edge. With _NumBlinks 3, the run ends with the
            // objects visible after three off/on cycles.
            if (m_bIsActive)
            {
                m_nCurrNumBlinks++;

                if(m_nCurrNumBlinks >= _NumBlinks)
                {
                    enabled = false;

                    if (EventStoppedBlinking != null)
                    {
                        EventStoppedBlinking();
                    }
                }
            }          
        }
    }

    public void Start()
    {
        m_bIsActive = true;

        SetItemsVisible(true);

        m_nCurrNumBlinks = 0;
        m_fTimer = 0;
        enabled = true;
    }

    public void Stop()
    {
        if (enabled)
        {
            SetItemsVisible(true);
            m_bIsActive = true;
            enabled = false;

            if (EventStoppedBlinking != null)
            {
                EventStoppedBlinking();
            }
        }
    }

    /// <summary>
    /// Unlike Stop(), this leaves the items in the requested visibility and does not reset
    /// m_bIsActive.
    /// </summary>
    public void Stop(bool bVisible)
    {
        if (enabled)
        {
            SetItemsVisible(bVisible);
            enabled = false;

            if (EventStoppedBlinking != null)
            {
                EventStoppedBlinking();
            }
        }
    }

    public void SetItemsVisible(bool bVisible)
    {
        for(int i = 0; i < _GameObjects.Length; ++i)
        {
            _GameObjects[i].SetActive(bVisible);
        }
    }
}
