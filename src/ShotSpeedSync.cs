/*
 * Raises this particle system's start speed until it trails its parent's by at most offset,
 * leaving it alone when already faster. Example: parent 25, own 10, offset 10 gives 15.
 */
using UnityEngine;

[System.Serializable]
public class ShotSpeedSync : MonoBehaviour {
	ParticleSystem parentParticle ;
	public int offset = 10 ;


	void Start() {
		parentParticle = transform.parent.GetComponent<ParticleSystem> () ;
		float bulletSpeed = parentParticle.startSpeed ;
		float gunSpeed = GetComponent<ParticleSystem>().startSpeed ;
		if(bulletSpeed>=gunSpeed){
			float speedGap = bulletSpeed - gunSpeed ;
			if(speedGap-offset>0){
				for(;;){
					if(speedGap-offset<=0) break ;
					gunSpeed++ ;
					speedGap = bulletSpeed-gunSpeed ;
				}
			}
			GetComponent<ParticleSystem>().startSpeed = gunSpeed ;
		}
	}
}
