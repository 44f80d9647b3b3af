using UnityEngine;

public class SunnyEffect : MonoBehaviour {


    public SunnyEffect()
    {

    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void RotationEffect(float val)
    {
        this.transform.localEulerAngles = new Vector3(0, val , 0);
    }
}
