/*
 * Holds a plane that shows a texture: SetTexture scales the plane from the given size and assigns
 * the texture, while clearTexture removes it and resets the texture flag, move counter and move
 * flag.
 */
using UnityEngine;

public class ISARDialogPrefadComponent : MonoBehaviour {


    public GameObject planeObj;
    [HideInInspector]
    public bool isInitTexture;
    [HideInInspector]
    public int moveCount;
    [HideInInspector]
    public bool isMove;

    private Vector3 txtSize = Vector3.zero;

	void Awake () {
	
	}
	

    public void SetTexture(Texture2D texture, Vector3 vec3)
    {
        // A null texture changes nothing, so isInitTexture keeps its value; otherwise a size of
        // (0.3, 0.2) gives a scale of (3, 2, 1).
        if (texture != null)
        {
            planeObj.transform.localScale = new Vector3(vec3.x * 10f, vec3.y * 10f, 1);
            planeObj.GetComponent<MeshRenderer>().material.mainTexture = texture;
            isInitTexture = true;
        }
    }


    public void clearTexture()
    {
        isInitTexture = false;
        planeObj.GetComponent<MeshRenderer>().material.mainTexture = null;
        moveCount = 0;
        isMove = false;
    }

}
