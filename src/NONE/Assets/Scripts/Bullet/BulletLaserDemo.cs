/*
 * Drives a laser beam's particle emitters and sounds through animation events. Start mutes every
 * emitter and hides the object. TurnOn shows it and starts the show clip and both sounds, and
 * Deactivate stops the beam sound and then hides or destroys the object. Both sounds take the
 * volume field every frame.
 */
using UnityEngine;

public class BulletLaserDemo : MonoBehaviour {
	
	public float volume;
	public ParticleSystem[] emitters;
	public SfxStage _SfxBeam;
	public SfxStage _SfxSTurnOn;
	
	private bool m_bDestroy = false;
	
	void Awake()
	{
		
	}
	
	protected void Start () {
		
		
		foreach ( ParticleSystem a in emitters)
		{
			a.enableEmission = false;
		}
		
		gameObject.SetActive(false);
		
	}
	
	protected void Update () {
		
		_SfxBeam.SetVolume(volume);
		_SfxSTurnOn.SetVolume(volume);
	}
	
	#region Animation events
	
	public void TurnOn() {
		
		gameObject.SetActive(true);
		animation.Play("LaserShowDemo");
		
		_SfxBeam.Play(null, 1f, 1f);
		_SfxSTurnOn.Play(null, 1f, 1f);
	}
	
	public void TurnOff() {
		if(animation)
		{
			animation.Play("LaserGoHomeDemo");
		}
	}
	
	void EnableEmitter( int index)
	{
		// index must be within the emitters array.
		emitters[index].enableEmission = true;
	}
	
	void DisableEmitter( int index)
	{
		emitters[index].enableEmission = false;
	}
	
	void Deactivate() {
		
		_SfxBeam.Stop();
		if(m_bDestroy)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Does nothing while the object is active; it destroys the object only when it is already
	/// hidden.
	/// </summary>
	public void Destroy()
	{
		if(!gameObject.activeSelf)
		{
			Destroy(gameObject);
		}
	}
	#endregion
}
