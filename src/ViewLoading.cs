using UnityEngine;
using UnityEngine.UI;

public class ViewLoading : MonoBehaviour
{
    public Text textUpdate;
    public Text textLoad;
    public Button btnUpdate;
	public Scrollbar bar;
	public AudioSource au;
	public static ViewLoading inst;

    // Use this for initialization
    void Start()
    {
		inst = this;
		// The source only exists after Start, so it takes the sound volume that Awake read.
		au = gameObject.AddComponent<AudioSource>();
		au.volume = GameApplication.Instance.SoundValue / 100.0f;

    }

    // Update is called once per frame
    void Update () {
        
    }
	
	public void PlayOneShotSound(AudioClip clip)
	{
		au.clip = clip;
		// PlayOneShot plays the passed clip; assigning au.clip doesn't change what is heard.
		au.PlayOneShot(clip);
	}
}
