using UnityEngine;

/** Element extension to handle ParticlesSystems. 
* It automatically stops and plays all attacheds ParticlesSytems when called
* @version: 1.0 */
public class ParticleElement : Element {

	public ParticleSystem[] particles;


	/**
	 * Constructor
	 */
	public ParticleElement(ASSET asset = 0, SPRITE sprite = 0, string id = "", float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1, float scaleX = 0, float scaleY = 0, float scaleZ = 0, string layer = "Default", float alpha=1) : base(asset, sprite, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ, layer, alpha){
		// Systems are gathered once, after the base constructor has built the root. Systems added
		// under the root later are not affected by Stop or Play.
		particles = root.GetComponentsInChildren<ParticleSystem>();
	}

	// function to stop particles
	public void Stop(){
		foreach(ParticleSystem p in particles){
			p.Stop();
		}
	}

	// function to play particles
	public void Play(){
		foreach(ParticleSystem p in particles){
			p.Play();
		}
	}

	public override void dispose(){
		base.dispose();

	}

}
