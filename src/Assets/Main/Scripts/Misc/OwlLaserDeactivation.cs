/*
 * On start, plays the target's running clip five times faster, disables its effect sequencer and
 * cancels that sequencer's pending invokes, and, if the target's audio is playing, fades it and
 * disables IntroBossLaserFade.
 */
using UnityEngine;using System.Collections;public class OwlLaserDeactivation:MonoBehaviour{public GameObject _Target;public string _AnimClipName;void Start (){
	var anim = _Target.animation;
	if( anim.isPlaying )
		anim[ _AnimClipName ].speed = 5f;	var fItemToTurnOff = _Target.GetComponent<IDT_FxSequencer>();fItemToTurnOff.enabled = false;fItemToTurnOff.CancelInvoke();AudioSource targetSound = _Target.audio;if(targetSound.isPlaying){_Target.GetComponent<SfxFade>().Fade(0.0f, 1.0f, 0.25f);_Target.GetComponent<IntroBossLaserFade>().enabled = false;}
}}
