/*
 * On start, gives the attached AudioSource a random clip from aClips and a random volume and pitch
 * within the min/max ranges.
 */
using UnityEngine;

public class AudioRandomize : MonoBehaviour
{
	public AudioClip[] aClips;
	public float minVol = 0.9f;
	public float maxVol = 1.0f;
	public float minPitch = 0.9f;
	public float maxPitch = 1.0f;
	
	// Use this for initialization
	void Start ()
	{
		// The integer Random.Range excludes its upper bound, so the index stays inside aClips.
		GetComponent<AudioSource>().clip = aClips[Random.Range(0, aClips.Length)];
		GetComponent<AudioSource>().volume = Random.Range(minVol, maxVol);
		GetComponent<AudioSource>().pitch = Random.Range(minPitch, maxPitch);
	}
}
