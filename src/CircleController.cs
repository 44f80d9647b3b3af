/*
 * Decides each frame whether this object's height lies in a catch band, broadcasts that band state
 * through EventManager, and switches the two ring textures and animation to match. In range the
 * small ring spins; out of range it pulses in scale. Trigger contacts with Gold objects count only
 * while in range: type 1 adds to the score and briefly shows alternate textures, and other types
 * spawn their own effect and sound. Start caches the ring materials and needs circlImgList to hold
 * at least six textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class CircleController : MonoBehaviour {

	public Text scoreTxt;
	public Text distanceTxt;
	public List<Texture>  circlImgList = new List<Texture> ();
	public GameObject colliderCicle;
	public GameObject circleR;
	public GameObject circleBig;
	Material circleRMaterial;
	Material circleBigMaterial;
	public float score;
	public int hongbaoCount;
	public int zhadanCount;
	public int baoCount;
	private Camera camera;
	private bool isRange;
	bool isCurRange;
	Material material;
	float curScale=1;
	float colorTime;
	bool isChangeColor;
	Color initColor;
	Vector3 curScaleVec3;
	bool scaleDir;
	public List<GameObject> hitEffect=new List<GameObject>();
	
	int curState;
	/// <summary>
	/// The setter dispatches "cicleState" only when the value changes, so listeners get one event
	/// per band transition rather than one per frame.
	/// </summary>
	private int CurState
	{
		get{
			return curState;
		}
		set
		{

			if(curState!=value)
			{
				curState=value;
				EventManager.Single.dispatcherEvent("cicleState",curState);
			}
		}
	}
	// Use this for initialization
	void Start () {
		hongbaoCount = 0;
		baoCount = 0;
		zhadanCount = 0;
		camera=Camera.main;
		circleBig.SetActive (false);
		circleR.SetActive (false);
		circleRMaterial = circleR.GetComponent<MeshRenderer> ().material;
		circleBigMaterial = circleBig.GetComponent<MeshRenderer> ().material;
		// Starts true to match the in-range textures set below, so a first frame outside the band
		// still swaps to textures 4 and 5.
		isCurRange = true;
		circleBigMaterial.mainTexture=circlImgList[0];
		circleRMaterial.mainTexture=circlImgList[1];
		curScaleVec3 = circleR.transform.localScale;
	}

//  扩大半径
	public void setScale(float percent)
	{
		// Scales only x and z, compounding across calls: percent 0.1 on an x of 2 gives 2.2. The
		// big ring appears 2.8 seconds later.
		Vector3 localScale =	colliderCicle.transform.localScale;
		localScale.x *=1+percent;
		localScale.z *=1+percent;
		colliderCicle.transform.localScale =localScale;
		StartCoroutine(showCicle());
	}
	IEnumerator showCicle()
	{

		yield return new WaitForSeconds(2.8f);

		circleBig.SetActive(true);
		circleR.SetActive(false);
	}
	
	// Update is called once per frame

	void Update () {
		if (isRange)
			circleR.transform.Rotate (new Vector3 (0, 10, 0));
		else {
			// Steps 0.03 per frame, so speed follows frame rate; starting at 1, it climbs to 1.21
			// before turning.
			if(scaleDir)
			{
				if(curScale<1.2f)
				{
					curScale+=0.03f;
				}else
				{
					scaleDir=false;
				}
			}else
			{
					if(curScale>0.8f)
				{
					curScale-=0.03f;
				}else
				{
					scaleDir=true;
				}
			}
			circleR.transform.localScale=new Vector3(curScale*curScaleVec3.x,1,curScale*curScaleVec3.z);
		}

		// Bands: y below 250 gives -1, above 1200 gives 1, otherwise 0 and in range; y = 1000
		// gives 0.
		if (transform.position.y < 250) {
			isRange= false;
			CurState=-1;
				}else  if(transform.position.y > 1200)
				{
					isRange= false;
					CurState=1;
				} else 
		{
			isRange =true;
			CurState=0;
		}

		// Acts only on a change of range, restoring the base scale when entering.
		if (isRange != isCurRange) {
			isCurRange =isRange;

			if(isRange)
			{
				circleBigMaterial.mainTexture=circlImgList[0];
				circleRMaterial.mainTexture=circlImgList[1];
				curScale=1;
				circleR.transform.localScale=new Vector3(curScale*curScaleVec3.x,1,curScale*curScaleVec3.z);
			}else
			{
				circleBigMaterial.mainTexture=circlImgList[4];			
				circleRMaterial.mainTexture=circlImgList[5];
				
				}
		}
		if (distanceTxt != null) {
			distanceTxt.text = isRange?"在接红包范围内":"在接红包范围外";
		}
		if (isChangeColor) {
			colorTime +=Time.deltaTime;
			// Once a second has passed since a hit, the textures return to whichever pair suits
			// the current range.
			if(colorTime>=1)
			{
				colorTime=0;
				isChangeColor=false;
				if(isRange)
				{
					circleBigMaterial.mainTexture=circlImgList[0];
					circleRMaterial.mainTexture=circlImgList[1];
				}else
				{
					circleBigMaterial.mainTexture=circlImgList[4];			
					circleRMaterial.mainTexture=circlImgList[5];
					
				}
			
			}
		}

	}
	void OnTriggerEnter(Collider other)
	{
		// Contacts outside the band are ignored entirely, so nothing is counted or destroyed.
		if (!isRange)
				return;
		Gold g = other.gameObject.GetComponent<Gold>();

		if (g!= null) {
            EventManager.Single.dispatcherEvent("collisonCircle",g);

			if(g.type==1)//金币
			{

				score+=g.money;
				if(scoreTxt!=null)
				scoreTxt.text ="score::"+score;
				GameObject eff=	GameObject.Instantiate(hitEffect[0]) as GameObject;
				eff.transform.position= other.gameObject.transform.position;
				eff.SetActive(true);
				GameObject.Destroy(eff,1.5f);
				GameObject.Destroy(other.gameObject);

				Color c=new Color();
				c.r=0.912f;
				c.g=0.201f;
				c.b=0.686f;
				c.a=0.635f;
				// Restarts the one-second timer so Update reverts textures 2 and 3.
				colorTime=0;
				isChangeColor=true;
				Sound.Single.PlaySound(0);
				circleBigMaterial.mainTexture=circlImgList[2];
				circleRMaterial.mainTexture=circlImgList[3];
				hongbaoCount++;
			}else {
				GameObject eff;
				if(g.type==0)//爆炸符	
				{
							
					eff=	GameObject.Instantiate(hitEffect[1]) as GameObject;		
					Sound.Single.PlaySound(1);
					baoCount++;
					
				}else //炸弹
				{
					
					eff=	GameObject.Instantiate(hitEffect[2]) as GameObject;
					Sound.Single.PlaySound(2);
					zhadanCount++;
					
				}	
				eff.transform.position= other.gameObject.transform.position;
				eff.SetActive(true);
				// These effects live 3.5 seconds, against 1.5 for type 1.
				GameObject.Destroy(eff,3.5f);
				GameObject.Destroy(other.gameObject);
			}
		}
	}
	

	void OnDestroy()
	{
	}
}
