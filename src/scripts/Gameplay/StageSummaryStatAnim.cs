using UnityEngine;

public class StageSummaryStatAnim : MonoBehaviour
{
	// Events ---------------------
	public event System.Action	EventAnimCompleted;

	// Extra points (to be overriden if applicable)
	protected int			m_nExtraPoints;
	public virtual int ExtraPoints { get { return m_nExtraPoints; } }
	
	// IsActive (can be overriden when there are conditions to be active)
	protected bool			m_bIsActive = true;
	public virtual bool	IsActive { get { return m_bIsActive; } }

	// Position (moving) management variables (saves the local starting local position so we can call SetPos later)
	protected Vector3		m_vInitLocalPos;
	public Vector3	InitLocalPos { get { return m_vInitLocalPos; } }

	// Visible -------------------------------------------------
	// This property SHOULD be overridden by children class by checking if something else is to be used for the show (instead of gameObject)
	public virtual bool Visible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	// Init -------------------------------------------------
	public virtual void Init ()
	{
		m_vInitLocalPos = transform.localPosition;
	}
	// StartAnim -----------------------------------------------
	public virtual void StartAnim (System.Action eventCompleted)
	{
		EventAnimCompleted += eventCompleted;
	}
	// StartAnim (overriden) -------------------------------------
	// Start anim moving the animated object later on
	public virtual void StartAnim (System.Action eventCompleted, Vector3 vInitPos)
	{
		EventAnimCompleted += eventCompleted;
	}
	// StartAnim (overriden) -------------------------------------
	// Start anim taking into account how many points have been updated recently
	public virtual void StartAnim (System.Action eventCompleted, int nCurrentNumPoints)
	{
		EventAnimCompleted += eventCompleted;
	}

	// FastForwardAnim --------------------------------
	public virtual void FastForwardAnim (System.Action eventCompleted)
	{
		EventAnimCompleted -= eventCompleted;
	}
	// FastForwardAnim (overriden) -------------------------
	// Extra 'tItemsBefore' in parameters in case we want to take into account the number of points so far (RATE)
	public virtual void FastForwardAnim (System.Action eventCompleted, StageSummaryStatAnim[] tItemsBefore)
	{
		EventAnimCompleted -= eventCompleted;
	}
	// SetVisible -------------------------------------------------
	// To force visibility --> typically used for child objects that got disabled after the scene has been set (e.g. rate, new high score, congrats, etc)
	// Will be overridden for items in which this show has to be handled (input false will be activating this item in most cases)
	public virtual void SetVisible (bool bVisible)
	{
		gameObject.SetActive(bVisible);
	}
	// FireEventAnimCompleted -------------------------------
	// To be called from child class when the anim has actually completed
	protected void FireEventAnimCompleted ()
	{
		if (EventAnimCompleted != null)
		{
			EventAnimCompleted();
		}
	}
}
